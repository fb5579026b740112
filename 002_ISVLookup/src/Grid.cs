/*
 * Builds a lookup grid for a web page from a lookup definition file and a query against the CRM
 * web services. Each constructor fills a GridParams from a different source: an assistant context
 * and list, a posted XML grid document, or the request query string. Each then calls DoQuery,
 * which loads the definition, resolves the service URLs from the registry and fetches entity
 * metadata. DoQuery then builds a FetchXML query from the definition's columns, datasource
 * conditions and the sort and paging values, and keeps the result document. The public Get*
 * methods render HTML and script fragments from the metadata, columns and result that DoQuery
 * stored. Static state is shared by all instances in the process: the service directory, the
 * client and server message tables, the connection string and a query counter that limits the
 * results.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Web;
using System.Net;
using System.Security;
using Microsoft.Win32;
using System.Data;

namespace ISVLookup {
	public class Grid {


        /// <summary>
        /// Shared by every instance in the process and only set again when the static is
        /// initialized. DoQuery decrements it once per query, so the 20th query leaves it at 0 and
        /// the 21st at -1. From that point on, DoQuery empties each result and
        /// GetPropertyAndNewButton shows the restart notice.
        /// </summary>
        private static int RemainingLookups = 20;

		#region Fields

		private static readonly string ApplicationDirectory = "/customLookup";
		/// <summary>
		/// Virtual path resolved with MapPath. ReadLookupDefinitionFile looks here for
		/// "&lt;class&gt;.xml", and messages.xml is read from ApplicationDirectory.
		/// </summary>
		private static readonly string LookupDirectory = ApplicationDirectory + "/lookup";

		private HttpServerUtility _serverUtility;
		/// <summary>
		/// Holds the named parameters, paging values, entity name and lookup mode. Constructors
		/// fill it, and DoQuery reads it to substitute "!name" condition values.
		/// </summary>
		private GridParams _gridParams;
		/// <summary>
		/// Read from the cld_otc and cld_id parameters in DoQuery; only GetCreateScript uses them.
		/// </summary>
		private string _relatedEntityTypeCode;
		private string _relatedEntityId;
		private Messages _gridMessages;
		private Messages _buttons;
		private Options _options;
		/// <summary>
		/// Single attribute name without the ":1"/":0" order suffix. If it is still empty when
		/// DoQuery reads the columns, the first non-linked column is used.
		/// </summary>
		private string _sortColumns;
		private bool _sortAscending = true;
		private CrmMetadataService3.EntityMetadata _entityMetadata;
		private Columns _columns;
		/// <summary>
		/// Fetch result. DoQuery strips its result rows when the query counter is negative.
		/// </summary>
		private XmlDocument _resultDoc;
		/// <summary>
		/// Loaded again for every query because DoQuery edits it in place, replacing or removing
		/// conditions and removing empty filters.
		/// </summary>
		private XmlDocument _lookupDefinitionDoc;
		private RelatedInformationService3.Context _context;
		private RelatedInformationService3.LookupList _lookupList;
		/// <summary>
		/// Taken from the lookup list or from the CategoryId and TabIndex parameters. They become
		/// the script object name and tab order in assistant rows.
		/// </summary>
		private string _assistantCategoryId;
		private int _assistantTabIndex;
		/// <summary>
		/// Element read from each result for the assistant row text: the columns element's
		/// assistantField attribute, or else the entity's primary field.
		/// </summary>
		private string _formAssistantPrimaryField;
		/// <summary>
		/// When false, DoQuery uses the default credentials and the service directory read from the
		/// registry.
		/// </summary>
		private bool _isDevMachine = false;

		/// <summary>
		/// Lock objects for the double-checked lazy creation of the static connection string and
		/// message tables.
		/// </summary>
		private static readonly Object _connectionStringLock = new Object();
        private static Object _clientMessagesLock = new Object();
        private static Object _serverMessagesLock = new Object();
        private const Boolean IsOutlookClient = true;
		private static string _connectionString;
		private static string _webServiceDirectory;
		private static Messages _clientMessages;
		private static Messages _serverMessages;
		/// <summary>
		/// Filled by ReadPrivileges. They control the New button's enabled state and the
		/// _enableRemoveButton script variable.
		/// </summary>
		private bool _canCreate = false;
		private bool _enableRemoveButton = false;
		/// <summary>
		/// Accumulates the FetchXML attribute elements that DoQuery inserts into the entity
		/// element.
		/// </summary>
		private StringBuilder _attributes = new StringBuilder();
		/// <summary>
		/// Client for crmservice.asmx, created in DoQuery; it is used for the fetch and the
		/// access-rights check.
		/// </summary>
		private Service _service;

		#endregion

		
		#region Constructors

		/// <summary>
		/// Assistant-mode grid: the context and lookup list supply the tab index, category, display
		/// field, object type and lookup class. The pairs in additionalParams are added before the
		/// fixed parameters below, and the query runs only after all of them are set.
		/// </summary>
		public Grid(RelatedInformationService3.Context context, RelatedInformationService3.LookupList lookupList, HttpServerUtility server,
			string id, string additionalParams) {
			
			_serverUtility = server;
			_gridParams = new GridParams();
			_gridParams.LookupMode = LookupMode.Assistant;
			_context = context;
			_lookupList = lookupList;
			_assistantCategoryId = _lookupList.CategoryId;
			_assistantTabIndex = _context.TabIndex;
			ReadWebServiceDirectory();

			_sortColumns = null;

			if (additionalParams != null) {
				// Pairs without '=' are skipped. For "a=b=c" only the first two parts are used, so
				// the value is "b". For "x=ab%20c&y" the parameter x becomes "ab c" and y is
				// ignored. Decoding or add failures are swallowed, so one bad pair does not stop
				// the rest.
				foreach (string param in additionalParams.Split('&')) {
					if (param.IndexOf('=') != -1) {
						string[] nameValue = param.Split('=');
						try {
							_gridParams.AddNamedParameter(server.UrlDecode(nameValue[0]), server.UrlDecode(nameValue[1]));
						}
						catch {
							// Ignore!!!
						}

					}
				}
			}

			// Add parameters
			_gridParams.AutoRefresh = false;
			// Fixed settings for the assistant list: no refresh or column header, no jump bar,
			// asynchronous refresh and at most 10 rows before scrolling. ObjectType and otc both
			// carry the list's object type code.
			_gridParams.AddNamedParameter("TabIndex", context.TabIndex.ToString());
			_gridParams.AddNamedParameter("DisplayNameProperty", lookupList.DisplayField);
			_gridParams.AddNamedParameter("DisplayNameAttribute", "");
			_gridParams.AddNamedParameter("ValueProperty", "contactid");
			_gridParams.AddNamedParameter("ObjectType", lookupList.ObjectType.ToString());
			_gridParams.AddNamedParameter("browse", "0");
			_gridParams.AddNamedParameter("CategoryId", lookupList.CategoryId);
			_gridParams.StandardLookupClass = lookupList.LookupClass;
			_gridParams.AddNamedParameter("searchvalue", _gridParams.GetNamedParameter("searchvalue"));
			_gridParams.AddNamedParameter("enablerefresh", "0");
			_gridParams.AddNamedParameter("enablecolumnheader", "0");
			_gridParams.AddNamedParameter("showjumpbar", "0");
			_gridParams.AddNamedParameter("refreshasynchronous", "1");
			_gridParams.AddNamedParameter("expandable", "1");
			_gridParams.AddNamedParameter("maxrowsbeforescroll", "10");
			_gridParams.AddNamedParameter("gridstatusbarcssclass", "gridStatusBar gridBar gridStatusBarRI");
			_gridParams.AddNamedParameter("otc", lookupList.ObjectType.ToString());

			// Runs last, so the query sees every parameter set above.
			DoQuery();
		}

		/// <summary>
		/// Grid rebuilt from an XML document whose root children are compared lowercased; element
		/// names not listed below are ignored.
		/// </summary>
		public Grid(XmlDocument gridDocument, HttpServerUtility server) {
			_serverUtility = server;
			_gridParams = new GridParams();
			ReadWebServiceDirectory();


			foreach (XmlNode definitionNode in gridDocument.DocumentElement.ChildNodes) {
				switch (definitionNode.LocalName.ToLower()) {
					case "sortcolumns":
						_sortColumns = definitionNode.InnerText;
						// The text has the form "column:order". "fullname:0" gives fullname
						// descending and "fullname:1" gives fullname ascending. "fullname:x" drops
						// everything after the last colon and sorts ascending. Text without a
						// colon is kept whole and keeps the current order flag, which starts
						// ascending.
						int orderPos = _sortColumns.LastIndexOf(':');
						if (orderPos != -1) {
							if (_sortColumns.EndsWith(":1")) {
								_sortColumns = _sortColumns.Substring(0, _sortColumns.Length - 2);
								_sortAscending = true;
							}
							else if (_sortColumns.EndsWith(":0")) {
								_sortColumns = _sortColumns.Substring(0, _sortColumns.Length - 2);
								_sortAscending = false;
							}
							else {
								_sortColumns = _sortColumns.Substring(0, orderPos);
								_sortAscending = true;
							}
						}
						break;

					case "pagenum":
						_gridParams.SetPageNumber(definitionNode.InnerText);
						break;

					case "recsperpage":
						_gridParams.SetRecordsPerPage(definitionNode.InnerText);
						break;

					case "pagingcookie":
						_gridParams.PagingCookie = definitionNode.InnerText;
						break;

					case "parameters":
						XmlNodeList parameters = definitionNode.ChildNodes;
						foreach (XmlNode parameterNode in parameters) {
							// Each child element becomes a named parameter under its element name.
							// TabIndex and CategoryId, in any letter case, are also copied into
							// the assistant fields. A non-numeric tab index leaves the previous
							// value.
							_gridParams.AddNamedParameter(parameterNode.Name, parameterNode.InnerText);
							if (parameterNode.Name.ToLower() == "tabindex") {
								try {
									_assistantTabIndex = Int32.Parse(parameterNode.InnerText);
								} catch {
									// ignore!
								}

							} else if (parameterNode.Name.ToLower() == "categoryid") {
								_assistantCategoryId = parameterNode.InnerText;
							}
						}
						break;
				}
			}

			DoQuery();
		}

		/// <summary>
		/// Lookup-mode grid whose parameters come from the request query string. The paging cookie
		/// is read from the pagingCookie parameter before the query runs.
		/// </summary>
		public Grid(HttpServerUtility server, HttpRequest request) {
			_serverUtility = server;
			_gridParams = new GridParams(request.QueryString);

			_gridParams.LookupMode = LookupMode.Lookup;
			ReadWebServiceDirectory();


			// Get the paging cookie from the request
			_gridParams.PagingCookie = _gridParams.GetNamedParameter("pagingCookie");
			DoQuery();
		}

		#endregion


		#region Private methods

		private static void ReadWebServiceDirectory()
		{
			if (_webServiceDirectory == null)
			{
				try
				{
					RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\MSCRMClient");
					int rcoffline = (int) key.GetValue("RCOffline", 0);
					string serverUrl;

					if (rcoffline != 0)
						serverUrl = "http://localhost:" + ((String)key.GetValue("CassiniPort")) + "/MSCRMServices";
					else
						serverUrl = (String)key.GetValue("ServerUrl");
					
					// A trailing slash is needed because DoQuery appends "2006/crmservice.asmx"
					// directly.
					if (!serverUrl.EndsWith("/")) serverUrl += "/";

					_webServiceDirectory = serverUrl ;

				}
				catch (Exception ex)
				{
					throw new ArgumentException("One of the following values in the registry key HKCU\\Software\\Microsoft\\MSCRMClient is not set correctly: RCOffline, CassiniPort or ServerUrl.", ex);
				}

			}
		}

		/// <summary>
		/// A dot marks a column read through a related entity, such as "b.c". Such columns are not
		/// requested as fetch attributes and are not sortable in the header.
		/// </summary>
		private bool IsLinkedColumn(string attributeName) {
			return attributeName.IndexOf('.') != -1;
		}

		/// <summary>
		/// Runs one query for the current parameters. It normalizes the search value and loads the
		/// message tables and the definition, then fetches metadata and builds FetchXML from the
		/// columns, conditions, sort and paging. It then fetches and reads the paging state from
		/// the result.
		/// </summary>
		private void DoQuery()
		{
		    // The counter drops before the fetch, so the query that brings it to -1 already
		    // returns no rows.
		    RemainingLookups--;


			// Read the relation entity type code and id
			_relatedEntityTypeCode = _gridParams.GetNamedParameter("cld_otc");
			_relatedEntityId = _gridParams.GetNamedParameter("cld_id");

			// An empty value becomes "*", so it matches everything as "%". Then '*' becomes '%'
			// and '?' becomes '_', and text with neither wildcard is wrapped in '%'. For example,
			// "smi" becomes "%smi%", while "sm?th" becomes "sm_th" without wrapping. A null value,
			// or one of only spaces, is not written back.
			string searchValue = _gridParams.GetNamedParameter("searchValue");
			if (searchValue != null && searchValue.Length == 0) searchValue = "*";
			if (searchValue != null && searchValue.Trim().Length > 0) {
				// Convert '*' and '?'
				searchValue = searchValue.Replace('*', '%');
				searchValue = searchValue.Replace('?', '_');
				if (searchValue.IndexOf('%') == -1 && searchValue.IndexOf('_') == -1)
					searchValue = "%" + searchValue + "%";
				_gridParams.AddNamedParameter("searchValue", searchValue);
			}

			// Read the resource strings (messages)
			string messageFilename = _serverUtility.MapPath(ApplicationDirectory + "/messages.xml");
			// Both tables come from the same file and are loaded once per process. The second null
			// check inside the lock stops a second load when two requests arrive together.
			if (_clientMessages == null) {
                System.Threading.Monitor.Enter(_clientMessagesLock);
                try
			    {
			        if (_clientMessages == null) _clientMessages = new Messages(messageFilename, "/messages/client/message");
			    }
			    finally
			    {
                    System.Threading.Monitor.Exit(_clientMessagesLock);
			    }
			}
			if (_serverMessages == null) {
                System.Threading.Monitor.Enter(_serverMessagesLock);
                try
			    {
                    if (_serverMessages == null) _serverMessages = new Messages(messageFilename, "/messages/server/message");
                }
                finally
                {
                    System.Threading.Monitor.Exit(_serverMessagesLock);
                }
			}

            // Throws when the lookup class path resolves outside the lookup directory.
            _lookupDefinitionDoc = ReadLookupDefinitionFile(LookupDirectory, _gridParams.CustomLookupClass);
			// Options is built before the try block and is used afterwards for tracing, the
			// distinct flag and the create-button settings.
			_options = new Options(_lookupDefinitionDoc, "lookup/object/options");

			String serviceUrl = null;
			String metadataUrl = null;

			_options.LogTrace("Root directory = " + _serverUtility.MapPath("/"));
		

			// Any failure in the rest of the query is logged through Options.LogError and rethrown
			// unchanged.
			try {
				_gridMessages = new Messages(_lookupDefinitionDoc, "/lookup/object/messages/message");
				_buttons = new Messages(_lookupDefinitionDoc, "lookup/object/buttons/button");

				XmlNode definitionNode = _lookupDefinitionDoc.DocumentElement.SelectSingleNode("object");

				// The object element's type attribute names the entity. A missing object element
				// or type attribute fails here and is logged.
				_gridParams.EntityName = definitionNode.Attributes["type"].InnerText;

				ICredentials credentials;
				// Chooses credentials and endpoints: the default credentials with the registry
				// directory, or fixed endpoints with explicit network credentials.
				if (!_isDevMachine)
				{
					// Used without a page reference we have to impersonate manually
					credentials = CredentialCache.DefaultCredentials;

					serviceUrl = _webServiceDirectory + "2006/crmservice.asmx";
					metadataUrl = _webServiceDirectory + "2006/metadataservice.asmx";
				}
				else
				{
					// Used during development
					credentials = new NetworkCredential("administrator", "<password>");

					// Use during development
					serviceUrl   = "http://crm.example/mscrmservices/2006/crmservice.asmx";
					metadataUrl  = "http://crm.example/mscrmservices/2006/metadataservice.asmx";
				}

				_options.LogTrace("serviceUrl = " + serviceUrl);
				_options.LogTrace("metadataServiceUrl = " + metadataUrl);

				_service = new Service(serviceUrl, credentials);
				
				// Fetch the entity information
				CrmMetadataService3.MetadataService metadataService = new CrmMetadataService3.MetadataService();
				metadataService.Credentials = credentials;
				metadataService.Url = metadataUrl;
				
				// The attributes are included because GetGridHeader looks up display names. The
				// primary key, primary field and object type code are also taken from here.
				_entityMetadata = metadataService.RetrieveEntityMetadata(_gridParams.EntityName, CrmMetadataService3.EntityFlags.IncludeAttributes);
				_gridParams.EntityTypeCode = _entityMetadata.ObjectTypeCode;

				// Read the columns
				XmlNode columnsNode = definitionNode.SelectSingleNode("columns");
				XmlAttribute assistantFieldAttribute = columnsNode.Attributes["assistantField"];
				if (assistantFieldAttribute != null)
					_formAssistantPrimaryField = assistantFieldAttribute.Value;
				else
					_formAssistantPrimaryField = _entityMetadata.PrimaryField;

				_columns = new Columns(definitionNode.SelectNodes("columns/column"));
				// The primary key is always requested first because every renderer reads it as the
				// row id. Each non-linked column follows, and the first of them becomes the sort
				// column when none was given. For example, with columns a, b.c and d, no sort and
				// primary field a, the request is key, a, d, sorted by a ascending. If the
				// assistant field is not among the columns, it is appended.
				_attributes.AppendFormat("<attribute name=\"{0}\"/>\r\n", _entityMetadata.PrimaryKey);
				bool found = false;
				foreach (Column column in _columns) {
					if (!IsLinkedColumn(column.AttributeName)) {
						_attributes.AppendFormat("<attribute name=\"{0}\"/>\r\n", column.AttributeName);
						if (_sortColumns == null || _sortColumns.Trim().Length == 0) {
							_sortColumns = column.AttributeName;
							_sortAscending = true;
						}
						if (column.AttributeName == _formAssistantPrimaryField)
						{
							found = true;
						}
					}
				}
				if (!found)
				{
					_attributes.AppendFormat("<attribute name=\"{0}\"/>\r\n", _formAssistantPrimaryField);
				}


				// Fill the parameters in the query
				XmlNode datasourceNode = definitionNode.SelectSingleNode("datasource");
				// "//condition" is absolute, so it matches conditions anywhere in the definition
				// document, not only under datasource. A value such as "!cld_id" is replaced by
				// that parameter's value, or the whole condition is removed when the parameter is
				// absent. The list is walked from the end, so removals do not shift entries still
				// to be visited.
				XmlNodeList conditionNodes = datasourceNode.SelectNodes("//condition");
				for (int index = conditionNodes.Count-1; index >= 0; index--) {
					XmlNode conditionNode = conditionNodes[index];
					XmlAttribute valueAttribute = conditionNode.Attributes["value"];
					if (valueAttribute != null && valueAttribute.InnerText.StartsWith("!")) {
						string parameterValue = _gridParams.GetNamedParameter(valueAttribute.InnerText.Substring(1));
						if (parameterValue == null) {
							conditionNode.ParentNode.RemoveChild(conditionNode);
						} else {
							valueAttribute.InnerText = parameterValue;
						}
					}
				}

				// Remove filters without conditions
				XmlNodeList filterNodes = datasourceNode.SelectNodes("//filter");
				for (int index = filterNodes.Count-1; index >= 0; index--) {
					XmlNode filterNode = filterNodes[index];
					if (filterNode.ChildNodes.Count == 0) {
						filterNode.ParentNode.RemoveChild(filterNode);
					}
				}

				// Build the query for the grid
				string conditions = datasourceNode.InnerXml;
				// FetchXML takes a descending flag, so it is the inverse of _sortAscending. Only
				// one order element is written, for the single sort attribute.
				string orderString = String.Format("<order attribute=\"{0}\" descending=\"{1}\" />", SecurityElement.Escape(_sortColumns), _sortAscending ? "false": "true");


				// Build the fetch string
				string fetchFormat = "<fetch mapping=\"logical\" count=\"{0}\" page=\"{1}\" paging-cookie=\"{2}\" distinct=\"{7}\">\r\n" +
					"                  <entity name=\"{3}\">\r\n" +
					"                     {4}\r\n" +
					"                     {5}\r\n" +
					"                     {6}\r\n" +
					"                  </entity>\r\n" +
					"               </fetch>";

				string fetchstring = String.Format(fetchFormat, _gridParams.RecordsPerPage, _gridParams.PageNumber, SecurityElement.Escape(_gridParams.PagingCookie), _gridParams.EntityName, orderString, _attributes.ToString(), conditions, _options.Distinct ? "true" : "false" );

				_options.LogTrace("FetchXML = \r\n{0}", fetchstring);

				// Perform the fetch
				ReadPrivileges();
				string resultString = _service.Fetch(fetchstring);

				_options.LogTrace("ResultXML = \r\n{0}", resultString);

				_resultDoc = new XmlDocument();
				_resultDoc.LoadXml(resultString);

				// Are there more records?
				XmlAttribute moreRecordsAttribute = _resultDoc.DocumentElement.Attributes["morerecords"];
				XmlAttribute pagingCookieAttribute = _resultDoc.DocumentElement.Attributes["paging-cookie"];
				// Only the text "1" counts as more records. A missing paging cookie becomes an
				// empty string, which GetGridProps hands back to the client.
				_gridParams.HasMoreRecords = moreRecordsAttribute != null && moreRecordsAttribute.InnerText == "1";
				_gridParams.PagingCookie = pagingCookieAttribute == null ? String.Empty : pagingCookieAttribute.InnerText;

                // The rows are removed after the paging state has been read, so HasMoreRecords and
                // the cookie still reflect the real fetch while no rows are rendered.
                if (RemainingLookups < 0)
                {
                    XmlNodeList resultNodes = _resultDoc.SelectNodes("resultset/result");
                    for (int index = resultNodes.Count-1; index >= 0; index--) 
                    {
                        XmlNode resultNode = resultNodes[index];
                        resultNode.ParentNode.RemoveChild(resultNode);
                    }
                }
			
			}
			catch (Exception ex) {
				Options.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// Maps the directory and "&lt;dir&gt;/&lt;class&gt;" plus ".xml", then normalizes both
		/// with GetFullPath. The file must lie under the directory, with a separator appended so a
		/// sibling such as "lookupX" does not match, and the comparison ignores case. For example,
		/// "contact" resolves to ".../lookup/contact.xml" and is loaded, while "../messages"
		/// resolves to ".../customLookup/messages.xml" and throws.
		/// </summary>
		private XmlDocument ReadLookupDefinitionFile(string applicationDir, string className) {
			string baseDir = Path.GetFullPath(_serverUtility.MapPath(applicationDir)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string path = Path.GetFullPath(_serverUtility.MapPath(applicationDir + "/" + className) + ".xml");
			if (!path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)) {
				throw new ArgumentException("The lookup class does not refer to a definition file in the lookup directory.", "className");
			}
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Emits a script block with one global variable per client message, named by its id and
		/// holding its value. Some Grid must have run DoQuery in this process first, because the
		/// table stays null until then.
		/// </summary>
		public static string GetClientMessages() {
			StringBuilder output = new StringBuilder();
			output.Append("<script type=\"text/javascript\" language=\"JavaScript\">\r\n");

			foreach(string id  in _clientMessages.Keys) {
				Message message = _clientMessages[id];
				output.AppendFormat("var {0} = \"{1}\";\r\n", id, message.Value);
			}
			output.Append("</script>\r\n");

			return output.ToString();
		}

		/// <summary>
		/// Linear search by exact name; returns null for linked columns or names the entity lacks.
		/// </summary>
		private CrmMetadataService3.AttributeMetadata GetAttributeMetadata(string attributeName) {
			foreach(CrmMetadataService3.AttributeMetadata attributeMetadata in _entityMetadata.Attributes) {
				if (attributeMetadata.Name == attributeName) return attributeMetadata;
			}

			return null;
		}

		public string GetGridParams() {
			return _gridParams.GetGridParamsHtml();		
		}

		/// <summary>
		/// The provider settings depend on _context, which only the assistant constructor sets. The
		/// values go into a hidden div that carries the grid state to the client. The sort state is
		/// written as "name:1" or "name:0", the same form the XML-document constructor parses.
		/// </summary>
		public string GetGridProps() {
			// Ermittle die notwendigen Parameter für die jeweilige Suchart
			string dataProvider;
			string uiProvider;
			string refreshAsync;
			int max;
			string enableMultiSort;
			string enablePagingWhenOnePage;

			if (_context != null) {
				// DataProvider und UIProvider, welche im Context gesetzt werden
				dataProvider = "Microsoft.Crm.Application.Controls.LookupCategoryDataProvider";
				uiProvider = "Microsoft.Crm.Application.Controls.ListUIProvider";
				// Darf nur den Wert True haben, da das sonst den kompletten Context leert!
				refreshAsync = "True";
				max = 0;
				enableMultiSort = "false";
				enablePagingWhenOnePage = "false";
			} else {
				// Parameter für das Grid zur Navigation
				dataProvider = "Microsoft.Crm.Application.Controls.LookupGridDataProvider";
				uiProvider = "Microsoft.Crm.Application.Controls.AppGridUIProvider";
				refreshAsync = "False";
				max = 1;
				enableMultiSort = "true";
				enablePagingWhenOnePage = "true";
			}

			StringBuilder sb = new StringBuilder();
			
			sb.Append("<div style=\"display: none;\" id=\"divGridProps\">");
			// SortierInfos
			sb.AppendFormat("<div id=\"sortColumns\" value=\"{0}:{1}\"></div>", _sortColumns, _sortAscending ? "1" : "0");
			// PageInfo
			sb.AppendFormat("<div id=\"pageNum\" value=\"{0}\"></div>", _gridParams.PageNumber);
			sb.AppendFormat("<div id=\"recsPerPage\" value=\"{0}\"></div>", _gridParams.RecordsPerPage);
			// Weitere Grid Parameter
			sb.AppendFormat("<div id=\"dataProvider\" value=\"{0}\"></div>", dataProvider);
			sb.AppendFormat("<div id=\"uiProvider\" value=\"{0}\"></div>", uiProvider);
			sb.AppendFormat("<div id=\"cols\" value=\"{0}\"></div>", "");
			sb.AppendFormat("<div id=\"max\" value=\"{0}\"></div>", max);
			sb.AppendFormat("<div id=\"refreshAsync\" value=\"{0}\"></div>", refreshAsync);
			sb.AppendFormat("<div id=\"pagingCookie\" value=\"{0}\"></div>", _gridParams.PagingCookie);
			sb.AppendFormat("<div id=\"enableMultiSort\" value=\"{0}\"></div>", enableMultiSort);
			sb.AppendFormat("<div id=\"enablePagingWhenOnePage\" value=\"{0}\"></div>", enablePagingWhenOnePage);
			sb.Append("</div>");			

			return sb.ToString();
		}

		/// <summary>
		/// oname carries the entity's object type code, and morerecords carries the paging flag.
		/// Assistant mode renders list rows; the other modes render a column group followed by grid
		/// rows.
		/// </summary>
		public string GetGridBodyTable() {
			StringBuilder xml = new StringBuilder();

			xml.AppendFormat("<table id=\"gridBodyTable\" tabindex=\"0\" cellspacing=\"0\" cellpadding=\"1\" class=\"gridData\" oname=\"{0}\" morerecords=\"{1}\">", _entityMetadata.ObjectTypeCode, _gridParams.HasMoreRecords ? "1" : "0");

			if (_gridParams.LookupMode == LookupMode.Assistant) {
				// The 'columns' in the table are actually <tr> tags and have to be layouted in an other way
				xml.Append(GetAssistantDataRows());
			}
			else {
				xml.Append(GetDataRowsColGroup());
				xml.Append(GetDataRows());
			}

			xml.Append("</table>");

			return xml.ToString();
		}

		/// <summary>
		/// Header bar widths: a 28px selector, a 2px divider, then each visible column followed by
		/// its own 2px divider. A hidden zero-width column is added when data is returned, so the
		/// header matches the body's extra cell.
		/// </summary>
		public string GetGridColGroup() {
			StringBuilder xml = new StringBuilder();
			xml.Append("<colgroup id=\"crmGrid_gridBarCols\">");

			// Selector
			xml.Append("<col width=\"28\" style=\"padding-left: 0px;\">");
			// Divider
			xml.Append("<col width=\"2\">");

            foreach (Column column in _columns)
            {
				if (!column.IsHidden) {
					xml.AppendFormat("<col class=\"grid\" width=\"{0}\">", column.Width);
					// Divider
					xml.Append("<col width=\"2\">");
				}
			}

			if (_columns.ReturnData) {
				xml.Append("<col width=\"0\" style=\"display: none;\">");
			}

			xml.Append("</colgroup>");

			return xml.ToString();
		}

		/// <summary>
		/// Body widths must line up with GetGridColGroup. The selector is 30px, the header's 28
		/// plus its divider, and each later visible column is 2px wider to take in the divider
		/// before it. For example, widths 100 and 150 give header columns 28, 2, 100, 2, 150, 2 and
		/// body columns 30, 100, 152. The first visible column is shaded.
		/// </summary>
		public string GetDataRowsColGroup() {
			StringBuilder xml = new StringBuilder();

			// Selector
			xml.Append("<col width=\"30\" style=\"padding-left: 0px;\">");

			bool firstColumn = true;
            foreach (Column column in _columns)
            {
                if (!column.IsHidden) {
					int colWidth = column.Width;
					if (!firstColumn) colWidth += 2;

					if (firstColumn) {
						xml.AppendFormat("<col width=\"{0}\" name=\"{1}\" style=\"padding-left: 10px; background-color: #EEF0F6;\">", colWidth, column.AttributeName);
					} else {
						xml.AppendFormat("<col width=\"{0}\" name=\"{1}\" style=\"padding-left: 10px;\">", colWidth, column.AttributeName);
					}
					firstColumn = false;
				}
			}

			if (_columns.ReturnData) {
				xml.Append("<col width=\"0\" name=\"data\" style=\"display: none;\">");
			}

			return xml.ToString();
		}
		
		/// <summary>
		/// One header row: a blank selector cell, a divider image, then a label cell and a resize
		/// cell for each visible column. The label is the metadata display name, or the attribute
		/// name for unknown or linked attributes, and a non-empty column Header replaces it. The
		/// tooltip formats the server message OrderBy with the label, or uses "Order by {0}" when
		/// that message is empty. Linked columns get neither the sort class nor a tooltip.
		/// </summary>
		public string GetGridHeader() {
			StringBuilder xml = new StringBuilder();

			xml.Append("<tr height=\"20\">");
			xml.Append("<td align=\"center\">&nbsp;</td>");
			xml.Append("<td><img src=\"/_grid/imgs/bar_line.gif\" /></td>");

            foreach (Column column in _columns)
            {
				if (!column.IsHidden) {
					// Ermittle die Meta-Daten

					CrmMetadataService3.AttributeMetadata metadata = GetAttributeMetadata(column.AttributeName);
					
					string title = _serverMessages["OrderBy"].Value;
					if (title.Length == 0) title = "Order by {0}";


					string attributeName;
					string attributeLabel;
					if (metadata != null) {
						attributeName = metadata.Name;
						attributeLabel = metadata.DisplayName;
					} else {
						attributeName = column.AttributeName;
						attributeLabel = column.AttributeName;
					}
					
					// Ggf. überschreiben
					if (column.Header != null && column.Header.Length > 0) {
						attributeLabel = column.Header;
					}
					
					string tooltip = String.Format(title, attributeLabel);

					// Write the HTML code
					if (IsLinkedColumn(column.AttributeName)) {
						xml.AppendFormat("<td field=\"{0}\" style=\"padding-left: 8px;\">", attributeName);
					} else {
						xml.AppendFormat("<td field=\"{0}\" class=\"sort\" title=\"{1}\">", attributeName, tooltip);
					}
					// The arrow image is made visible only on the current sort column; the same
					// image is used for both directions.
					if (column.AttributeName == _sortColumns) {
						xml.AppendFormat("<nobr>{0}<img src=\"/_grid/imgs/bar_up.gif\" class=\"sort\" style=\"visibility:visible;\"></nobr>", attributeLabel);
					} else {
						xml.AppendFormat("<nobr>{0}<img src=\"/_grid/imgs/bar_up.gif\" class=\"sort\"></nobr>", attributeLabel);
					}
					xml.Append("</td>");
					xml.Append("<td><img crmgrid=\"crmGrid\" class=\"Resize\" src=\"/_grid/imgs/resize.gif\"></td>");
				}
			}

			if (_columns.ReturnData) {
				xml.Append("<td ishidden=\"1\" field=\"data\"></td>");
			}

			xml.Append("</tr>");

			return xml.ToString();
		}


		/// <summary>
		/// Built once per process from the database value under HKLM\Software\Microsoft\MSCRM,
		/// passed to ConnectionStringBuilder. The check is repeated inside the lock so only one
		/// caller builds it.
		/// </summary>
		private static string ConnectionString {
			get {
				if (_connectionString == null) {
					lock (_connectionStringLock) {
						if (_connectionString == null) {
							// Allow the overriding of this behavior using the registry
							RegistryKey crmKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\MSCRM");
							string dbname = (string) crmKey.GetValue("database", null);
							ConnectionStringBuilder builder = new ConnectionStringBuilder(dbname);
							_connectionString = builder.GetConnectionString();
						}
					}
				}

				return _connectionString;
			}
		}

		/// <summary>
		/// Codes of 10000 and above use icon.aspx; lower codes map to a static image. For example,
		/// 2 gives "/_imgs/ico_16_2.gif", and 10005 gives the icon.aspx URL with
		/// objectTypeCode=10005.
		/// </summary>
		private string GetIcon(int objectTypeCode) {
			if (objectTypeCode >= 10000) {
				return String.Format("/_imgs/icon.aspx?objectTypeCode={0}&iconType=GridIcon&inProduction=1&cache=0", objectTypeCode);
			} else {
				return String.Format("/_imgs/ico_16_{0}.gif", objectTypeCode);
			}
		}

		/// <summary>
		/// Reads the child element named like the attribute; for a name such as "b.c" that is an
		/// element with the dot in its name. When Column.Attribute is set, the text comes from that
		/// XML attribute of the element instead. Anything missing gives an empty string.
		/// </summary>
		private string GetDataColumn(Column column, XmlNode resultNode) {
			XmlNode node = resultNode.SelectSingleNode(column.AttributeName);
			if (node != null && column.Attribute != null) {
				node = node.Attributes[column.Attribute];
			}
			string result = node == null ? String.Empty : node.InnerText;

			// Format the column
			if (result.Length > 0 && column.DataType != null && column.DataFormat != null) {
				switch (column.DataType.ToLower()) {
					case "date":
						try { result = DateTime.Parse(result).ToString(column.DataFormat); } catch {}
						break;
						
					case "int":
						try { result = Int32.Parse(result).ToString(column.DataFormat); } catch {}
						break;

					case "float":
						try { result = Single.Parse(result).ToString(column.DataFormat); } catch {}
						break;

					case "decimal":
						try { result = Decimal.Parse(result).ToString(column.DataFormat); } catch {}
						break;

				}
			}

			return result;
		}

		/// <summary>
		/// One row per result, keyed by the primary key text, which the fetch always requests. Each
		/// row has an icon cell and an HTML-encoded cell for each visible column. When data is
		/// returned, the ReturnsData columns, hidden ones included, are collected into a per-row
		/// DataDocument and appended as a last cell.
		/// </summary>
		public string GetDataRows() {
			StringBuilder xml = new StringBuilder();

			string icon = GetIcon(_entityMetadata.ObjectTypeCode);
			XmlNodeList resultnodes = _resultDoc.SelectNodes("resultset/result");
		    

			foreach (XmlNode resultNode in resultnodes) {
				DataDocument data = null;
				XmlElement dataRow = null;

				if (_columns.ReturnData) {
					data = new DataDocument();
					dataRow = data.AddRow();
				}

				// Read the guid
				string guid = resultNode.SelectSingleNode(_entityMetadata.PrimaryKey).InnerText;
				xml.AppendFormat("<tr class=\"grid\" oid=\"{0}\">", guid);
				
				// Write the icon
				xml.AppendFormat("<td class=\"grid\" align=\"center\"><img src=\"{0}\" /></td>", icon); 

				
				// Build the remaining columns
				foreach (Column column in _columns) {
					string columnText = GetDataColumn(column, resultNode);
					
					if (!column.IsHidden) {
						xml.AppendFormat("<td class=\"grid\"><nobr>{0}</nobr></td>", HttpUtility.HtmlEncode(columnText));
					}

					// Check if the column has to be returned as well

					if (column.ReturnsData) {
						data.AddColumn(dataRow, column.XmlElementName, columnText);
					}
				}
				
				if (data != null) {
					string dataXml = data.ToXml(_serverUtility);
					xml.AppendFormat("<td class=\"grid\"><nobr>{0}</nobr></td>", dataXml);
				}
				xml.Append("</tr>");
			}

			return xml.ToString();
		}

		/// <summary>
		/// The same per-row data as GetDataRows but without HTML. It is built from the columns'
		/// ReturnsData flags alone, whatever the ReturnData setting.
		/// </summary>
		public DataDocument GetDataDocument()
		{
			DataDocument data = new DataDocument();

			XmlNodeList resultnodes = _resultDoc.SelectNodes("resultset/result");
			    

			foreach (XmlNode resultNode in resultnodes) {
				XmlElement dataRow = data.AddRow();
				
				// Build the remaining columns
				foreach (Column column in _columns) {
					string columnText = GetDataColumn(column, resultNode);

					// Check if the column has to be returned as well
					if (column.ReturnsData) {
						data.AddColumn(dataRow, column.XmlElementName, columnText);
					}
				}
			}

			return data;
		}

		/// <summary>
		/// The title is HTML-encoded once and used as both the tooltip and the visible text, while
		/// id and data are inserted as given. The handlers call a script object named CategoryData
		/// followed by the category id, for example CategoryData5 for category "5".
		/// </summary>
		private string GetAssistantDataRow(string id, string title, string data) {
			StringBuilder xml = new StringBuilder();
			title = HttpUtility.HtmlEncode(title);
			
			string icon = GetIcon(_entityMetadata.ObjectTypeCode);

			xml.Append("			<tr>");
			xml.Append("				<td>");
			xml.Append("					<nobr>");
			xml.AppendFormat("				<span onkeyup=\"CategoryData{0}.ListItemKeyPressed();\" TabIndex=\"{1}\">", _assistantCategoryId, _assistantTabIndex);
			xml.AppendFormat("					<span class=\"InformationItem\" onclick=\"CategoryData{0}.ListItemClicked()\" oid=\"{1}\" otype=\"{2}\" title=\"{3}\" data=\"{4}\" Value=\"{1}\" onmouseover=\"this.className='InformationItem underline';\" onmouseout=\"this.className='InformationItem';\" isLink=\"1\">", _assistantCategoryId, id, _entityMetadata.ObjectTypeCode, title, data == null ? string.Empty : data);
			xml.AppendFormat("						<img class=\"lui\" src=\"{0}\">{1}", icon, title);
			xml.Append("								</span>");
			xml.Append("						</span>");
			xml.Append("					</nobr>");
			xml.Append("				</td>");
			xml.Append("			</tr>");

			return xml.ToString();
		}

		/// <summary>
		/// The row text is the assistant field's raw text, or that field's column formatting
		/// through GetDataColumn when it is one of the columns. A result without that element gets
		/// empty text. A data document is built only when the columns return data.
		/// </summary>
		public string GetAssistantDataRows() {
			StringBuilder xml = new StringBuilder();
			
			string icon = GetIcon(_entityMetadata.ObjectTypeCode);
			XmlNodeList resultnodes = _resultDoc.SelectNodes("resultset/result");
			_options.LogTrace("{0} results found.", resultnodes.Count);
			foreach (XmlNode resultNode in resultnodes) {
				
				string id = resultNode.SelectSingleNode(_entityMetadata.PrimaryKey).InnerText;
				XmlNode formAssistantNode = resultNode.SelectSingleNode(_formAssistantPrimaryField);
				string columnText=string.Empty;
				if(formAssistantNode != null)
				{
					columnText = formAssistantNode.InnerText;
					foreach(Column column in _columns) 
					{
						if(column.AttributeName == _formAssistantPrimaryField)
						{
							columnText = GetDataColumn(column, resultNode);
							break;
						}
					}
				}

				DataDocument data = null;
				XmlElement dataRow = null;

				if (_columns.ReturnData) {
					data = new DataDocument();
					dataRow = data.AddRow();
				

					// Build the remaining columns
					foreach (Column column in _columns) {
						if (column.ReturnsData) {
							string nextColumnText = GetDataColumn(column, resultNode);
							data.AddColumn(dataRow, column.XmlElementName, nextColumnText);
						}
					}
				}
				
				string dataXml = data == null ? null : data.ToXml(_serverUtility);
				xml.Append(GetAssistantDataRow(id, columnText, dataXml));
			}

			return xml.ToString();
		}

		private void ReadPrivileges() {
			// The flags are cleared first so that they stay false if the access-rights call throws
			// before assigning them.
			_canCreate = false;
			_enableRemoveButton = false;
			_service.GetAccessRights(_gridParams.EntityName, out _canCreate, out _enableRemoveButton);
		}

		/// <summary>
		/// OK and Remove start disabled and Cancel is enabled; their texts and tooltips come from
		/// the definition's buttons, which must define Ok, Cancel and Remove.
		/// </summary>
		public string GetFooter() {
			StringBuilder xml = new StringBuilder();

			Message buttonOk = _buttons["Ok"];
			Message buttonCancel = _buttons["Cancel"];
			Message buttonRemove = _buttons["Remove"];
			
			xml.Append("<tr>");
			xml.Append("<td align=\"left\" class=\"footer\">&nbsp;</td>");
			xml.Append("<td align=\"right\" class=\"footer\">");
			xml.Append("<button id=\"butBegin\" onclick=\"applychanges();\" class=\"DialogButton\" disabled>");
			xml.AppendFormat("<img class=\"button\" title=\"{0}\"><br>{1}</button>&nbsp;", buttonOk.Title, buttonOk.Value);
			xml.Append("<button id=\"cmdDialogCancel\" onclick=\"cancel();\" class=\"DialogButton\">");
			xml.AppendFormat("<img class=\"button\" title=\"{0}\"><br>{1}</button>&nbsp;", buttonCancel.Title, buttonCancel.Value);
			xml.Append("<button id=\"btnRemoveValue\" onclick=\"removeValue();\" class=\"btnExpandable\" disabled>");
			xml.AppendFormat("<img class=\"button\" title=\"{0}\"><br>{1}</button></td>", buttonRemove.Title, buttonRemove.Value);
			xml.Append("</tr>");

			return xml.ToString();
		}

		/// <summary>
		/// A Dynamic style is resolved at run time: CreateButtonParameter names a grid parameter
		/// whose value CreateButtonOptionsConverter turns into a style. Without a configured
		/// parameter name, the button is Disabled.
		/// </summary>
		private CreateButtonOptions GetActiveCreateButtonStyle() {
			// Read the configured createbutton style
			CreateButtonOptions style = _options.CreateButtonStyle;
			if (style == CreateButtonOptions.Dynamic) {
				if (_options.CreateButtonParameter != null && _options.CreateButtonParameter.Length > 0) {
					style = CreateButtonOptionsConverter.Convert(_gridParams.GetNamedParameter(_options.CreateButtonParameter));
				} else {
					style = CreateButtonOptions.Disabled;
				}
			}
			return style;
		}

		/// <summary>
		/// Properties always starts disabled. New is left out for Hidden, and disabled when the
		/// user lacks create rights or the style is Disabled. Then the query-counter notice
		/// follows: after the first query it reads 19 left, and from 0 downward it shows the
		/// restart text, although at exactly 0 the rows were still fetched.
		/// </summary>
		public string GetPropertyAndNewButton() {
			Message buttonProperties = _buttons["Properties"];
			Message buttonNew = _buttons["New"];

			StringBuilder xml = new StringBuilder();
			xml.Append("<tr style=\"padding-top: 10px;\" height=\"40\">");
			xml.Append("<td nowrap colspan=\"3\">");
			xml.AppendFormat("<button disabled id=\"btnProperties\" onclick=\"showProperties();\" class=\"btnExpandable\" style=\"\" title=\"{0}\">{1}</button><span style=\"width: 5px;\"></span>", buttonProperties.Title, buttonProperties.Value);

			CreateButtonOptions style = GetActiveCreateButtonStyle();
			if (style != CreateButtonOptions.Hidden) {
				string enabled = !_canCreate || style == CreateButtonOptions.Disabled ? "disabled" : String.Empty;
				xml.AppendFormat("<button {0} id=\"btnNew\" onclick=\"ralviro_createNewEntity();\" style=\"width: 95px;\" title=\"{1}\">{2}</button>", enabled, buttonNew.Title, buttonNew.Value);
			}

		    if (RemainingLookups > 0)
            {
                xml.AppendFormat("&nbsp;&nbsp;<font color='red'><b>You have {0} queries left before you need to restart the server.</b></font>", RemainingLookups);
            }
            else
            {
                xml.AppendFormat("&nbsp;&nbsp;<font color='red'><b>You need to restart the server for further evaluation.</b></font>", RemainingLookups);
            }
			xml.Append("</td>");
			xml.Append("</tr>");

			return xml.ToString();
		}

		public string GetSearchButton() {
			Message buttonSearch = _buttons["Search"];
			return String.Format("<button id=\"btnGo\" onclick=\"search();\" title=\"{0}\">{1}</button>", buttonSearch.Title, buttonSearch.Value);
		}

		/// <summary>
		/// The cell id is prefixed with the lookup list's category id, so this needs the assistant
		/// constructor. The 0/1 suffix picks the disabled or enabled page image. First and previous
		/// are off on page 1, and next is off when there are no more records.
		/// </summary>
		public string GetAssistantGridStatusBar() {
			StringBuilder xml = new StringBuilder();

			xml.Append("<tr class=\"gridStatusBar\">");
			xml.Append("<td>");
			xml.Append("<table cellspacing=\"0\" cellpadding=\"0\" id=\"gridStatusBar\" class=\"gridStatusBar gridBar gridStatusBarRI\">");
			xml.Append("<tr>");
			xml.AppendFormat("<td nowrap id=\"{0}_grid_PageInfo\" class=\"gdPaging\">", _lookupList.CategoryId);

			string disabled;
			string enabled;
			if (_gridParams.PageNumber == 1) {
				disabled = "disabled";
				enabled = "0";
			} else {
				disabled = String.Empty;
				enabled = "1";
			}
			xml.AppendFormat("<img {0} alttitle=\"{1}\" id=\"fastRewind\" src=\"/_grid/imgs/page_FL{2}.gif\" align=\"absmiddle\">", disabled, Message("LoadFirstPage"), enabled);
			xml.AppendFormat("<img {0} alttitle=\"{1}\" id=\"_prevPageImg\" src=\"/_grid/imgs/page_L{2}.gif\" hspace=\"6\" align=\"absmiddle\">{3} <span id=\"_PageNum\">{4}</span>", disabled, Message("LoadPrevPage"), enabled, Message("Page"), _gridParams.PageNumber);
			if (!_gridParams.HasMoreRecords) {
				disabled = "disabled";
				enabled = "0";
			} else {
				disabled = String.Empty;
				enabled = "1";
			}
			xml.AppendFormat("<img {0} alttitle=\"{1}\" id=\"_nextPageImg\" src=\"/_grid/imgs/page_R{2}.gif\" hspace=\"6\" align=\"absmiddle\">&nbsp;", disabled, Message("LoadNextPage"), enabled);

			xml.Append("</td>");
			xml.Append("</tr>");
			xml.Append("</table>");
			xml.Append("</td>");
			xml.Append("</tr>");

			return xml.ToString();
		}

		/// <summary>
		/// The selection counters start at 0. The paging controls follow the same rules as the
		/// assistant status bar, with the page number placed before the next-page image.
		/// </summary>
		public string GetGridStatusBar() {
			StringBuilder xml = new StringBuilder();

			xml.Append("<tr class=\"gridStatusBar\">");
			xml.Append("<td>");
			xml.Append("<table cellspacing=\"0\" cellpadding=\"0\" id=\"gridStatusBar\" class=\"gridStatusBar gridBar\">");
			xml.Append("<tr>");
			xml.Append("<td nowrap style=\"padding-left: 8px;\">");
			xml.Append("<span id=\"crmGrid_ItemsSelected\">0</span>");
			xml.AppendFormat(" {0} ", Message("SelectedRecordsOf"));
			xml.Append("<span id=\"crmGrid_ItemsTotal\">0</span>");
			xml.AppendFormat(" {0}", Message("SelectedRecordsSelected"));
			xml.Append("</td>");
			xml.Append("<td nowrap id=\"crmGrid_PageInfo\" class=\"gdPaging\">");

			string disabled;
			string enabled;
			if (_gridParams.PageNumber == 1) {
				disabled = "disabled";
				enabled = "0";
			} else {
				disabled = String.Empty;
				enabled = "1";
			}
			xml.AppendFormat("<img {0} alttitle=\"{1}\" id=\"fastRewind\" src=\"/_grid/imgs/page_FL{2}.gif\" align=\"absmiddle\">", disabled, Message("LoadFirstPage"), enabled);
			xml.AppendFormat("<img {0} alttitle=\"{1}\" id=\"_prevPageImg\" src=\"/_grid/imgs/page_L{2}.gif\" hspace=\"6\" align=\"absmiddle\">{3} ", disabled, Message("LoadPrevPage"), enabled, Message("Page"));
			if (!_gridParams.HasMoreRecords) {
				disabled = "disabled";
				enabled = "0";
			} else {
				disabled = String.Empty;
				enabled = "1";
			}
			xml.AppendFormat("<span id=\"_PageNum\">{0}</span><img {1} alttitle=\"{2}\" id=\"_nextPageImg\" src=\"/_grid/imgs/page_R{3}.gif\" hspace=\"6\" align=\"absmiddle\">&nbsp;</td>", _gridParams.PageNumber, disabled, Message("LoadNextPage"), enabled);

			xml.Append("</tr>");
			xml.Append("</table>");
			xml.Append("</td>");
			xml.Append("</tr>");

			return xml.ToString();
		}
		
		/// <summary>
		/// Wraps the body table in the scrolling data area, followed by a hidden context menu whose
		/// texts come from the server messages.
		/// </summary>
		public string GetGridDataBody() {
			StringBuilder xml = new StringBuilder();

			xml.Append("<tr height=\"100%\" valign=\"top\">");
			xml.Append("<td>");
			xml.Append("<div id=\"divDataBody\" class=\"gdDataBody\">");
			xml.Append("<table cellspacing=\"0\" cellpadding=\"0\" class=\"gridArea\">");
			xml.Append("<tr>");
			xml.Append("<td id=\"tdDataArea\">");
			xml.Append("<div id=\"divDataArea\" class=\"gdDataArea\">");
			xml.Append(GetGridBodyTable());

			xml.Append("<div id=\"divMenu\" style=\"display: none; font-size: 11px; background-color: menu; border: 2px outset;\" onselectstart=\"return false;\">");
			xml.Append("<div class=\"item\" onclick=\"if(!disabled){parentRow.fireEvent('ondblclick');parentPopup.hide();}\">");
			xml.AppendFormat("<nobr>{0}<nobr>", Message("MenuOpen"));
			xml.Append("</div>");
			xml.Append("<div class=\"item\" onclick=\"if(!disabled){parentDataArea.PrintRow(parentRow);}\">");
			xml.AppendFormat("<nobr>{0}<nobr>", Message("MenuPrint"));
			xml.Append("</div>");
			xml.Append("<hr>");
			xml.Append("<div class=\"item\" onclick=\"if(!disabled){parentGrid.Refresh();parentPopup.hide();}\">");
			xml.AppendFormat("<nobr>{0}<nobr>", Message("MenuRefresh"));
			xml.Append("</div>");
			xml.Append("</div>");

			xml.Append("</div>");
			xml.Append("</td>");
			xml.Append("</tr>");
			xml.Append("</table>");
			xml.Append("</div>");
			xml.Append("</td>");
			xml.Append("</tr>");

			return xml.ToString();
		}

		/// <summary>
		/// Header table made of the bar column group and the header row, in a fixed row without
		/// horizontal scrolling.
		/// </summary>
		public string GetGridBar() {
			StringBuilder xml = new StringBuilder();

			xml.Append("<tr>");
			xml.Append("<td>");
			xml.Append("<div id=\"fixedrow\" style=\"width: 100%; overflow-x: hidden;\">");
			xml.Append("<table cellspacing=\"0\" cellpadding=\"0\" style=\"border-bottom: 1px solid #A0A0A4\" id=\"gridBar\" class=\"gridBar\">");
			xml.Append(GetGridColGroup());
			xml.Append(GetGridHeader());
			xml.Append("</table>");
			xml.Append("</div>");
			xml.Append("</td>");
			xml.Append("</tr>");

			return xml.ToString();
		}

		public CrmMetadataService3.EntityMetadata Metadata {
			get { return _entityMetadata; }
		}

		public Options Options {
			get { return _options; }
		}

		public string GetButtonValue(string id) {
			return _buttons[id].Value;
		}

		public string GetButtonTitle(string id) {
			return _buttons[id].Title;
		}

		public string GridMessage(string id) {
			return _gridMessages[id].Value;
		}

		/// <summary>
		/// Static, so it needs the server messages loaded by an earlier DoQuery in this process.
		/// </summary>
		public static string Message(string id) {
			return _serverMessages[id].Value;
		}

		public int EntityTypeCode {
			get { return _gridParams.EntityTypeCode; }
		}

		/// <summary>
		/// Emits the _enableRemoveButton variable and the ralviro_createNewEntity function, whose
		/// body depends on the active create style. Quick opens the quick-create dialog, then
		/// searches for the returned name and selects the first row. Full opens a related-record
		/// form when cld_otc parses as an integer and cld_id is non-empty; otherwise it opens the
		/// edit page in a new window. Any other style yields an empty function.
		/// </summary>
		public string GetCreateScript() {
			StringBuilder xml = new StringBuilder();

			CreateButtonOptions style = GetActiveCreateButtonStyle();

			xml.AppendFormat("var _enableRemoveButton = {0};\r\n", _enableRemoveButton ? "true" : "false");
			xml.AppendFormat("{0}\r\n", "function ralviro_createNewEntity() {");
			if (style == CreateButtonOptions.Quick) {
				xml.AppendFormat("{0}\r\n", "  var returnObject;");
				xml.AppendFormat("{0}\r\n", "  returnObject = openStdDlg('/_forms/QuickCreateReturn/quickcreate.aspx?crmFormSubmitObjectType=' + selObjects.value, selObjects.value, 400, 400);");
				xml.AppendFormat("{0}\r\n", "  if (returnObject) {");
				xml.AppendFormat("{0}\r\n", "    findValue.value = returnObject.name;");
				xml.AppendFormat("{0}\r\n", "    search();");
				xml.AppendFormat("{0}\r\n", "    crmGrid.InnerGrid.focus();");
				xml.AppendFormat("{0}\r\n", "    crmGrid.InnerGrid.SelectRecords(0,0);");
				xml.AppendFormat("{0}\r\n", "  }");
			} else if (style == CreateButtonOptions.Full) {
				int relatedEntityTypeCode;
				if (Int32.TryParse(_relatedEntityTypeCode, out relatedEntityTypeCode) && _relatedEntityId != null && _relatedEntityId.Length > 0) {
					// The id is escaped twice: for the quoted script and for the string around it.
					xml.AppendFormat("  window.execScript(\"locAddRelatedToNonForm({0},{1},'{2}', '')\");", _gridParams.EntityTypeCode, relatedEntityTypeCode, HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(_relatedEntityId)));
				} else {
					xml.AppendFormat("  window.open('/userdefined/edit.aspx?etc={0}', '_blank', 'width=800, height=600');\r\n", _gridParams.EntityTypeCode);
				}
			}
			xml.AppendFormat("{0}\r\n", "}");

			return xml.ToString();
		}

		public GridParams GridParams {
			get { return _gridParams; }
		}

		/// <summary>
		/// Fetched XML; its result rows are already removed when the query counter is negative.
		/// </summary>
		public XmlDocument ResultDocument {
			get { return _resultDoc; }
		}

		#endregion
	}

}
