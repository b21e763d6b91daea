/*
 * Keeps a CPU list in an XML document. The constructor loads the file at the given path or, when
 * none exists, builds an in-memory root with version "1", a last-updated time and an empty
 * processors element, without writing it to disk. AddReport and AddCpu add a cpu element keyed by
 * signature and refuse duplicates.
 */
using System.Xml;

namespace openglex
{
    public class cpuDatabase : oevDatabase
    {
        public cpuDatabase(string path)
        {
            FilePath = path;
            m_XmlDocument = new XmlDocument();

            if (!System.IO.File.Exists(FilePath))
            {
                XmlElement root = m_XmlDocument.CreateElement(ROOT_NAME);
                XmlAttribute attrVersion = m_XmlDocument.CreateAttribute("version");
                XmlAttribute attrLastUpdated = m_XmlDocument.CreateAttribute("last-updated");
                attrVersion.Value = "1";
                attrLastUpdated.Value = System.DateTime.Now.ToString();

                root.Attributes.Append(attrVersion);
                root.Attributes.Append(attrLastUpdated);

                XmlElement eTarget = m_XmlDocument.CreateElement("processors");
                root.AppendChild(eTarget);
                m_XmlDocument.AppendChild(root);
            }
            else
            {
                m_XmlDocument.Load(FilePath);
            }
        }
        public bool AddReport(cpuReport report)
        {
            // Stamps the entry with the current local time, of which only the short date is
            // stored.
            return AddCpu(report.CodeName, report.Specification, report.Model, report.Family, report.ExtModel, report.ExtFamily, report.Stepping, report.Signature, System.DateTime.Now);
        }

        public bool AddCpu(string Name, string Specification, int Model, int Family, int ExtModel, int ExtFamily, int Stepping, string Signature, System.DateTime t)
        {
            // Expects the ROOT_NAME root with a processors child, as the constructor creates; a
            // loaded file that lacks them makes root null, and the next call throws.
            XmlNode root = m_XmlDocument.SelectSingleNode(ROOT_NAME);
            root = root.SelectSingleNode("processors");

            // The signature is placed inside double quotes in the XPath, so it must not contain a
            // double quote. An existing cpu with the same id makes this return false and leaves
            // that entry unchanged.
            XmlNode node = root.SelectSingleNode("cpu[@id=\"" + Signature + "\"]");
            if (node == null)
            {
                node = m_XmlDocument.CreateElement("cpu");

                XmlAttribute xmlAttr = m_XmlDocument.CreateAttribute("id");
                xmlAttr.Value = Signature;
                node.Attributes.Append(xmlAttr);

                xmlAttr = m_XmlDocument.CreateAttribute("Name");
                xmlAttr.Value = Name;
                node.Attributes.Append(xmlAttr);
                xmlAttr = m_XmlDocument.CreateAttribute("Specification");
                xmlAttr.Value = Specification;
                node.Attributes.Append(xmlAttr);
                xmlAttr = m_XmlDocument.CreateAttribute("Model");
                // Numeric fields are stored as uppercase hex without a prefix, so Model 10 becomes
                // "A" and Family 15 becomes "F".
                xmlAttr.Value = Model.ToString("X");
                node.Attributes.Append(xmlAttr);
                xmlAttr = m_XmlDocument.CreateAttribute("Family");
                xmlAttr.Value = Family.ToString("X");
                node.Attributes.Append(xmlAttr);
                xmlAttr = m_XmlDocument.CreateAttribute("ExtModel");
                xmlAttr.Value = ExtModel.ToString("X");
                node.Attributes.Append(xmlAttr);
                xmlAttr = m_XmlDocument.CreateAttribute("ExtFamily");
                xmlAttr.Value = ExtFamily.ToString("X");
                node.Attributes.Append(xmlAttr);
                xmlAttr = m_XmlDocument.CreateAttribute("Stepping");
                xmlAttr.Value = Stepping.ToString("X");
                node.Attributes.Append(xmlAttr);
                xmlAttr = m_XmlDocument.CreateAttribute("Date");
                xmlAttr.Value = t.ToShortDateString();
                node.Attributes.Append(xmlAttr);

                root.AppendChild(node);

                // True means a new element was appended, and only the in-memory document changes
                // here.
                return true;
            }

            return false;
        }
    }
}
