/*
 * Web service with two methods that return HTML for client pages. GetGridBodyTable renders a grid
 * from posted XML and wraps the markup in a gridXml document. GetContextHtml handles a request
 * itself only when additionalParams names a custom lookup class. Otherwise it forwards the request
 * unchanged to the related-information service, whose address comes from the machine registry.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace ISVLookup.RelatedInformationService3 {
    [WebService(Namespace = "http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CustomLookupService : System.Web.Services.WebService {
        
        public CustomLookupService() {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
        }

        //Required by the Web Services Designer 
        private IContainer components = null;

        /// <summary>
        ///	Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if ( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Web Services Designer generated code

        private void InitializeComponent() {
        }

        #endregion

        [WebMethod]
        public string GetGridBodyTable(XmlDocument gridXml) {
            Grid grid = new Grid(gridXml, this.Server);
            string strGridTable = grid.GetGridBodyTable();
            XmlDocument returnDoc = new XmlDocument();
            returnDoc.AppendChild(returnDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
            returnDoc.AppendChild(returnDoc.CreateElement("gridXml"));
            XmlElement elePagingCookie = returnDoc.CreateElement("pagingCookie");
            XmlElement eleGridHtml = returnDoc.CreateElement("gridHtml");
            // InnerText escapes the markup, so the HTML travels as text inside gridHtml, and the
            // pagingCookie element is always sent empty.
            eleGridHtml.InnerText = strGridTable;
            returnDoc.DocumentElement.AppendChild(elePagingCookie);
            returnDoc.DocumentElement.AppendChild(eleGridHtml);
            return returnDoc.OuterXml;
        }

        [WebMethod]
        public string GetContextHtml(Context context, string formXml, string formSubmitId, string additionalParams) {

            bool bHasCustomServiceName = false;
            

            // search for custom lookup info
            if (additionalParams != null) {
                // Parameters use query-string form, for example a=1&customLookupClass=X. The key
                // match ignores case, and an empty value does not count.
                foreach (string param in additionalParams.Split('&')) {
                    if (param.IndexOf('=') != -1) {
                        // With more than one equals sign, only the text between the first and
                        // second is checked as the value.
                        string[] nameAndValue = param.Split('=');
                        if (nameAndValue[0].ToLower() == "customlookupclass" && nameAndValue[1].Length > 0) {
                            bHasCustomServiceName = true;
                            break;
                        }
                    }
                }
            }

            if (bHasCustomServiceName) {
                RelatedInformationBuilder builder = new RelatedInformationBuilder(context, formXml, formSubmitId, this.Server, additionalParams);
                return builder.GetContextHtml();
            } else {
                // forward request to main CRM webservices
                string strCrmServiceUrl = null;
                try {
                    // If the key or the ServerUrl value is missing, the following calls throw
                    // inside this try, and the catch turns that into an ArgumentException naming
                    // the setting.
                    using (Microsoft.Win32.RegistryKey crmKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\MSCRM")) {
                        strCrmServiceUrl = (string) crmKey.GetValue("ServerUrl");
                    }
                    if (!strCrmServiceUrl.EndsWith("/")) {
                        strCrmServiceUrl += "/";
                    }
                }
                catch(Exception exc) {
                    throw new ArgumentException(@"The registry key HKLM\Software\Microsoft\MSCRM\ServerUrl is not set.", exc);
                }
                if (strCrmServiceUrl.ToLower().EndsWith("mscrmservices/")) {
                    // ServerUrl is in odd format
                    strCrmServiceUrl = strCrmServiceUrl.Substring(0, strCrmServiceUrl.Length - 14);
                }
                strCrmServiceUrl += "AppWebServices/RelatedInformation.asmx";

                RelatedInformation riService = new RelatedInformation();
                riService.Url = strCrmServiceUrl;
                // The forwarded call authenticates with the default credentials of the running
                // process or of the impersonated user.
                riService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                riService.UnsafeAuthenticatedConnectionSharing = true;  // Enable Keep-Alive semantics so that NTLM handshake occurs only if 401 is returned
                return riService.GetContextHtml(context, formXml, formSubmitId);
            }

        }

    }
}
