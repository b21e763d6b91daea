/*
 * Used by the device classes as their base and by the text exporter: its constructor loads
 * strings.txt from the application base directory through ReadStringFile, and it offers template
 * numbering and tree-item wrapping.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace openglex
{
    public class gvXmlBridge : SolneVel.LocalizedStrings
    {
        public gvXmlBridge()
        {
            ReadStringFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "strings.txt"));
        }

        /// <summary>
        /// Numbers the first two occurrences of token, so "%d x %d" becomes "{0} x {1}"; with fewer
        /// occurrences it stops early.
        /// </summary>
        public string Replace2(string s, string token)
        {
            for (int k = 0; k < 2; k++)
            {
                int pos = s.IndexOf(token, StringComparison.Ordinal);
                if (pos < 0)
                    break;
                s = s.Substring(0, pos) + "{" + k + "}" + s.Substring(pos + token.Length);
            }
            return s;
        }

        public ObservableCollection<gvTreeViewItem> ConvertNodeListToTreeView(XmlNodeList list)
        {
            ObservableCollection<gvTreeViewItem> items = new ObservableCollection<gvTreeViewItem>();
            foreach (XmlNode node in list)
            {
                items.Add(new gvTreeViewItem(this, node));
            }
            return items;
        }
    }

    public class gvTreeViewItem : gvNodal
    {
        public string Text { get; set; }

        public gvTreeViewItem(gvXmlBridge owner, XmlNode node)
        {
            Node = node;
            // A text attribute wins; otherwise text_id must parse as an integer for the localized
            // lookup.
            Text = ReadAttr("text") ?? owner.GetString(int.Parse(ReadAttr("text_id")), true);
        }
    }
}
