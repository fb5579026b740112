// Stand-in for the CRM server, which can't be had here. It serves only what the project calls:
// the lookup page that the setup program reads, and the Fetch, RetrieveEntityMetadata and
// GetContextHtml SOAP calls of the web application, all answered from data.xml beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;

namespace CrmServer {
    class CrmServer {
        const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        const string WebServicesNamespace = "http://schemas.microsoft.com/crm/2006/WebServices";
        const string MetadataNamespace = "http://schemas.microsoft.com/crm/2006/Metadata";

        static string _directory = AppDomain.CurrentDomain.BaseDirectory;
        static XmlDocument _data = new XmlDocument();

        // The SOAP services by path, each with the body element of the one call it answers.
        static readonly Dictionary<string, string> Methods = new Dictionary<string, string> {
            { "/mscrmservices/2006/crmservice.asmx", "fetchXml" },
            { "/mscrmservices/2006/metadataservice.asmx", "RetrieveEntityMetadata" },
            { "/appwebservices/relatedinformation.asmx", "GetContextHtml" },
        };

        static void Main(string[] args) {
            int port = args.Length > 0 ? Int32.Parse(args[0]) : 5555;
            _data.Load(Path.Combine(_directory, "data.xml"));

            // Point the project's settings at this server, as an install of the CRM server and
            // client would.
            string serverUrl = "http://127.0.0.1:" + port + "/mscrmservices";
            RegistryKey clientKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\MSCRMClient");
            clientKey.SetValue("ServerUrl", serverUrl);
            clientKey.SetValue("RCOffline", 0, RegistryValueKind.DWord);
            RegistryKey serverKey = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\MSCRM");
            serverKey.SetValue("ServerUrl", serverUrl);
            clientKey.Flush();
            serverKey.Flush();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("CRM server stand-in listening on http://127.0.0.1:{0}/", port);
            while (true) {
                HttpListenerContext context = listener.GetContext();
                try {
                    Handle(context);
                } catch (Exception ex) {
                    Console.Error.WriteLine(ex);
                } finally {
                    context.Response.Close();
                }
            }
        }

        static void Handle(HttpListenerContext context) {
            string path = context.Request.Url.AbsolutePath.ToLower();
            if (context.Request.HttpMethod == "GET" && path == "/_controls/lookup/lookupsingle.aspx") {
                Write(context.Response, 200, "text/html; charset=utf-8", File.ReadAllText(Path.Combine(_directory, "lookupsingle.html")));
                return;
            }
            string method;
            if (context.Request.HttpMethod != "POST" || !Methods.TryGetValue(path, out method)) {
                Write(context.Response, 404, "text/plain", "Not found");
                return;
            }

            string body;
            try {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                ns.AddNamespace("soap", SoapNamespace);
                ns.AddNamespace("ws", WebServicesNamespace);
                XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
                if (call == null || call.NamespaceURI != WebServicesNamespace || call.LocalName != method) {
                    throw new ArgumentException("The request holds no call of " + method + ".");
                }
                if (method == "fetchXml") {
                    body = "<FetchResult xmlns=\"" + WebServicesNamespace + "\">" + Escape(Fetch(call.InnerText)) + "</FetchResult>";
                } else if (method == "RetrieveEntityMetadata") {
                    body = RetrieveEntityMetadata(Text(call, "ws:entityName", ns), Text(call, "ws:flags", ns));
                } else {
                    body = "<GetContextHtmlResponse xmlns=\"" + WebServicesNamespace + "\">" + Element("GetContextHtmlResult", Escape(GetContextHtml(call.SelectSingleNode("ws:context", ns)))) + "</GetContextHtmlResponse>";
                }
            } catch (Exception ex) {
                string fault = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>Server was unable to process request.</faultstring>" +
                    "<detail><error><description>" + Escape(ex.Message) + "</description></error></detail></soap:Fault>";
                Write(context.Response, 500, "text/xml; charset=utf-8", Envelope(fault));
                return;
            }
            Write(context.Response, 200, "text/xml; charset=utf-8", Envelope(body));
        }

