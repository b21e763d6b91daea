/*
 * Exposes one pixel-format node as typed read-only properties. Every getter reads its attribute
 * from the node on each access rather than caching it, so a change to the node shows up at once.
 * Flags go through ReadAttrB, and all other values are returned as strings. ToString yields the
 * raw id, which the rendering test writes into its request payload.
 */
using System.ComponentModel;
using System.Xml;




namespace openglex
{
    [DisplayName("Pixel format")]
    public class gvPixelFormat : gvNodal
    {
        private Viewer Owner;
        /// <summary>
        /// A missing attribute reads as false, and only the exact texts "1" and "True" count as
        /// true, so "true", "yes" or "2" all give false.
        /// </summary>
        public bool ReadAttrB(string value)
        {
            XmlAttribute attr = Node.Attributes[value];
            if (attr == null)
                return false;
            return attr.Value == "1" || attr.Value == "True";
        }

        /// <summary>
        /// Returns the bare id with no prefix, which is what the rendering test's pixelformat
        /// element receives; Name is the display form.
        /// </summary>
        public override string ToString()
        {
            return id;
        }

        /// <summary>
        /// Display form of the id, so id "7" gives "#7".
        /// </summary>
        public string Name { get { return "#" + ReadAttr("id"); } }

        public gvPixelFormat(Viewer owner, XmlNode node)
        {
            Owner = owner;
            Node = node;
        }

        public string id { get { return ReadAttr("id"); } }
        public string color_bits { get { return ReadAttr("color_bits"); } }
        public string depth_bits { get { return ReadAttr("depth_bits"); } }
        public string stencil_bits { get { return ReadAttr("stencil_bits"); } }
        public string accum_bits { get { return ReadAttr("accum_bits"); } }
        public string pixel_type { get { return ReadAttr("pixel_type"); } }
        public bool transparent { get { return ReadAttrB("transparent"); } }
        public string acceleration { get { return ReadAttr("acceleration"); } }
        public bool support_gdi { get { return ReadAttrB("support_gdi"); } }
        public string aux_buffers { get { return ReadAttr("aux_buffers"); } }
        public bool double_buffer { get { return ReadAttrB("double_buffer"); } }
        public bool support_opengl { get { return ReadAttrB("support_opengl"); } }
        public bool draw_to_window { get { return ReadAttrB("draw_to_window"); } }
        public bool draw_to_bitmap { get { return ReadAttrB("draw_to_bitmap"); } }
        /// <summary>
        /// Reads "swap_layers_buffers", while swap_layer_buffers further down reads a different
        /// attribute name, as do aux_buffers and auxbuffers; each returns data only when the node
        /// uses that exact spelling.
        /// </summary>
        public string swap_layers_buffers { get { return ReadAttr("swap_layers_buffers"); } }
        public bool stereo { get { return ReadAttrB("stereo"); } }

        public string auxbuffers { get { return ReadAttr("auxbuffers"); } }
        public string samples { get { return ReadAttr("samples"); } }
        public string number_overlays { get { return ReadAttr("number_overlays"); } }
        public string number_underlays { get { return ReadAttr("number_underlays"); } }
        public bool share_depth { get { return ReadAttrB("share_depth"); } }
        public bool share_stencil { get { return ReadAttrB("share_stencil"); } }
        public bool share_accum { get { return ReadAttrB("share_accum"); } }
        public string swap_layer_buffers { get { return ReadAttr("swap_layer_buffers"); } }
        public string swap_method { get { return ReadAttr("swap_method"); } }
        public bool draw_to_pbuffer { get { return ReadAttrB("draw_to_pbuffer"); } }
        public string type_rgba_float { get { return ReadAttr("type_rgba_float"); } }
        public string bind_to_texture_rgb { get { return ReadAttr("bind_to_texture_rgb"); } }
        public string bind_to_texture_rgba { get { return ReadAttr("bind_to_texture_rgba"); } }
        public bool framebuffer_srgb_capable { get { return ReadAttrB("framebuffer_srgb_capable"); } }
        public bool type_rgba_unsigned_float { get { return ReadAttrB("type_rgba_unsigned_float"); } }
        public bool color_space_srgb { get { return ReadAttrB("color_space_srgb"); } }
    }
}
