/*
 * Wraps one test element of a run report, and each property reads the matching attribute from the
 * node on every access. SaveResults copies version, renderer, name, result, scene and display from
 * these objects into its CSV rows.
 */
using System.Xml;


namespace openglex
{
    public class gvRenderingTestParameter : gvNodal
    {
        private gvRenderingTest Owner;

        public gvRenderingTestParameter(gvRenderingTest owner, XmlNode node)
        {
            Node = node;
            Owner = owner;
        }

        public string name { get { return ReadAttr("name"); } }
        public string result { get { return ReadAttr("result"); } }
        public string duration { get { return ReadAttr("duration"); } }
        public string fps { get { return ReadAttr("fps"); } }
        public string version { get { return ReadAttr("version"); } }
        public string renderer { get { return ReadAttr("renderer"); } }
        public string display { get { return ReadAttr("display"); } }
        public string scene { get { return ReadAttr("scene"); } }
    }
}