        static string Fetch(string fetchXml) {
            XmlDocument fetch = new XmlDocument();
            fetch.LoadXml(fetchXml);
            XmlElement entity = (XmlElement)fetch.SelectSingleNode("fetch/entity");
            if (entity == null) {
                throw new ArgumentException("The query names no entity.");
            }
            XmlElement table = Entity(entity.GetAttribute("name"));

            List<XmlElement> rows = new List<XmlElement>();
            foreach (XmlElement record in table.SelectNodes("record")) {
                bool match = true;
                foreach (XmlElement filter in entity.SelectNodes("filter")) {
                    match &= Matches(record, filter);
                }
                if (match) rows.Add(record);
            }

            // Only the first order element counts, and link-entity elements are never read, unlike
            // the CRM server's fetch, which sorts by each order element in turn and joins linked
            // entities.
            XmlElement order = (XmlElement)entity.SelectSingleNode("order");
            if (order != null) {
                string attribute = order.GetAttribute("attribute");
                int direction = order.GetAttribute("descending") == "true" ? -1 : 1;
                rows.Sort((a, b) => direction * CompareValues(Value(a, attribute), Value(b, attribute)));
            }

            string countText = fetch.DocumentElement.GetAttribute("count");
            string pageText = fetch.DocumentElement.GetAttribute("page");
            int page = pageText.Length > 0 ? Int32.Parse(pageText) : 1;
            bool moreRecords = false;
            if (countText.Length > 0) {
                int count = Int32.Parse(countText);
                int skip = Math.Min(rows.Count, (page - 1) * count);
                moreRecords = rows.Count > skip + count;
                rows = rows.GetRange(skip, Math.Min(count, rows.Count - skip));
            }

            XmlDocument result = new XmlDocument();
            XmlElement resultset = result.CreateElement("resultset");
            resultset.SetAttribute("morerecords", moreRecords ? "1" : "0");
            resultset.SetAttribute("paging-cookie", moreRecords ? "<cookie page=\"" + page + "\" />" : "");
            result.AppendChild(resultset);
            XmlNodeList attributes = entity.SelectNodes("attribute");
            foreach (XmlElement record in rows) {
                XmlElement row = result.CreateElement("result");
                resultset.AppendChild(row);
                foreach (XmlNode value in record.ChildNodes) {
                    bool wanted = attributes.Count == 0;
                    foreach (XmlElement attribute in attributes) {
                        wanted |= attribute.GetAttribute("name") == value.Name;
                    }
                    if (wanted && value is XmlElement) row.AppendChild(result.ImportNode(value, true));
                }
            }
            return result.OuterXml;
        }

        static bool Matches(XmlElement record, XmlElement filter) {
            bool any = filter.GetAttribute("type") == "or";
            bool result = !any;
            foreach (XmlNode part in filter.ChildNodes) {
                bool match;
                if (part.Name == "filter") {
                    match = Matches(record, (XmlElement)part);
                } else if (part.Name == "condition") {
                    match = ConditionMatches((XmlElement)part, Value(record, ((XmlElement)part).GetAttribute("attribute")));
                } else {
                    continue;
                }
                result = any ? result || match : result && match;
            }
            return result;
        }

        static bool ConditionMatches(XmlElement condition, string value) {
            // Only eq, eq-userid, like and in are understood, and any other operator becomes a
            // fault here, while the CRM server's fetch also takes operators such as ne, null or
            // gt.
            switch (condition.GetAttribute("operator")) {
                case "eq":
                    return value != null && String.Compare(value, condition.GetAttribute("value"), true) == 0;
                case "eq-userid":
                    return value != null && String.Compare(value, _data.DocumentElement.GetAttribute("currentuser"), true) == 0;
                case "like":
                    string pattern = "^" + Regex.Escape(condition.GetAttribute("value")).Replace("%", ".*").Replace("_", ".") + "$";
                    return value != null && Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                case "in":
                    foreach (XmlNode item in condition.SelectNodes("value")) {
                        if (value != null && String.Compare(value, item.InnerText.Trim(), true) == 0) return true;
                    }
                    return false;
                default:
                    throw new ArgumentException("Unknown condition operator " + condition.GetAttribute("operator") + ".");
            }
        }

