/*
 * Renders an XML tree document as an indented bullet outline, one line per item. OutlineText
 * stores the bridge used for localized strings. iterate then flattens the top-level items of the
 * root "tree" element, unwrapping push items so their children print at the outermost level.
 * DumpNode writes each collected node and recurses into its item children two spaces deeper.
 * DisplayText builds each line's text from the node's name attribute, and StatusMark appends a
 * check or cross from its image attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace GLview.Export
{
    public class XmlTreeTextExporter
    {
        openglex.gvXmlBridge _bridge;

        /// <summary>
        /// Collects the item children of root into ret in document order and returns it. A push
        /// item is not collected itself; its own flattened item children take its place, so nested
        /// pushes are unwrapped at any depth. Example: tree holding [PUSH holding [A, B], C] yields
        /// [A, B, C].
        /// </summary>
        private List<XmlNode> iterate(XmlNode root, List<XmlNode> ret)
        {
            var list = root.SelectNodes("item");
            if (list == null || list.Count == 0)
                return ret;
            foreach (XmlNode node in list)
            {
                if (IsPushNode(node))
                {
                    ret = iterate(node, ret);
                    continue;
                }
                else
                {
                    ret.Add(node);
                }
            }
            return ret;
        }

        public string OutlineText(openglex.gvXmlBridge owner, XmlDocument doc)
        {
            // _bridge must be set before DumpNode runs, because DisplayText reads its localized
            // templates through it.
            _bridge = owner;
            if (doc == null || doc.DocumentElement == null) return string.Empty;
            // "tree" is resolved relative to the document, so it matches only a root element of
            // that name. The root must carry that name, since iterate dereferences the node it is
            // given.
            var topWrappers = iterate(doc.SelectSingleNode("tree"), new List<XmlNode>());
            var sb = new StringBuilder();
            foreach (XmlNode node in topWrappers)
                DumpNode(node, 0, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the node's line when its text is non-empty, then recurses into its item children.
        /// Push items below the top level are printed like any other item.
        /// </summary>
        private void DumpNode(XmlNode node, int depth, StringBuilder sb)
        {
            string display = DisplayText(node);
            if (!string.IsNullOrEmpty(display))
            {
                string status = StatusMark(node);
                // Example: depth 2, text "Size" and status ✓ give four spaces followed by "• Size
                // ✓".
                sb.Append(' ', depth * 2).Append("• ").Append(display);
                if (!string.IsNullOrEmpty(status)) sb.Append(' ').Append(status);
                sb.AppendLine();
            }

            // Children still go one level deeper even when this node printed nothing.
            var children = node.SelectNodes("item");
            if (children == null || children.Count == 0) return;
            foreach (XmlNode child in children) DumpNode(child, depth + 1, sb);
        }

        /// <summary>
        /// Picks a template by the node's name attribute, which must be present. Most cases read a
        /// localized string for text_id through the bridge and substitute the node's value
        /// attributes into it.
        /// </summary>
        private string DisplayText(XmlNode Node)
        {
            String strName, s;

            strName = Node.Attributes["name"].Value;

            switch (strName)
            {
                case "PUSH":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    break;
                case "PUSHS":
                    s = Node.Attributes["text"].Value;
                    break;
                case "PUSHSI":
                    // Example: text "Width" and value "4" give "Width (4)".
                    s = Node.Attributes["text"].Value + " (" + Node.Attributes["value"].Value + ")";
                    break;
                case "PUSHI":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true) + " (" + Node.Attributes["value"].Value + ")";
                    break;
                case "STR":
                    s = Node.Attributes["text"].Value;
                    break;
                case "STR2S":
                    // text_id is used here as literal text, not looked up: "Mode" and "Full" give
                    // "Mode: Full".
                    s = Node.Attributes["text_id"].Value;
                    s = s + ": " + Node.Attributes["text"].Value;
                    break;
                case "STR2":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    // Replace substitutes every %s, not only the first.
                    s = s.Replace("%s", Node.Attributes["text"].Value);
                    break;
                case "3I":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    // Rewrites at most the first three %d markers as {0}, {1} and {2} so that
                    // String.Format can fill them. For example, "%d x %d x %d" with 640, 480 and
                    // 32 becomes "640 x 480 x 32". Any other brace in the template is read by
                    // String.Format as format syntax.
                    int k = 0, pos;
                    while (k < 3 && (pos = s.IndexOf("%d", StringComparison.Ordinal)) >= 0)
                    {
                        s = s.Substring(0, pos) + "{" + k + "}" + s.Substring(pos + 2);
                        k++;
                    }
                    s = String.Format(s, Node.Attributes["value0"].Value, Node.Attributes["value1"].Value, Node.Attributes["value2"].Value);
                    break;
                case "2I":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    s = _bridge.Replace2(s, "%d");
                    s = String.Format(s, Node.Attributes["value0"].Value, Node.Attributes["value1"].Value);
                    break;
                case "1B":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    s = s.Replace("%d", Node.Attributes["value"].Value);
                    break;
                case "1I":
                    // A text attribute wins over value when both exist. The chosen value then
                    // replaces every %s, %u and %d.
                    string v = Node.Attributes["text"]?.Value ?? Node.Attributes["value"].Value;
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    s = s.Replace("%s", v).Replace("%u", v).Replace("%d", v);
                    break;
                case "2F":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    // %f markers are used when present, otherwise %g. Replace2 numbers only the
                    // first two of them.
                    s = s.Contains("%f") ? _bridge.Replace2(s, "%f") : _bridge.Replace2(s, "%g");
                    s = String.Format(s, Node.Attributes["value0"].Value, Node.Attributes["value1"].Value);
                    break;
                case "1F":
                    s = _bridge.GetString(Convert.ToInt32(Node.Attributes["text_id"].Value), true);
                    if (s.Contains("%f"))
                        s = s.Replace("%f", Node.Attributes["value"].Value);
                    else
                        s = s.Replace("%g", Node.Attributes["value"].Value);
                    break;
                default:
                    // Names with no case of their own fall back to the name itself.
                    s = Node.Attributes["name"].Value;
                    break;
            }
            return s;
        }

        private string Attr(XmlNode n, string key)
        {
            // Returns null instead of throwing when the node has no attributes or lacks key.
            return (n.Attributes != null && n.Attributes[key] != null) ? n.Attributes[key].Value : null;
        }
        private int? IntAttr(XmlNode n, string key)
        {
            string s = Attr(n, key);
            int v;
            // Parses with the invariant culture. Missing, empty or unparsable text yields null.
            return (!string.IsNullOrEmpty(s) && int.TryParse(s, System.Globalization.NumberStyles.Integer,
                                                               System.Globalization.CultureInfo.InvariantCulture, out v))
                   ? (int?)v : null;
        }
        private double? DoubleAttr(XmlNode n, string key)
        {
            string s = Attr(n, key);
            double v;
            return (!string.IsNullOrEmpty(s) && double.TryParse(s, System.Globalization.NumberStyles.Float,
                                                                System.Globalization.CultureInfo.InvariantCulture, out v))
                   ? (double?)v : null;
        }
        /// <summary>
        /// Only exact matches count, ignoring case, so PUSHS, PUSHSI and PUSHI items are not push
        /// nodes and get printed. Either the name attribute or the element name may say PUSH.
        /// </summary>
        private bool IsPushNode(XmlNode n)
        {
            string name = Attr(n, "name");
            if (!string.IsNullOrEmpty(name) && string.Equals(name, "PUSH", StringComparison.OrdinalIgnoreCase)) return true;
            return string.Equals(n.Name, "PUSH", StringComparison.OrdinalIgnoreCase);
        }

        private string StatusMark(XmlNode n)
        {
            List<int> imgs = new List<int>();
            var i0 = IntAttr(n, "image0");
            var i1 = IntAttr(n, "image1");
            if (i0.HasValue) imgs.Add(i0.Value);
            if (i1.HasValue) imgs.Add(i1.Value);
            // Invalid outranks valid: image0 valid with image1 invalid gives ✗. If neither value
            // appears, or no image attribute parses, the mark is empty.
            if (imgs.Contains(openglex.Img.IMG_INVALID)) return "✗";
            if (imgs.Contains(openglex.Img.IMG_VALID)) return "✓";
            return string.Empty;
        }

        private string Localize(int textId)
        {
            return _bridge.GetString(textId, true);
        }
    }
}
