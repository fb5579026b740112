/*
 * Wraps a CrmService proxy, configured with a URL and credentials, that runs FetchXML queries and
 * parses the returned resultset XML with XPath. Every query goes through Fetch, which retries a
 * failed call before rethrowing. GetAccessRights chains three queries in order. The first finds
 * the ids of the create and delete privileges for an entity. The second finds the calling user's
 * role ids. The third reads the depth masks that those roles grant for those privileges.
 */
using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using ISVLookup.LocalCrmService3;
using System.Xml;
using System.Threading;
using System.Xml.Serialization;
using System.Web.Services.Protocols;

namespace ISVLookup
{
    public class Service
    {
        CrmService _crmService;

        public Service(string url, ICredentials credentials)
        {
            _crmService = new CrmService();
            _crmService.Url = url;
            _crmService.Credentials = credentials;
        }


        public string Fetch(string fetchXml)
        {
            // Allows five attempts in total: the fifth failure rethrows, so there are at most four
            // 500 ms pauses, about two seconds of waiting.
            int retryCount = 5;

            while (true)
            {
                try
                {
                    return _crmService.Fetch(fetchXml);
                }
                catch
                {
                    retryCount--;
                    if (retryCount == 0)
                    {
                        // A bare throw rethrows the last exception with its original stack trace.
                        throw;
                    }
                    Thread.Sleep(500);
                }
            }
        }

        
        public Guid GetCurrentUserId()
        {
            // The eq-userid operator restricts the rows to the user whose credentials made the
            // call, so at most one systemuser row is expected.
            var fetch = @"   <fetch mapping=""logical"">
                  <entity name=""systemuser"">
                     <attribute name=""systemuserid""/>
							<filter type=""and"">
								<condition attribute=""systemuserid"" operator=""eq-userid"" value="""" />
							</filter>
                  </entity>
               </fetch>";

            var response = Fetch(fetch);

            var xml = new XmlDocument();
            xml.LoadXml(response);

            // If no systemuserid element comes back, node is null and reading InnerText throws.
            // Text that is not a GUID makes the Guid constructor throw.
            var node = xml.SelectSingleNode("resultset/result/systemuserid");

            return new Guid(node.InnerText);
        }

        public void GetAccessRights(string entityName, out bool canCreate, out bool canDelete)
        {
            // One XmlDocument is reused for all three responses; each LoadXml replaces the
            // previous content.
            var xml = new XmlDocument();

            // Privilege names are built by concatenation, e.g. entityName "account" gives
            // "prvCreateaccount". The query text gets the escaped form of the name, while the
            // comparisons below use this raw form.
            var createPrivilege = "prvCreate" + entityName;
            var deletePrivilege = "prvDelete" + entityName;

            var fetch = string.Format(@"
<fetch distinct=""false"" mapping=""logical"">
	<entity name=""privilege"">
		<attribute name=""privilegeid"" />
		<attribute name=""name"" />
		<filter type=""and"">
			<condition attribute=""name"" operator=""in"">
				<value>prvCreate{0}</value>
				<value>prvDelete{0}</value>
			</condition>
		</filter>
	</entity>
</fetch>
", SecurityElement.Escape(entityName));

            var response = Fetch(fetch);
            xml.LoadXml(response);

            var resultNodes = xml.SelectNodes("resultset/result");
            // With no matching privilege rows, both rights are false and the two remaining queries
            // are skipped.
            if (resultNodes.Count == 0)
            {
                canCreate = false;
                canDelete = false;
                return;

            }

            // Each id stays an empty string if its privilege name is not among the results.
            string createPrivilegeId = "";
            string deletePrivilegeId = "";
            foreach (XmlNode resultNode in resultNodes)
            {
                var privilegeIdNode = resultNode.SelectSingleNode("privilegeid");
                var nameNode = resultNode.SelectSingleNode("name");
                if (privilegeIdNode != null && nameNode != null)
                {
                    // The name is compared case-insensitively (ignoreCase = true), so differences
                    // in letter case between entityName and the stored name still match.
                    if (string.Compare(nameNode.InnerText, createPrivilege, true) == 0)
                    {
                        createPrivilegeId = privilegeIdNode.InnerText;
                    }
                    else if (string.Compare(nameNode.InnerText, deletePrivilege, true) == 0)
                    {
                        deletePrivilegeId = privilegeIdNode.InnerText;
                    }
                }
            }

            fetch = @"
			<fetch mapping='logical'>
	<entity name='systemuserroles'>
		<attribute name='roleid'/>
		<filter type='and'>
			<condition attribute='systemuserid' operator='eq-userid'/>
		</filter>
	</entity>
</fetch>";

            response = Fetch(fetch);
            xml.LoadXml(response);

            var roleResultNodes = xml.SelectNodes("resultset/result/roleid");
            var roleResultsBuilder = new StringBuilder();
            foreach (XmlNode roleNode in roleResultNodes)
            {
                // Each role id becomes a <value> element of the roleid in-condition in the next
                // query.
                roleResultsBuilder.AppendFormat("<value>{0}</value>", roleNode.InnerText);
            }





            // The two filters are sibling and-filters, so a row must match both a privilege id and
            // one of the user's role ids.
            fetch = "\r\n<fetch mapping='logical'>\r\n\t<entity name='roleprivileges'>\r\n\t\t<attribute name='privilegedepthmask'/>\r\n\t\t<attribute name='privilegeid'/>\r\n\t\t<attribute name='roleid'/>\r\n\t\t<filter type='and'>\r\n\t\t\t<condition attribute='privilegeid' operator='in'> \r\n\t\t\t\t<value>" + createPrivilegeId + "</value>\r\n\t\t\t\t<value>" + deletePrivilegeId + "</value>\r\n\t\t\t</condition>\r\n\t\t</filter>\r\n\t\t<filter type='and'>\r\n\t\t\t<condition attribute='roleid' operator='in'>" + roleResultsBuilder.ToString() + "\r\n\t\t\t</condition>\r\n\t\t</filter>\r\n\t</entity>\r\n</fetch>";


            response = Fetch(fetch);
            xml.LoadXml(response);

            resultNodes = xml.SelectNodes("resultset/result");


            // A user can hold several roles granting the same privilege, so the largest depth mask
            // is kept. For example, masks 1 and 4 for create give maxCreate 4.
            int maxCreate = 0;
            int maxDelete = 0;
            foreach (XmlNode resultNode in resultNodes)
            {
                var privilegeDepthNode = resultNode.SelectSingleNode("privilegedepthmask");
                var privilegeIdNode = resultNode.SelectSingleNode("privilegeid");
                if (privilegeDepthNode != null && privilegeIdNode != null)
                {
                    if (privilegeIdNode.InnerText == createPrivilegeId)
                    {
                        // int.Parse throws if privilegedepthmask is not an integer.
                        maxCreate = Math.Max(maxCreate, int.Parse(privilegeDepthNode.InnerText));
                    }
                    else if (privilegeIdNode.InnerText == deletePrivilegeId)
                    {
                        maxDelete = Math.Max(maxDelete, int.Parse(privilegeDepthNode.InnerText));
                    }
                }
            }
            // Any nonzero depth, at whatever scope, counts as having the right.
            canCreate = maxCreate > 0;
            canDelete = maxDelete > 0;
        }    
    }
}
