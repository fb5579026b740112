/*
 * Loads id-keyed messages from the XML nodes an XPath expression selects and serves them by id.
 * Each matching node with a non-blank id attribute becomes a Message holding its value and title
 * attributes. These are stored in a ListDictionary that uses Messages itself as a case-insensitive
 * comparer, and unknown ids yield the shared Message.Empty instead of null.
 */
namespace ISVLookup
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.Xml;

    public class Message
    {
        private string  _value;
        private string  _title;

        /// <summary>
        /// Used only to build Message.Empty, whose value and title are both empty strings.
        /// </summary>
        private Message()
        {
            _value = string.Empty;
            _title = string.Empty;
        }

        public Message(XmlNode node)
        {
            XmlAttribute attrValue = node.Attributes["value"];
            XmlAttribute attrTitle = node.Attributes["title"];
	
            // A missing attribute becomes an empty string rather than null, so callers can read
            // Value and Title without null checks.
            _value = (attrValue == null) ? string.Empty : attrValue.InnerText;
            _title = (attrTitle == null) ? string.Empty : attrTitle.InnerText;
        }

        /// <summary>Message value.</summary>
        public string Value { get { return _value; } }

        /// <summary>Message title.</summary>
        public string Title { get { return _title; } }

        /// <summary>Empty message.</summary>
        public  static readonly Message Empty = new Message();
    }

    public class Messages : IComparer
    {
        ListDictionary _messages;

        public Messages(string filename, string xPath)
        {
            XmlDocument messagesDoc = new XmlDocument();
            // With no resolver set, loading does not fetch external resources such as a referenced
            // DTD.
            messagesDoc.XmlResolver = null;
            messagesDoc.Load(filename);
            ReadNodes(messagesDoc, xPath);
        }

        public Messages(XmlDocument messagesDoc, string xPath)
		{
            ReadNodes(messagesDoc, xPath);
        }

        private void ReadNodes(XmlDocument messagesDoc, string xPath)
        {
            // Passing this as the comparer routes key matching through Compare below, making ids
            // case-insensitive.
            _messages = new ListDictionary(this);
            XmlNodeList nodes = messagesDoc.SelectNodes(xPath);
            foreach (XmlNode node in nodes)
            {
                XmlAttribute attrId = node.Attributes["id"];
                if (attrId != null)
                {
                    // Whitespace is trimmed before the length check, so an id of spaces is
                    // skipped. A second node whose id differs only in case makes Add throw, and
                    // the constructor fails.
                    string id = attrId.InnerText.Trim();
                    if (id.Length > 0)
                    {
                        Message msg = new Message(node);
                        _messages.Add(id, msg);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the message with the given id.
        /// </summary>
        /// <param name="id">Message id.</param>
        /// <returns>The message, or an empty message if the id is unknown.</returns>
        public Message this [string id]
        {
            get 
            {
                // A null id makes Contains throw ArgumentNullException, since ListDictionary does
                // not accept null keys.
                return _messages.Contains(id) ? (Message)_messages[id] : Message.Empty;
            }
        }

        /// <summary>
        /// Gets the collection of message keys in the message collection.
        /// </summary>
        /// <returns>The collection of message keys in the message collection.</returns>
        public ICollection Keys { get { return _messages.Keys; } }

        public int Compare(object x, object y)
        {
            // Non-string arguments become null through the as cast, and string.Compare orders null
            // before any string.
            return string.Compare(x as string, y as string, true);
        }
    }
}
