/*
 * Reads lookup settings from the child elements of one XML node: the create-button style and
 * parameter, a distinct flag, a scroll threshold and logging. Settings not present keep their
 * field defaults. The logger is built only at the end of ReadNodes, once the log element has been
 * checked. LogTrace and LogError then forward to that Log and do nothing when logging stayed off,
 * while LogError(Exception) adds the extra details of SOAP and web exceptions.
 */
namespace ISVLookup
{
    using System.Xml;

    public class Options
    {
        private string      _createButtonParameter;
        /// <summary>
        /// These initialisers are the defaults when the options node or a child is absent: Quick
        /// create, not distinct, 10 rows before scroll, logging off.
        /// </summary>
        private CreateButtonOptions _createButton = CreateButtonOptions.Quick;
        private Log         _log;
        private bool        _distinct = false;
        private int         _maxRowsBeforeScroll = 10;
        private LogOptions  _logOption = LogOptions.None;
        private string      _logFile = null;

        public Options(XmlDocument messagesDoc, string xPath)
        {
            ReadNodes(messagesDoc, xPath);
        }

        private void ReadNodes(XmlDocument messagesDoc, string xPath)
        {
            // Only the first node matching xPath is read; when none matches, every default stands
            // and no logger is created.
            XmlNode nodeOptions = messagesDoc.SelectSingleNode(xPath);
            if (nodeOptions != null)
            {
                // Children are matched by exact, case-sensitive element name. Unknown names are
                // ignored, and a repeated element overwrites the values set by an earlier one.
                foreach (XmlNode node in nodeOptions.ChildNodes)
                {
                    if (node.Name == "create")
                    {
                        // Get the style.
                        XmlAttribute attrStyle = node.Attributes["style"];
                        if (attrStyle != null)
                        {
                            _createButton = CreateButtonOptionsConverter.Convert(attrStyle.Value);
                        }

                        // Get the parameter.
                        XmlAttribute attrParameter = node.Attributes["parameter"];
                        if (attrParameter != null)
                        {
                            _createButtonParameter = attrParameter.Value;
                        }
                    }

                    if (node.Name == "distinct")
                    {
                        // bool.Parse accepts only "true" or "false" in any letter case. Any other
                        // text throws, and the exception leaves the constructor; int.Parse below
                        // behaves the same way for non-numeric text.
                        _distinct = bool.Parse(node.InnerText);
                    }

                    if (node.Name == "maxRowsBeforeScroll")
                    {
                        _maxRowsBeforeScroll = int.Parse(node.InnerText);
                    }

                    if (node.Name == "log")
                    {
                        // Get the log mode.
                        XmlAttribute attrMode = node.Attributes["mode"];
                        if (attrMode != null)
                        {
                            // An unrecognised mode converts to None, which also skips the path
                            // handling that follows.
                            _logOption = LogOptionsConverter.Convert(attrMode.Value);
                        }

                        // Get the log file.
                        if (_logOption != LogOptions.None)
                        {
                            XmlAttribute attrPath = node.Attributes["path"];
                            if (attrPath != null)
                            {
                                _logFile = attrPath.Value;
                                if (_logFile.Length == 0)
                                {
                                    // Empty path.
                                    _logOption = LogOptions.None;
                                }
                                else
                                {
                                    // Valid path. Test the folder.
                                    try
                                    {
                                        // FileInfo throws on a malformed path, and the catch below
                                        // then turns logging off. A missing folder is created
                                        // here, so later appends only have to create the file
                                        // itself.
                                        System.IO.FileInfo info = new System.IO.FileInfo(_logFile);
                                        System.IO.DirectoryInfo folder = info.Directory;

                                        // See if the folder exists.
                                        if (!folder.Exists)
                                        {
                                            // Nope, create it.
                                            folder.Create();
                                        }
                                    }
                                    catch
                                    {
                                        // Bad path. Don't log.
                                        _logOption = LogOptions.None;
                                    }
                                }
                            }
                        }
                        
                    }
                }
            }

            // Create the logger.
            if (_logOption != LogOptions.None)
            {
                // Built once per Options with the final mode and path, after any of the fallbacks
                // above have switched logging off.
                _log = new Log(_logFile, _logOption);
            }
        }

        public CreateButtonOptions CreateButtonStyle
        {
            get { return _createButton; }
        }

        public string CreateButtonParameter
        {
            get { return _createButtonParameter; }
        }

        public bool Distinct
        {
            get { return _distinct; }
        }

        public int MaxRowsBeforeScroll
        {
            get { return _maxRowsBeforeScroll; }
        }

        /// <summary>
        /// This is a no-op when no logger exists, and Log itself drops traces unless the mode is
        /// All.
        /// </summary>
        public void LogTrace(string message)
        {
            if (_log != null)
            {
                _log.Trace(message);
            }
        }

        public void LogTrace(string format, params object[] args)
        {
            if (_log != null)
            {
                _log.Trace(format, args);
            }
        }

        /// <summary>
        /// The message combines a heading naming the exception kind, its Message, any extra detail
        /// (SOAP Detail text or WebException Status) and ToString, which includes the stack trace.
        /// </summary>
        public void LogError(System.Exception e)
        {
            if (_log != null)
            {
                string message = null;

                // Check for WebService exceptions.
                if (e is System.Web.Services.Protocols.SoapException)
                {
                    // Detail can be null, so an empty string is used in its place.
                    System.Web.Services.Protocols.SoapException soapException = e as System.Web.Services.Protocols.SoapException;
                    message = "A SoapException occurred:\r\n Message: " +
                         soapException.Message +
                         "\r\n Details: " + (soapException.Detail == null ? string.Empty : soapException.Detail.InnerText) +
                         "\r\n Exception: " + soapException.ToString();
                }
                else if (e is System.Net.WebException)
                {
                    System.Net.WebException webException = e as System.Net.WebException;
                    message = "A WebException occurred:\r\n Message: " +
                         webException.Message +
                         "\r\n Status: " + webException.Status.ToString() +
                         "\r\n Exception: " + webException.ToString();
                }
                else
                {
                    message = "An Exception occurred:\r\n Message: " + e.Message + "\r\n Exception: " + e.ToString();
                }
                
                _log.Error(message);
            }
        }

        public void LogError(string message)
        {
            if (_log != null)
            {
                _log.Error(message);
            }
        }

        public void LogError(string format, params object[] args)
        {
            if (_log != null)
            {
                _log.Error(format, args);
            }
        }
    }
}
