/*
 * Holds a glview database of renderers and extensions, backed either by an XmlDocument or by a
 * BinaryDatabase, and answers cross-lookups between renderers, vendors and extensions. gvRenderer
 * and gvExtension each wrap either an XML node or a binary record, and every property reads from
 * whichever one was supplied. oevDatabase owns the XML document, its root attributes and the
 * export to a binary file; gvDatabase adds filtering, methods that grow the XML, and lookup
 * tables. LoadXml must run before the add methods, and BuildDerivatedTables must run before the
 * Select methods, which read the dictionaries it fills using the filters in force when it ran.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using System.Runtime.InteropServices;


using System.IO;
using System.Text;

namespace openglex
{
    /// <summary>
    /// Read-only view of one renderer entry, built from either an XML renderer node or a binary
    /// Renderer record. Every property checks Value first, so a non-null Value wins and Node is
    /// ignored.
    /// </summary>
    public class gvRenderer : gvDatabaseItem
    {
        public Renderer Value;

        public override string ToString() => name;

        /// <summary>
        /// XML-backed instance: Value stays null, so every property reads attributes of node
        /// through ReadAttr.
        /// </summary>
        public gvRenderer(gvDatabase owner, XmlNode node)
        {
            Owner = owner;
            Node = node;
        }
        /// <summary>
        /// Record-backed instance: Node is not set, so every property reads from value.
        /// </summary>
        public gvRenderer(gvDatabase owner, Renderer value)
        {
            Owner = owner;
            Value = value;
        }
        /// <summary>
        /// The setter discards any assignment, so name always reflects the backing node or record.
        /// </summary>
        public override string name
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("name");
                }
                else
                {
                    return Value.name;
                }
            }
            set
            {
            }
        }
        public string vendor
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("vendor");
                }
                else
                {
                    return Value.vendor;
                }
            }
        }
        public string os
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("os");
                }
                else
                {
                    return Value.os;
                }
            }
        }
        public string version
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("version");
                }
                else
                {
                    return Value.version;
                }
            }
        }
        public string id
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("id");
                }
                else
                {
                    return Value.id;
                }
            }
        }

        /// <summary>
        /// Resolved through the owner on each read. The owner caches results per vendor, and a
        /// renderer name starting with AMD overrides the vendor key.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return Owner.GetVendorImageIcon(vendor, name);
            }
        }

        public List<string> versions => null;

        public string ImageSource
        {
            // Builds a relative resource path from the icon index; for example, index 3 gives
            // Resources/icn_3.png.
            get { return "Resources/icn_" + ImageIndex.ToString() + ".png"; }
        }

        public int ImageIndex2
        {
            get
            {
                // A null os falls back to the Windows icon in GetOsIcon.
                return Owner.GetOsIcon(os);
            }
        }
        public string ImageSource2
        {
            get
            {
                return "Resources/icn_" + ImageIndex2.ToString() + ".png";
            }
        }
    }

    /// <summary>
    /// Uses the same dual backing as gvRenderer for an extension entry: XML attributes and child
    /// elements when Value is null, and the binary Extension record otherwise.
    /// </summary>
    public class gvExtension : gvDatabaseItem
    {
        public Extension Value;

        public override string ToString() => name;

        public gvExtension(gvDatabase owner, XmlNode node)
        {
            Owner = owner;
            Node = node;
        }
        public gvExtension(gvDatabase owner, Extension value)
        {
            Owner = owner;
            Value = value;
        }
        public override string name
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("name");
                }
                else
                {
                    return Value.name;
                }
            }
            set
            {
            }
        }
        public string alias
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("alias");
                }
                else
                {
                    return Value.alias;
                }
            }
        }
        public string core
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("core");
                }
                else
                {
                    return Value.core;
                }
            }
        }
        public string spec
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("spec");
                }
                else
                {
                    return Value.spec;
                }
            }
        }
        public string req
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("req");
                }
                else
                {
                    return Value.req;
                }
            }
        }
        public string status
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("status");
                }
                else
                {
                    return Value.status;
                }
            }
        }
        public string cat
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("cat");
                }
                else
                {
                    return Value.cat;
                }
            }
        }
        public string depends
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("depends");
                }
                else
                {
                    return Value.depends;
                }
            }
        }
        public string affects
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("affects");
                }
                else
                {
                    return Value.affects;
                }
            }
        }
        public string number
        {
            get
            {
                if (Value == null)
                {
                    return ReadAttr("number");
                }
                else
                {
                    // XML mode returns the raw attribute text, while binary mode returns the
                    // stored integer as text. SaveAsBinary stores 0 for an attribute that does not
                    // parse, so "12a" comes back as "0".
                    return Value.number.ToString();
                }
            }
        }
        public List<string> refs
        {
            get
            {
                if (Value != null)
                {
                    return Value.refs;
                }
                else
                {
                    // Collects the id attribute of each ref child in document order. These ids
                    // point at renderer id attributes and drive SelectRenderersFromExtensions and
                    // BuildDerivatedTables; a ref without an id throws.
                    List<string> ret = new List<string>();
                    foreach (XmlNode n in Node.SelectNodes("ref"))
                    {
                        ret.Add(n.Attributes["id"].Value);
                    }
                    return ret;
                }
            }
        }
        public List<string> functions
        {
            get
            {
                if (Value != null)
                {
                    return Value.functions;
                }
                else
                {
                    // Holds the text content of each function child, one entry per element.
                    List<string> ret = new List<string>();
                    foreach (XmlNode f in Node.SelectNodes("function"))
                    {
                        ret.Add(f.InnerText);
                    }
                    return ret;
                }
            }
        }
        public int ImageIndex
        {
            get
            {
                // Maps the extension name to a vendor through the native lookup, then to a cached
                // icon index; a null name maps to an empty vendor string.
                return Owner.GetExtImageIcon(Owner.GetVendorFromExtension(name));
            }
        }

        public string ImageSource
        {
            get { return "Resources/icn_" + ImageIndex.ToString() + ".png"; }
        }
    }

    /// <summary>
    /// Base class that owns the XML document, exposes the glview root attributes and exports the
    /// extension and renderer lists in the binary format. FilePath also anchors BinaryPath and the
    /// fallback timestamp in LastTimeUpdated.
    /// </summary>
    public class oevDatabase
    {
        /// <summary>
        /// Helpers for ASCII strings prefixed by a one-byte length.
        /// </summary>
        public class CSerializable
        {
            public string ReadPascalString(BinaryReader binReader)
            {
                // The length byte limits strings to 255 characters. A length of zero means null,
                // so an empty string written here reads back as null.
                int len = binReader.ReadByte();
                if (len > 0)
                {
                    byte[] chars = binReader.ReadBytes(len);
                    return System.Text.Encoding.ASCII.GetString(chars);
                }
                return null;
            }
            public void WritePascalString(BinaryWriter writer, string value)
            {
                if (value == null)
                {
                    writer.Write((byte)0);
                    return;
                }
                writer.Write((byte)value.Length);
                writer.Write(Encoding.ASCII.GetBytes(value));
            }


        }

        public string FilePath;
        /// <summary>
        /// Root element name used by the attribute helpers and FixAlias; the other queries
        /// hard-code glview.
        /// </summary>
        public string ROOT_NAME = "glview";

        /// <summary>
        /// Whichever store is set decides where Extensions, Renderers and GetHighestDriver read
        /// from; the XML document wins when both are set.
        /// </summary>
        public XmlDocument m_XmlDocument;
        public BinaryDatabase m_BinDocument;

        /// <summary>
        /// Same path with the extension replaced; for example, data/glview.xml gives
        /// data/glview.db.
        /// </summary>
        public string BinaryPath
        {
            get { return Path.ChangeExtension(FilePath, "db"); }
        }

        /// <summary>
        /// Returns null when the attribute is absent. The element itself must exist, otherwise
        /// SelectSingleNode returns null and the Attributes access throws.
        /// </summary>
        protected XmlAttribute GetAttribute(string element, string attribute)
        {
            return m_XmlDocument.SelectSingleNode(element).Attributes[attribute];
        }

        protected XmlNodeList SelectNodes(string xpath)
        {
            return m_XmlDocument.SelectNodes(xpath);
        }
        protected XmlNode SelectSingleNode(string xpath)
        {
            return m_XmlDocument.SelectSingleNode(xpath);
        }

        /// <summary>
        /// Appends a new attribute holding value to the first element matching the path and returns
        /// it.
        /// </summary>
        protected XmlAttribute CreateAttribute(string element, string attribute, string value = "")
        {
            XmlAttribute attrib = m_XmlDocument.SelectSingleNode(element).Attributes.Append(m_XmlDocument.CreateAttribute(attribute));
            attrib.Value = value;
            return attrib;
        }

        /// <summary>
        /// A missing attribute reads as 0. The setter needs the attribute to exist already, which
        /// LoadXml guarantees only for a newly built document.
        /// </summary>
        public int Version
        {
            get
            {
                XmlAttribute version = GetAttribute(ROOT_NAME, "version");
                if (version != null)
                {
                    return int.Parse(version.Value);
                }
                return 0;
            }
            set
            {
                GetAttribute(ROOT_NAME, "version").Value = value.ToString();
            }
        }
        /// <summary>
        /// Handles three cases. With no attribute, it creates an empty one and returns the OLE
        /// Automation zero date. With an empty attribute, including one just created, it returns
        /// the file's last write time. Otherwise it parses the stored text with the current
        /// culture. Reading can therefore modify the document.
        /// </summary>
        public DateTime LastTimeUpdated
        {
            get
            {
                XmlAttribute attr = GetAttribute(ROOT_NAME, "last-updated");
                if (attr == null)
                {
                    CreateAttribute(ROOT_NAME, "last-updated");
                    return DateTime.FromOADate(0);
                }
                if (attr.Value == "")
                {
                    FileInfo f = new FileInfo(FilePath);
                    return f.LastWriteTime;
                }
                return DateTime.Parse(attr.Value);
            }
            // Written in the current culture's DateTime format, matching the culture-dependent
            // Parse in the getter.
            set
            {
                GetAttribute(ROOT_NAME, "last-updated").Value = value.ToString();
            }
        }

        /// <summary>
        /// Snapshots every ext and renderer element into record objects, ignoring the filters of
        /// the derived class, and then writes them in one pass.
        /// </summary>
        public void SaveAsBinary(string Path, int version)
        {
            List<Extension> extensions = new List<Extension>();
            List<Renderer> renderers = new List<Renderer>();

            foreach (XmlNode n in SelectNodes("glview/extensions/ext"))
            {
                Extension ext = new Extension();
                // Every ext element must have a name; the other attributes become null when
                // absent.
                ext.name = n.Attributes["name"].Value;
                ext.refs = new List<string>();
                ext.functions = new List<string>();
                ext.core = n.Attributes["core"] != null ? n.Attributes["core"].Value : null;
                ext.status = n.Attributes["status"] != null ? n.Attributes["status"].Value : null;
                ext.cat = n.Attributes["cat"] != null ? n.Attributes["cat"].Value : null;
                ext.specs = n.Attributes["specs"] != null ? n.Attributes["specs"].Value : null;
                ext.date = n.Attributes["date"] != null ? n.Attributes["date"].Value : null;
                ext.alias = n.Attributes["alias"] != null ? n.Attributes["alias"].Value : null;
                ext.spec = n.Attributes["spec"] != null ? n.Attributes["spec"].Value : null;
                ext.req = n.Attributes["req"] != null ? n.Attributes["req"].Value : null;
                ext.depends = n.Attributes["depends"] != null ? n.Attributes["depends"].Value : null;
                ext.affects = n.Attributes["affects"] != null ? n.Attributes["affects"].Value : null;
                if (n.Attributes["number"] != null)
                {
                    // TryParse leaves ext.number at 0 when the text is not an integer, for example
                    // "12a".
                    int.TryParse(n.Attributes["number"].Value, out ext.number);
                }

                foreach (XmlNode r in n.SelectNodes("ref"))
                {
                    ext.refs.Add(r.Attributes["id"].Value);
                }
                foreach (XmlNode r in n.SelectNodes("function"))
                {
                    ext.functions.Add(r.InnerText);
                }
                extensions.Add(ext);
            }

            foreach (XmlNode n in SelectNodes("glview/renderers/renderer"))
            {
                Renderer renderer = new Renderer();
                // A renderer element must carry name, vendor, version, os and id, or the export
                // throws; only date is optional.
                renderer.name = n.Attributes["name"].Value;
                renderer.vendor = n.Attributes["vendor"].Value;
                renderer.version = n.Attributes["version"].Value;
                renderer.os = n.Attributes["os"].Value;
                renderer.id = n.Attributes["id"].Value;
                renderer.date = n.Attributes["date"] != null ? n.Attributes["date"].Value : null;

                renderers.Add(renderer);
            }

            // FileMode.Create truncates any existing file, and disposing the BinaryWriter also
            // closes the stream.
            FileStream fs = new FileStream(Path, FileMode.Create);
            using (BinaryWriter w = new BinaryWriter(fs))
            {
                // Layout: an 8-byte tick count of LastTimeUpdated, the 4 ASCII bytes GLB1, a
                // 4-byte extension count, the serialized extensions, then a 4-byte renderer count
                // and the renderers. Readers must follow this order. Reading LastTimeUpdated here
                // can add a last-updated attribute to the in-memory document.
                w.Write(LastTimeUpdated.Ticks);
                w.Write(System.Text.Encoding.ASCII.GetBytes("GLB1"));
                w.Write(extensions.Count);
                foreach (Extension ext in extensions)
                {
                    ext.Serialize(w);
                }

                w.Write(renderers.Count);
                foreach (Renderer renderer in renderers)
                {
                    renderer.Serialize(w);
                }
            }
        }

    }

    /// <summary>
    /// Adds filtering, lookup tables and editing on top of the XML or binary store.
    /// </summary>
    public class gvDatabase : oevDatabase
    {
        /// <summary>
        /// Case-sensitive substring matched against renderer names in Renderers, extension names in
        /// Extensions and vendor strings in Vendors; an empty string disables it.
        /// </summary>
        public string FilterExpression { get; set; } = "";

        public const int GV_DB_SGI = 0;
        public const int GV_DB_NVIDIA = 1;
        public const int GV_DB_DELPHI3D = 2;
        public const int GV_DB_GOOGLE = 3;
        public const int GV_DB_APPLE = 4;
        public const int GV_DB_KHRONOS = 5;
        public const int GV_DB_ZALVAREX = 6;

        /// <summary>
        /// Exact operating-system string applied by MatchOs; an empty string lets every OS pass.
        /// </summary>
        public string FilterOperatingSystem { get; set; } = "";

        /// <summary>
        /// Lookup tables filled by BuildDerivatedTables: renderer id to the extensions that
        /// reference it, id to highest version string, vendor string to its renderers, vendor
        /// string to gvVendor, and id to renderer.
        /// </summary>
        private Dictionary<string, List<gvExtension>> mRendererToExtensions;
        private Dictionary<string, string> mRendererToVersion;
        private Dictionary<string, List<gvRenderer>> mVendorToRenderers;

        private Dictionary<string, gvVendor> mRenderersToVendor;
        private Dictionary<string, gvRenderer> mTableRenderers;

        /// <summary>
        /// Unions the extensions referenced by each selected renderer, keeping those whose name
        /// contains pattern. Keying by name collapses duplicates, and the result is sorted by name.
        /// Items must be gvRenderer or the foreach cast throws.
        /// </summary>
        public IOrderedEnumerable<gvExtension> SelectExtensionsFromRenderers(IList addedItems, string pattern)
        {
            Dictionary<string, gvExtension> hashEXT = new Dictionary<string, gvExtension>();
            foreach (gvRenderer p in addedItems)
            {
                if (mRendererToExtensions.ContainsKey(p.id))
                {
                    foreach (gvExtension ex in mRendererToExtensions[p.id])
                    {
                        if (MatchPattern(ex.name, pattern))
                        {
                            hashEXT[ex.name] = ex;
                        }
                    }
                }
            }

            if (hashEXT.Values.Count == 0)
            {
                Console.WriteLine("");
            }

            return new List<gvExtension>(hashEXT.Values).OrderBy(p => p.name);
        }

        /// <summary>
        /// Maps each selected renderer's vendor string to its gvVendor, one entry per vendor. The
        /// vendor must be a key added by BuildDerivatedTables or the indexer throws
        /// KeyNotFoundException; a null entry is skipped.
        /// </summary>
        public IOrderedEnumerable<gvVendor> SelectVendorFromRenderers(IList addedItems, string searchPattern)
        {
            Dictionary<string, gvVendor> hashVendors = new Dictionary<string, gvVendor>();
            foreach (gvRenderer p in addedItems)
            {
                gvVendor vendor = mRenderersToVendor[p.vendor];
                if (vendor != null)
                {
                    hashVendors[p.vendor] = vendor;
                }
            }
            return new List<gvVendor>(hashVendors.Values).OrderBy(p => p.name);
        }

        /// <summary>
        /// Follows each selected extension's ref ids to renderers in mTableRenderers, one per id.
        /// Ids without an entry in the table, such as renderers filtered out when the tables were
        /// built, are skipped.
        /// </summary>
        public IOrderedEnumerable<gvRenderer> SelectRenderersFromExtensions(IList addedItems, string searchPattern)
        {
            Dictionary<string, gvRenderer> hashRenderers = new Dictionary<string, gvRenderer>();
            foreach (gvExtension p in addedItems)
            {
                foreach (string id in p.refs)
                {
                    if (mTableRenderers.ContainsKey(id))
                    {
                        gvRenderer renderer = mTableRenderers[id];
                        if (renderer != null)
                        {
                            hashRenderers[id] = renderer;
                        }
                    }
                }
            }
            return new List<gvRenderer>(hashRenderers.Values).OrderBy(p => p.name);
        }
        /// <summary>
        /// Gathers the renderers of each selected vendor, applying the current OS filter and
        /// pattern at call time. Keying by name keeps one renderer per name. The lists hold
        /// renderers in name order, with ties in document order, so the last document entry for a
        /// name wins.
        /// </summary>
        public IOrderedEnumerable<gvRenderer> SelectRenderersFromVendors(IList addedItems, string pattern)
        {
            Dictionary<string, gvRenderer> hashRenderers = new Dictionary<string, gvRenderer>();

            foreach (gvVendor q in addedItems)
            {
                if (mVendorToRenderers.ContainsKey(q.name))
                {
                    foreach (gvRenderer v in mVendorToRenderers[q.name])
                    {
                        if (MatchOs(v.os) && MatchPattern(v.name, pattern))
                        {
                            hashRenderers[v.name] = v;
                        }
                    }
                }
            }

            return new List<gvRenderer>(hashRenderers.Values).OrderBy(p => p.name);
        }

        /// <summary>
        /// Linear scan of Vendors, which rebuilds the filtered vendor list on every call; returns
        /// null when no vendor has that name.
        /// </summary>
        private gvVendor FindVendor(string v)
        {
            foreach (gvVendor x in Vendors)
            {
                if (x.name == v)
                {
                    return x;
                }
            }
            return null;
        }

        private gvRenderer FindRenderer(string v)
        {
            foreach (gvRenderer x in Renderers)
            {
                if (x.name == v)
                {
                    return x;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds every lookup table from the currently filtered Renderers and Extensions, so
        /// changing a filter or adding entries requires calling it again. The tables hold the
        /// wrapper objects created during this call.
        /// </summary>
        public void BuildDerivatedTables()
        {
            mRendererToExtensions = new Dictionary<string, List<gvExtension>>();
            mRendererToVersion = new Dictionary<string, string>();
            mVendorToRenderers = new Dictionary<string, List<gvRenderer>>();
            mRenderersToVendor = new Dictionary<string, gvVendor>();
            mTableRenderers = new Dictionary<string, gvRenderer>();
            Dictionary<string, gvRenderer> reverseLookup = new Dictionary<string, gvRenderer>();
            foreach (var v in Renderers)
            {
                string szVersion = v.version;
                // A later renderer with the same id replaces the earlier one.
                mTableRenderers[v.id] = v;

                if (!mRenderersToVendor.ContainsKey(v.vendor))
                {
                    mRenderersToVendor[v.vendor] = FindVendor(v.vendor);
                }
                if (!mRendererToVersion.ContainsKey(v.id))
                {
                    mRendererToVersion[v.id] = szVersion;
                }
                else
                {
                    // Keeps the larger version string by culture-sensitive string comparison, not
                    // by numeric order: "4.6" beats "4.10" because '6' sorts after '1'.
                    mRendererToVersion[v.id] = szVersion.CompareTo(mRendererToVersion[v.id]) > 0 ? szVersion : mRendererToVersion[v.id];
                }
                // reverseLookup mirrors mTableRenderers and resolves the extension ref ids below.
                reverseLookup[v.id] = v;
                if (!mVendorToRenderers.ContainsKey(v.vendor))
                {
                    List<gvRenderer> renderers = new List<gvRenderer>();
                    renderers.Add(v);
                    mVendorToRenderers[v.vendor] = renderers;
                }
                else
                {
                    mVendorToRenderers[v.vendor].Add(v);
                }
            }

            // Inverts each extension's ref list into lists of extensions per renderer id. Refs to
            // renderers outside the filtered set are dropped.
            foreach (gvExtension extension in Extensions)
            {
                foreach (string id in extension.refs)
                {
                    if (reverseLookup.ContainsKey(id))
                    {
                        gvRenderer val = reverseLookup[id];
                        if (!mRendererToExtensions.ContainsKey(val.id))
                        {
                            List<gvExtension> list = new List<gvExtension>();
                            list.Add(extension);
                            mRendererToExtensions[val.id] = list;
                        }
                        else
                        {
                            mRendererToExtensions[val.id].Add(extension);
                        }
                    }
                }
            }
        }

        public string GetVendorFromExtension(string value)
        {
            // A null name returns an empty string without the native call; otherwise the returned
            // ANSI pointer is copied into a managed string.
            return value == null ? "" : Marshal.PtrToStringAnsi(Win32.gvGetVendorFromExtension(value));
        }

        /// <summary>
        /// Exact matches for Mac, Android, Linux and Be, then a substring test for iOS, so "iOS 7"
        /// matches. Null or anything else gets the Windows icon.
        /// </summary>
        public int GetOsIcon(string value)
        {
            if (value == null)
            {
                return Img.IMG_WIN;
            }
            if (value == "Mac")
            {
                return Img.IMG_MACOS;
            }
            if (value == "Android")
            {
                return Img.IMG_ANDROID;
            }
            if (value == "Linux")
            {
                return Img.IMG_LINUX;
            }
            if (value == "Be")
            {
                return Img.IMG_BE;
            }
            if (value.Contains("iOS"))
            {
                return Img.IMG_IOS;
            }
            return Img.IMG_WIN;
        }

        private Dictionary<string, int> hVendorImageIcon = new Dictionary<string, int>();
        private readonly Dictionary<string, int> hVendorExtIcon = new Dictionary<string, int>();

        /// <summary>
        /// Renderer names starting with AMD are filed under vendor AMD whatever the vendor string
        /// says. Native results are cached per vendor key for the life of this object, so each
        /// vendor is looked up natively once.
        /// </summary>
        public int GetVendorImageIcon(string szVendor, string szRenderer)
        {
            if (szRenderer != null && szRenderer.StartsWith("AMD"))
            {
                szVendor = "AMD";
            }
            int ret;
            if (!hVendorImageIcon.ContainsKey(szVendor))
            {
                ret = Win32.gvGetVendorImageIcon(szVendor);
                hVendorImageIcon[szVendor] = ret;
            }
            else
            {
                ret = hVendorImageIcon[szVendor];
            }
            return ret;
        }

        /// <summary>
        /// Same per-vendor caching as GetVendorImageIcon, kept in a separate dictionary for the
        /// extension icon lookup.
        /// </summary>
        public int GetExtImageIcon(string szVendor)
        {
            int ret = 0x0;
            if (!hVendorExtIcon.ContainsKey(szVendor))
            {
                ret = Win32.gvGetExtImageIcon(szVendor);
                hVendorExtIcon[szVendor] = ret;
            }
            else
            {
                ret = hVendorExtIcon[szVendor];
            }
            return ret;
        }

        public string GetInnerXml()
        {
            return m_XmlDocument.InnerXml;
        }

        /// <summary>
        /// Binds FilePath and replaces the document. When the file is missing, it builds an
        /// in-memory skeleton (version 1, last-updated now, empty extensions and renderers), writes
        /// nothing to disk and returns false. Otherwise it loads the file and returns true. Either
        /// way m_XmlDocument is set, so Extensions and Renderers read XML from then on.
        /// </summary>
        public bool LoadXml(string path)
        {
            FilePath = path;
            m_XmlDocument = new XmlDocument();
            if (!File.Exists(FilePath))
            {

                XmlElement root = m_XmlDocument.CreateElement("glview");
                XmlAttribute version = m_XmlDocument.CreateAttribute("version");
                XmlAttribute modified = m_XmlDocument.CreateAttribute("last-updated");
                version.Value = "1";
                modified.Value = DateTime.Now.ToString();
                root.Attributes.Append(version);
                root.Attributes.Append(modified);
                XmlElement renderers = m_XmlDocument.CreateElement("renderers");
                XmlElement extensions = m_XmlDocument.CreateElement("extensions");
                root.AppendChild(extensions);
                root.AppendChild(renderers);
                m_XmlDocument.AppendChild(root);
                return false;
            }
            // Load throws on malformed XML.
            m_XmlDocument.Load(FilePath);
            return true;
        }

        public bool MatchOs(string os)
        {
            if (FilterOperatingSystem.Length > 0)
            {
                return os == FilterOperatingSystem;
            }
            return true;
        }

        /// <summary>
        /// One gvVendor per trimmed vendor string among renderers that pass the filters, sorted by
        /// name. Renderers has already applied FilterExpression to names, so a vendor appears only
        /// when both a renderer name and the vendor string contain it.
        /// </summary>
        public IOrderedEnumerable<gvVendor> Vendors
        {
            get
            {
                Dictionary<string, gvRenderer> ps = new Dictionary<string, gvRenderer>();
                foreach (gvRenderer r in Renderers)
                {
                    if (MatchOs(r.os))
                    {
                        // Later renderers overwrite earlier ones under the same trimmed key, so
                        // vendor strings that differ only by surrounding spaces collapse to one
                        // entry, built from the untrimmed string of the last.
                        ps[r.vendor.Trim()] = r;
                    }
                }
                List<gvVendor> v = new List<gvVendor>();
                foreach (gvRenderer vr in ps.Values)
                {
                    if (MatchPattern(vr.vendor, FilterExpression))
                    {
                        v.Add(new gvVendor(this, vr.vendor));
                    }
                }
                return v.OrderBy(p => p.name);
            }
        }

        /// <summary>
        /// Null values never match, and an empty or null pattern matches everything. Otherwise it
        /// runs an ordinal, case-sensitive substring test, so "GL_ARB_multitexture" matches "ARB"
        /// but not "arb".
        /// </summary>
        private bool MatchPattern(string value, string pattern)
        {
            if (value == null)
            {
                return false;
            }
            if (pattern == null || pattern.Length == 0)
            {
                return true;
            }
            return value.Contains(pattern);
        }

        /// <summary>
        /// The XML document takes precedence, and the binary store is read only when m_XmlDocument
        /// is null. Fresh wrappers are created on every read.
        /// </summary>
        public IOrderedEnumerable<gvExtension> Extensions
        {
            get
            {
                List<gvExtension> rs = new List<gvExtension>();
                if (m_XmlDocument != null)
                {
                    XmlNodeList extensions = SelectNodes("glview/extensions/ext");
                    foreach (XmlNode n in extensions)
                    {
                        gvExtension ext = new gvExtension(this, n);
                        if (MatchPattern(ext.name, FilterExpression))
                        {
                            rs.Add(ext);
                        }
                    }
                }
                else if (m_BinDocument != null)
                {
                    foreach (Extension e2 in m_BinDocument.myExtensions)
                    {
                        if (MatchPattern(e2.name, FilterExpression))
                        {
                            rs.Add(new gvExtension(this, e2));
                        }
                    }
                    return rs.OrderBy(p => p.name);
                }
                return rs.OrderBy(p => p.name);
            }
        }

        public IOrderedEnumerable<gvRenderer> Renderers
        {
            get
            {
                if (m_XmlDocument != null)
                {
                    List<gvRenderer> rss = new List<gvRenderer>();
                    XmlNodeList renderers = SelectNodes("glview/renderers/renderer");
                    foreach (XmlNode n in renderers)
                    {
                        gvRenderer renderer = new gvRenderer(this, n);
                        if (MatchOs(renderer.os) && MatchPattern(renderer.name, FilterExpression))
                        {
                            rss.Add(renderer);
                        }
                    }
                    return rss.OrderBy(p => p.name);
                }
                else if (m_BinDocument != null)
                {
                    List<gvRenderer> rss = new List<gvRenderer>();

                    foreach (Renderer r in m_BinDocument.myRenderers)
                    {
                        if (MatchOs(r.os) && MatchPattern(r.name, FilterExpression))
                        {
                            rss.Add(new gvRenderer(this, r));
                        }
                    }
                    return rss.OrderBy(p => p.name);
                }
                // With no store loaded, the result is an empty sequence rather than null.
                return new List<gvRenderer>().OrderBy(p => p.name);
            }
        }

        /// <summary>
        /// Builds a candidate alias by replacing the second underscore-separated part of the name
        /// with szVendor; for example, GL_EXT_foo_bar with XYZ gives GL_XYZ_foo_bar. If an
        /// extension with that name exists and differs from this one, the alias is set. This
        /// happens only when the alias attribute is absent, since a new attribute starts with an
        /// empty value, or already empty; an existing alias is kept.
        /// </summary>
        public void FixAlias(XmlNode xExt, string szVendor)
        {
            string name = xExt.Attributes["name"].Value;
            string[] parts = name.Split('_');
            string newAlias = parts[0] + "_" + szVendor;
            for (int i = 2; i < parts.Length; i++)
            {
                newAlias = newAlias + "_" + parts[i];
            }
            if ((SelectSingleNode(ROOT_NAME + "/extensions/ext[@name=\"" + newAlias + "\"]") != null) && (newAlias != name))
            {
                XmlAttribute a = xExt.Attributes["alias"];
                if (a == null)
                {
                    a = m_XmlDocument.CreateAttribute("alias");
                    xExt.Attributes.Append(a);
                }
                if (a.Value == "")
                {
                    a.Value = newAlias;
                }
            }
        }

        /// <summary>
        /// Adds an ext element carrying only a name when none with that name exists, returning true
        /// only when one was added. The glview/extensions element must already exist.
        /// </summary>
        public bool AddExtension(string extension)
        {
            bool isNew = false;
            if (SelectSingleNode("glview/extensions/ext[@name=\"" + extension + "\"]") == null)
            {
                isNew = true;
                XmlNode newEXT = m_XmlDocument.CreateElement("ext");
                XmlAttribute attri = m_XmlDocument.CreateAttribute("name");
                attri.Value = extension;
                newEXT.Attributes.Append(attri);
                m_XmlDocument.SelectSingleNode("glview/extensions").AppendChild(newEXT);
            }
            return isNew;
        }

        /// <summary>
        /// Matches existing renderers by id when one is given, otherwise by name. If any match has
        /// the same version, nothing is added and null is returned. Otherwise a new renderer
        /// element is appended and its id returned. Passing that result to AddExtension records
        /// refs only for rows this call created, since a null id makes AddExtension return early.
        /// </summary>
        public string AddRenderer(string value, string szDeviceId, string szVendor, string szVersion, string szOS, DateTime t)
        {
            XmlNode root = m_XmlDocument.SelectSingleNode("glview");
            if (root.SelectSingleNode("renderers") == null)
            {
                XmlElement renderers = m_XmlDocument.CreateElement("renderers");
                root.AppendChild(renderers);
            }
            root = m_XmlDocument.SelectSingleNode("glview/renderers");
            // Builds renderer[@id="..."] or renderer[@name="..."] depending on whether szDeviceId
            // was supplied.
            XmlNodeList list = root.SelectNodes("renderer[@" + ((szDeviceId != null) ? "id=\"" + szDeviceId : "name=\"" + value) + "\"]");
            bool isNewAlso = false;

            if (list.Count > 0)
            {
                foreach (XmlNode node in list)
                {
                    // A match without a version attribute throws here.
                    if (node.Attributes["version"].Value == szVersion)
                    {
                        return null;
                    }
                    // An existing id or name with a different version still gets a new row
                    // appended alongside the old ones.
                    isNewAlso = true;
                }
            }
            bool isNew = (list.Count == 0);

            {
                XmlElement en = m_XmlDocument.CreateElement("renderer");
                XmlAttribute enVn = m_XmlDocument.CreateAttribute("vendor");
                XmlAttribute enNn = m_XmlDocument.CreateAttribute("name");
                XmlAttribute enVs = m_XmlDocument.CreateAttribute("version");
                XmlAttribute enOS = m_XmlDocument.CreateAttribute("os");
                XmlAttribute enId = m_XmlDocument.CreateAttribute("id");
                if (szDeviceId == null)
                {
                    // A generated id is one more than the current renderer count; for example, 3
                    // existing renderers give "4".
                    szDeviceId = (root.SelectNodes("renderer").Count + 1).ToString();
                }
                enNn.Value = value;
                enVn.Value = szVendor;
                enVs.Value = szVersion;
                enOS.Value = szOS;
                enId.Value = szDeviceId;
                en.Attributes.Append(enVn);
                en.Attributes.Append(enNn);
                en.Attributes.Append(enVs);
                en.Attributes.Append(enOS);
                en.Attributes.Append(enId);
                root.AppendChild(en);
            }
            if (isNew | isNewAlso)
            {
                return szDeviceId;
            }
            return null;
        }

        /// <summary>
        /// Records that the renderer with rendererId exposes extension value. It creates the
        /// extensions container and the ext element if either is missing, then adds a ref child
        /// with that id unless one exists, so repeated calls change nothing. A null id, as
        /// AddRenderer returns for a known renderer version, makes the call a no-op.
        /// </summary>
        public void AddExtension(string value, string rendererId, DateTime t)
        {
            if (rendererId == null)
            {
                return;
            }
            XmlNode root = m_XmlDocument.SelectSingleNode("glview");
            if (root.SelectSingleNode("extensions") == null)
            {
                XmlElement n = m_XmlDocument.CreateElement("extensions");
                root.AppendChild(n);
            }
            root = m_XmlDocument.SelectSingleNode("glview/extensions");
            XmlNode xExtension = root.SelectSingleNode("ext[@name=\"" + value + "\"]");
            if (xExtension == null)
            {
                xExtension = m_XmlDocument.CreateElement("ext");
                XmlAttribute r = m_XmlDocument.CreateAttribute("name");
                r.Value = value;
                xExtension.Attributes.Append(r);
                root.AppendChild(xExtension);
            }
            {
                XmlNode refNode = xExtension.SelectSingleNode("ref[@id=\"" + rendererId + "\"]");
                if (refNode != null)
                {
                    return;
                }
                XmlAttribute attrD = m_XmlDocument.CreateAttribute("id");
                attrD.Value = rendererId;
                refNode = m_XmlDocument.CreateElement("ref");
                refNode.Attributes.Append(attrD);
                xExtension.AppendChild(refNode);
            }
        }

        /// <summary>
        /// Collects the versions of every XML renderer with exactly this name, sorts them by
        /// BinaryDatabase.VersionToTuple with the raw string as tiebreaker, and returns the last,
        /// which is the highest; no match gives an empty string. In binary mode the lookup is
        /// delegated to the binary store, and with no store loaded the result is null.
        /// </summary>
        public string GetHighestDriver(string value)
        {
            List<string> szVersions = new List<string>();
            if (m_XmlDocument != null)
            {
                foreach (XmlNode n in m_XmlDocument.SelectNodes("glview/renderers/renderer[@name=\"" + value + "\"]"))
                {
                    szVersions.Add(n.Attributes["version"].Value);
                }
                if (szVersions.Count == 0)
                {
                    return "";
                }
                szVersions = szVersions.OrderBy(v => BinaryDatabase.VersionToTuple(v)).ThenBy(v => v).ToList();
                return szVersions[szVersions.Count - 1];
            }
            else
                if (m_BinDocument != null)
            {
                return m_BinDocument.GetHighestVersion(value);
            }
            return null;

        }
    }
}
