using System.Collections.ObjectModel;
using System.Xml;

namespace openglex
{
    public class gvMonitor : gvNodal
    {
        public override string ToString()
        {
            return Name + " (" + Id + ")";
        }
        public gvMonitor(Viewer owner, XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(owner.ClientGetDisplayModeList(node.Attributes["id"].Value));
            XmlNodeList modeList = doc.SelectNodes("//mode");
            DisplayModes = new ObservableCollection<gvDisplayMode>();
            int index = 0;
            foreach (XmlNode mode in modeList)
            {
                DisplayModes.Add(new gvDisplayMode(mode, index));
                ++index;
            }
            Name = node.Attributes["name"].Value;
            Id = node.Attributes["id"].Value;
        }
        public string Name { get; set; }
        public string Id { get; set; }
        public ObservableCollection<gvDisplayMode> DisplayModes { get; set; }
    }
}
