/*
 * Reads from the wrapped XmlNode and gives null, instead of throwing, when the named attribute or
 * the first node matched by an XPath expression is absent.
 */
using System.Xml;

namespace openglex
{
    public class gvNodal
    {
        public XmlNode Node { get; set; }

        public string ReadAttr(string name)
        {
            XmlAttribute attr = Node.Attributes[name];
            return attr == null ? null : attr.Value;
        }

        public string ReadInnerText(string name)
        {
            XmlNode node = Node.SelectSingleNode(name);
            return node == null ? null : node.InnerText;
        }
    }
}
