/*
 * Downloads a lookup page from the CRM server named on the command line, signing in with the
 * current Windows login, and pulls every "var LOCID_" string assignment out of its text. Each pair
 * becomes a message under a client node of messages.xml; a fixed list of English strings goes
 * under a server node. Main fetches, parses and saves in one pass, and CreateMessageElement builds
 * each entry.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;

namespace Setup
{
    class LocalizationExporter
    {


 [STAThread]
 private static void Main(string[] args)
 {
		 if (args.Length==0)
		 {
				 System.Console.WriteLine("Usage: setup <Server>, e.g. setup crmserver.");
				 System.Console.WriteLine("The CRM server must be configured to accept the http protocol. If you're using https only, please change this setting temporarily. You can reset it after setup is complete.");
				 return;
		 }
		 // Only the first argument is read, and it is used as the host of a plain http URL, as the
		 // usage text warns.
		 WebRequest req = WebRequest.Create("http://" + args[0] + "/_controls/lookup/lookupsingle.aspx?class=ParentLookup&objecttypes=1&browse=0");
		 req.Credentials = CredentialCache.DefaultCredentials;
		 // Uses the current Windows login. A failed request or error status throws here,
		 // before any file is written.
		 HttpWebResponse response = req.GetResponse() as HttpWebResponse;
		 string pageText = null;
		 using (Stream dataStream = response.GetResponseStream())
		 {
				 using (StreamReader bodyReader = new StreamReader(dataStream))
				 {
						 pageText = bodyReader.ReadToEnd();
				 }
		 }
		 XmlDocument messages = new XmlDocument();
		 messages.AppendChild(messages.CreateXmlDeclaration("1.0", "UTF-8", null));
		 messages.AppendChild(messages.CreateElement("messages"));
		 XmlElement client = messages.CreateElement("client");
		 XmlElement server = messages.CreateElement("server");
		 messages.DocumentElement.AppendChild(client);
		 messages.DocumentElement.AppendChild(server);
		 // Each match points at "var", and the next "\";" after it marks the end of that
		 // assignment.
		 int variableIndex = pageText.IndexOf("var LOCID_");
		 while (variableIndex != -1)
		 {
				 int endOfVariable = pageText.IndexOf("\";", variableIndex);
				 if (endOfVariable != -1)
				 {
						 // The length keeps the closing quote but drops the semicolon: for "var
						 // LOCID_X = \"Hi\";" at index 0 the quote is at 17, so 18 characters give
						 // "var LOCID_X = \"Hi\"".
						 string variable = pageText.Substring(variableIndex, endOfVariable - variableIndex + 1);
						 int equals = variable.IndexOf('=');
						 if (equals != -1)
						 {
								 // Skipping the four characters "var " starts the name at LOCID_;
								 // the example gives the name "LOCID_X" and the quoted value
								 // "\"Hi\"".
								 string variableName = variable.Substring(4, equals - 4).Trim();
								 string variableValue = variable.Substring(equals + 1).Trim();
								 // remove quotes
								 if (variableValue.StartsWith("\""))
								 {
										 variableValue = variableValue.Substring(1);
								 }
								 if (variableValue.EndsWith("\""))
								 {
										 variableValue = variableValue.Substring(0, variableValue.Length - 1);
								 }
								 client.AppendChild(CreateMessageElement(messages, variableName, variableValue));
						 }
				 }
				 // Searching from one past the current match moves the scan forward, so a match
				 // without "\";" or "=" is skipped rather than ending the loop.
				 variableIndex = pageText.IndexOf("var LOCID_", variableIndex + 1);
		 }

		 server.AppendChild(CreateMessageElement(messages, "OrderBy", "Order by {0}"));
		 server.AppendChild(CreateMessageElement(messages, "SelectedRecordsOf", "of"));
		 server.AppendChild(CreateMessageElement(messages, "SelectedRecordsSelected", "selected."));
		 server.AppendChild(CreateMessageElement(messages, "LoadFirstPage", "Load first page"));
		 server.AppendChild(CreateMessageElement(messages, "LoadPrevPage", "Load previous page"));
		 server.AppendChild(CreateMessageElement(messages, "Page", "Page"));
		 server.AppendChild(CreateMessageElement(messages, "LoadNextPage", "Load next page"));
		 server.AppendChild(CreateMessageElement(messages, "MenuOpen", "Open"));
		 server.AppendChild(CreateMessageElement(messages, "MenuPrint", "Print..."));
		 server.AppendChild(CreateMessageElement(messages, "MenuRefresh", "Refresh list"));
		 server.AppendChild(CreateMessageElement(messages, "Tips", "Tips"));

		 // The relative path puts the file in the working directory and overwrites any earlier
		 // file.
		 messages.Save("messages.xml");

 }

		/// <summary>
		/// Creates a message element with the id and value attributes; XmlDocument escapes quotes
		/// and ampersands in the values when it saves.
		/// </summary>
		private static XmlElement CreateMessageElement(XmlDocument doc, string variableName, string variableValue)
		{
				XmlElement message = doc.CreateElement("message");
				XmlAttribute name = doc.CreateAttribute("id");
				XmlAttribute value = doc.CreateAttribute("value");
				name.InnerText = variableName;
				value.InnerText = variableValue;
				message.Attributes.Append(name);
				message.Attributes.Append(value);
				return message;
		}

    }
}