        static int CompareValues(string a, string b) {
            decimal x, y;
            if (a != null && b != null && Decimal.TryParse(a, out x) && Decimal.TryParse(b, out y)) {
                return x.CompareTo(y);
            }
            return String.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static string Value(XmlElement record, string attribute) {
            XmlNode node = record.SelectSingleNode(attribute);
            return node == null ? null : node.InnerText;
        }

        static XmlElement Entity(string name) {
            foreach (XmlElement entity in _data.DocumentElement.SelectNodes("entity")) {
                if (entity.GetAttribute("name") == name) return entity;
            }
            throw new ArgumentException("The entity " + name + " does not exist.");
        }

        static string RetrieveEntityMetadata(string entityName, string flags) {
            XmlElement entity = Entity(entityName);
            StringBuilder metadata = new StringBuilder();
            metadata.Append(Element("m:Name", Escape(entityName)));
            metadata.Append(Element("m:ObjectTypeCode", Escape(entity.GetAttribute("objecttypecode"))));
            metadata.Append(Element("m:DisplayName", Escape(entity.GetAttribute("displayname"))));
            metadata.Append(Element("m:PrimaryField", Escape(entity.GetAttribute("primaryfield"))));
            metadata.Append(Element("m:PrimaryKey", Escape(entity.GetAttribute("primarykey"))));
            // Only the name, type code, display name, primary field and key, and the attribute
            // names and display names are returned, and other flags add nothing, while the CRM
            // metadata service returns many more properties of each entity and attribute.
            if (flags.Contains("IncludeAttributes") || flags.Contains("All")) {
                StringBuilder attributes = new StringBuilder();
                foreach (XmlElement attribute in entity.SelectNodes("attribute")) {
                    attributes.Append(Element("m:Attribute", Element("m:Name", Escape(attribute.GetAttribute("name"))) + Element("m:DisplayName", Escape(attribute.GetAttribute("displayname")))));
                }
                metadata.Append(Element("m:Attributes", attributes.ToString()));
            }
            return "<RetrieveEntityMetadataResponse xmlns=\"" + WebServicesNamespace + "\" xmlns:m=\"" + MetadataNamespace + "\">" +
                Element("RetrieveEntityMetadataResult", metadata.ToString()) + "</RetrieveEntityMetadataResponse>";
        }

        static string GetContextHtml(XmlNode context) {
            StringBuilder html = new StringBuilder("<span class=\"Context\">");
            if (context != null) {
                foreach (XmlNode item in context.ChildNodes) {
                    XmlNode displayName = item.SelectSingleNode("*[local-name()='DisplayName']");
                    if (displayName != null) {
                        html.AppendFormat("<span class=\"Category\">{0}</span>", WebUtility.HtmlEncode(displayName.InnerText));
                    }
                }
            }
            return html.Append("</span>").ToString();
        }

        static string Text(XmlNode node, string xpath, XmlNamespaceManager ns) {
            XmlNode child = node.SelectSingleNode(xpath, ns);
            if (child == null) throw new ArgumentException("The call misses " + xpath + ".");
            return child.InnerText;
        }

        static string Element(string name, string content) {
            return "<" + name + ">" + content + "</" + name + ">";
        }

        static string Escape(string text) {
            return System.Security.SecurityElement.Escape(text);
        }

        static string Envelope(string body) {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }

        static void Write(HttpListenerResponse response, int status, string contentType, string text) {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
