/*
 * Wraps one monitor node. The constructor asks the owner for that monitor's display-mode list by
 * its id and parses the reply. Each mode element is wrapped together with its position, which
 * becomes the mode's Index. Name and id come from the node's own attributes.
 */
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
            DisplayModes = new ObservableCollection<gvDisplayMode>();
            // Position counter: the first mode found anywhere in the returned document gets Index
            // 0, the next 1, and so on.
            int index = 0;
            foreach (XmlNode mode in doc.SelectNodes("//mode"))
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
