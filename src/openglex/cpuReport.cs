/*
 * Wraps the CPUView element of a loaded XML document and exposes its child elements as read-only
 * properties. Nothing is cached: each getter runs a fresh SelectSingleNode lookup and parses the
 * text when it is read, so a missing child or a malformed number shows up only when that property
 * is accessed.
 */
using System.Xml;

namespace openglex
{
    using System;

    public class cpuReport
    {
        XmlNode doc;

        public cpuReport(XmlDocument _doc)
        {
            doc = _doc.SelectSingleNode("CPUView");
        }

        public string Signature { get { return doc.SelectSingleNode("Signature").InnerText; } }
        public string CodeName { get { return doc.SelectSingleNode("CodeName").InnerText; } }
        public string VendorName { get { return doc.SelectSingleNode("VendorName").InnerText; } }
        public string Specification { get { return doc.SelectSingleNode("Specification").InnerText; } }
        public string Technology { get { return doc.SelectSingleNode("Technology").InnerText; } }
        public string Instructions { get { return doc.SelectSingleNode("Instructions").InnerText; } }

        /// <summary>
        /// Unlike the other properties, Stepping and Revision are not read from the document; they
        /// hold whatever a caller assigns, 0 by default.
        /// </summary>
        public int Stepping { get; set; }
        public int Revision { get; set; }
        /// <summary>
        /// Model, Family, ExtModel and ExtFamily are parsed as hexadecimal without a 0x prefix, so
        /// "1A" gives 26; Cores and Threads are parsed as decimal.
        /// </summary>
        public int Model { get { return Int32.Parse(doc.SelectSingleNode("Model").InnerText, System.Globalization.NumberStyles.HexNumber); } }
        public int Family { get { return Int32.Parse(doc.SelectSingleNode("Family").InnerText, System.Globalization.NumberStyles.HexNumber); } }
        public int ExtModel { get { return Int32.Parse(doc.SelectSingleNode("ExtModel").InnerText, System.Globalization.NumberStyles.HexNumber); } }
        public int ExtFamily { get { return Int32.Parse(doc.SelectSingleNode("ExtFamily").InnerText, System.Globalization.NumberStyles.HexNumber); } }
        public int Cores { get { return Int32.Parse(doc.SelectSingleNode("Cores").InnerText); } }
        public int Threads { get { return Int32.Parse(doc.SelectSingleNode("Threads").InnerText); } }
    }
}
