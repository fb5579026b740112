/*
 * Builds the ordered column set from a node list, keeping one Column per node in node order and
 * recording whether any column returns data.
 */
using System.Collections;
using System.Xml;

namespace ISVLookup {
    public class Columns {

        Column[] _columns;
        bool _hasReturnData;

        public Columns(XmlNodeList nodes) {
            _columns = new Column[nodes.Count];
            int i = 0;
            foreach (XmlNode n in nodes) {
                Column col = new Column(n);
                _columns[i++] = col;
                // OR-ing keeps the flag true once any column sets ReturnsData, and with no nodes
                // it stays false.
                _hasReturnData |= col.ReturnsData;
            }
        }

        public IEnumerator GetEnumerator() {
            return _columns.GetEnumerator();
        }

        public int Count { get { return _columns.Length; } }

        public Column this[int index] { get { return _columns[index]; } }

        public bool ReturnData { get { return _hasReturnData; } }
    }

}
