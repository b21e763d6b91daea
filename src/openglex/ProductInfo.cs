/*
 * Reads product and update details from the child elements of one node. IsNewerThan compares
 * versions numerically per component through System.Version, so "1.10" is newer than "1.9", and a
 * malformed string on either side throws. CrcWin32 is null when there is no urlWin32 element.
 */
using System.Xml;

namespace openglex
{
	public class ProductInfo : gvNodal
	{
		public ProductInfo(XmlNode node)
		{
			Node = node;
		}

		public bool IsNewerThan(string current)
		{
			return new System.Version(Version).CompareTo(new System.Version(current)) > 0;
		}

		public string Title { get { return ReadInnerText("title"); } }
		public string Version { get { return ReadInnerText("version"); } }
		public string LatestRelease { get { return ReadInnerText("last-release"); } }
		public string Changes { get { return ReadInnerText("changes"); } }
		public string Site { get { return ReadInnerText("info-url"); } }
		public string UrlWin32 { get { return ReadInnerText("urlWin32"); } }

		public string CrcWin32 {
			get
			{
				XmlNode node = Node.SelectSingleNode("urlWin32");
				if (node == null)
					return null;
				return node.Attributes["crc"].Value;
			}
		}
	}
}
