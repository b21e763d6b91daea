/*
 * Wraps one device per graphics API (OpenGL context, Vulkan, DirectX) around XML trees fetched
 * from the owning Viewer. gvBaseDevice parses those strings into XmlDocuments and offers lookups
 * by text_id, plus vendor-to-icon matching. Each subclass chooses which trees to read and exposes
 * display properties that query the documents on every access. The Ids constants are the text_id
 * values used as lookup keys. vkDevice and dxDevice read their trees in the constructor, while
 * glDevice reads them only in ReadPixelFormats, which must run before its tree-based properties
 * are used.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Xml;


namespace GLview
{
    /// <summary>
    /// Numeric keys that the lookup methods below match against text_id attributes.
    /// </summary>
    public class Ids
    {

        public Ids()
        {
        }

        public static int IDS_COMPLIANCE = 192;

        public static int IDS_CPU_CODENAME = 590;
    
        public static int IDS_CPU_CORES = 602;
 
        public static int IDS_CPU_EXTFAMILY = 594;

        public static int IDS_CPU_EXTMODEL = 596;
 
        public static int IDS_CPU_FAMILY = 595;

        public static int IDS_CPU_INSTRUCTIONS = 591;

        public static int IDS_CPU_MODEL = 597;
 
        public static int IDS_CPU_PACKAGE = 593;

        public static int IDS_CPU_REVISION = 599;

        public static int IDS_CPU_SIGNATURE = 601;
 
        public static int IDS_CPU_SPECIFICATION = 589;
 
        public static int IDS_CPU_STEPPING = 598;
 
        public static int IDS_CPU_TECHNOLOGY = 592;
 
        public static int IDS_CPU_THREADS = 603;

        public static int IDS_CPU_VENDOR = 599;
 
        public static int IDS_DESKTOP = 176;
 
        public static int IDS_DIRECTX_CS_SUPPORT = 411;
 
        public static int IDS_DIRECTX_MS_SUPPORT = 413;
 
        public static int IDS_DIRECTX_RS_SUPPORT = 412;
 
        public static int IDS_DIRECTX_SHADERMODEL = 410;
 
        public static int IDS_DIRECTX_VERSION = 409;
 
        public static int IDS_VULKAN_VENDOR = 580;

        public static int IDS_VULKAN_RENDERER = 581;

        public static int IDS_DIRECTX_VENDOR = 582;
 
        public static int IDS_DIRECTX_RENDERER = 583;
 
        public static int IDS_EXTENSIONS = 141;
 
        public static int IDS_EXTVERIFY = 310;
 
        public static int IDS_GLESVER = 383;
 
        public static int IDS_GLSLVER = 382;
 
        public static int IDS_MEMORY = 366;
 
        public static int IDS_MONITOR = 365;
 
        public static int IDS_RENDERERS = 357;
 
        public static int IDS_VENDORS = 358;
 
        public static int IDS_VERSIONS = 211;
 
        public static int IDS_VK = 577;
 
        public static int IDS_VULKAN_LEVEL = 577;
 
        public static int IDS_VULKAN_VERSION = 579;
}


    /// <summary>
    /// Shared state for the device classes: three parsed trees, the device's position within the
    /// owner's data, and the owner used to fetch XML and images.
    /// </summary>
    public class gvBaseDevice : openglex.gvXmlBridge
    {
        public XmlDocument myMainTreeDocument;

        public XmlDocument myExtensionsOrFeaturesTreeDocument;

        public XmlDocument myVendorExtensionsTreeDocument;

        /// <summary>
        /// Its meaning depends on the subclass: an index into Contexts for GL, a uid for the
        /// DirectX lookups, and the index passed to the Vulkan report call.
        /// </summary>
        public int myIndex;

        protected openglex.Viewer myOwner;

        public string GetStringFromIndex(int index)
        {
            // Searches the whole extensions/features tree for the first item whose text_id equals
            // index and returns its text, or an empty string when nothing matches. A matched item
            // must carry a text attribute.
            XmlNode node = myExtensionsOrFeaturesTreeDocument.SelectSingleNode("//item[@text_id=\"" + index.ToString() + "\"]");
            if (node != null)
            {
                return node.Attributes["text"].Value;
            }
            return "";
        }

        public string GetDocMainText(int index)
        {
            // Same search as GetStringFromIndex, but against the main tree.
            XmlNode node = myMainTreeDocument.SelectSingleNode("//item[@text_id=\"" + index.ToString() + "\"]");
            if (node != null)
            {
                return node.Attributes["text"].Value;
            }
            return "";
        }

        public string GetDocMainValue(int index)
        {
            XmlNode node = myMainTreeDocument.SelectSingleNode("//item[@text_id=\"" + index.ToString() + "\"]");
            if (node != null)
            {
                // Returns the value attribute rather than text, so the matched item must carry
                // one.
                return node.Attributes["value"].Value;
            }
            return "";
        }

        public void ReadTreeView(int index)
        {
            // The index chosen by the caller selects which trees the owner returns: vkDevice
            // passes -1, dxDevice -2 and glDevice its context index. Both documents are replaced
            // on every call.
            myMainTreeDocument = LoadXmlDocument(myOwner.ClientGetMainTree(index));
            myExtensionsOrFeaturesTreeDocument = LoadXmlDocument(myOwner.ClientGetCapsAndExtTree(index));
        }

        /// <summary>
        /// A parse failure is only logged. The caller still gets a document, left empty, so later
        /// XPath lookups find nothing and the lookup helpers fall back to their empty or null
        /// results.
        /// </summary>
        protected XmlDocument LoadXmlDocument(string xml)
        {
            XmlDocument ret = new XmlDocument();
            try
            {
                ret.LoadXml(xml);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return ret;
        }

        public virtual void SaveReport(string path)
        {
        }

        public virtual string Header 
        {
            get 
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a vendor string to an icon file name, using the first table row whose key occurs in
        /// vendor as a case-sensitive substring. Matching stops at the first hit, so row order
        /// decides the winner when several keys occur in one string. A null vendor, or no match,
        /// gives null.
        /// </summary>
        public string GetImageSource(string vendor, string renderer)
        {
            string[,] names = {
            { "0x1002", "ati.png"        },      // ATI / AMD
            { "0x10DE", "nvidia.png"     },      // NVIDIA
            { "0x8086", "intel.png"      },      // intel
            { "0x121A", "3dfx.png"       },      // 3dfx
            { "0x5333", "s3.png"         },      // s3 
            { "0x102B", "matrox.png"     },      // matrox
            { "0x1010", "imagine.png"    },      // imagine
            { "0x1039", "sis.png"        },      // sis
            { "0x3D3D", "3dlabs.png"     },      // 3dlabs
            { "0x104A", "sgi.png"        },      // sgi
            { "0x105D", "3dlabs.png"     },      // 3dlabs
            { "0x1023", "trident.png"     },      // trident
            { "0x1106", "via.png"         },      // via
            { "0x18CA", "tg.png"          },         //Tungsten Graphics
            { "0x18C9", "xgi.png"         },      //xgi
            { "ATI Technologies Inc.", "ati.png" },          // amd
            { "Brian Paul", "mesa.png" },
            { "Diamond Multimedia", "3dlabs.png" },
            { "Intel", "intel.png" },          // intel
            { "Intergraph Corporation", "intergraph.png" }, 
            { "Imagination Technologies", "imagine.png" },          // imagine
            { "Matrox", "matrox.png" },          // Matrox
            { "Microsoft Corporation", "gdi.png" },          // Microsoft
            { "Microsoft", "gdi.png" }, 
            { "NVIDIA Corporation", "nvidia.png" },          // NVIDIA
            { "ATI", "ati.png" },
            { "3Dfx Interactive Inc.", "3dfx.png" },
            { "METABYTE/WICKED3D", "3dfx.png" },
            { "Moore Threads", "mthreads.png" },
            { "3Dlabs", "3dlabs.png" },
            { "S3", "s3.png" },
            { "S3 Graphics, Incorporated", "s3.png" },
            { "S3 Incorporated", "s3.png" },
            { "SGI", "sgi.png" },
            { "SiS", "sis.png" },
            { "Trident", "trident.png" },
            { "SciTech Software, Inc.", "scitech.png" },
            { "Mesa project: www.mesa3d.org", "mesa.png" },
            { "Tungsten Graphics, Inc", "tg.png" },          //Tungsten Graphics
            { "XGI", "xgi.png" },          //XGI  
            { "Radeon", "radeonpro.png" },
            { null, null }
                            };

            if (vendor == null)
            {
                return null;
            }

            int index = 0;
            string returnValue = null;
            // The null row ends the loop, so every real row must sit before it.
            for (; names[index, 0] != null; index++)
            {
                if (vendor.Contains(names[index, 0]))
                {
                    // Only a match on the first row consults renderer. A renderer containing "Pro"
                    // then gets its path from the owner's GetImageSource instead of from the
                    // table.
                    if (index == 0 && renderer != null && renderer.Contains("Pro"))
                    {
                        returnValue = myOwner.GetImageSource("radeonpro.png");
                    }
                    else
                    {
                        returnValue = names[index, 1];
                    }
                    break;
                }
            }
            return returnValue;
        }

        public virtual string BitmapSource 
        {
            get 
            {
                // GetImageSource(null, null) always returns null, and concatenating null adds
                // nothing, so the base property yields just the folder prefix.
                return "Resources/" + GetImageSource(null, null);
            }
        }
    }

    /// <summary>
    /// Vulkan device whose display values come from the properties subtree of its features tree.
    /// </summary>
    public class vkDevice : gvBaseDevice
    {
        public openglex.gvRenderingTest myRenderingTestContext
        {
            get 
            {
                return myOwner.myRenderingTestVk;
            }
        }

        public vkDevice(openglex.Viewer owner, int index)
        {
            myIndex = index;
            myOwner = owner;
            // -1 asks the owner for the Vulkan trees.
            ReadTreeView(-1);
        }

        public override string Header
        {
            get
            {
                return m_VulkanRenderer;
            }
        }

        public override string BitmapSource
        {
            get
            {
                return "Resources/" + GetImageSource(m_VulkanVendor, m_VulkanRenderer);
            }
        }

        private string GetProperties(string key)
        {
            // Looks under the item whose text_id is 163 for any descendant whose text_id equals
            // key. Keys here are names such as "Api Version", not numbers. Returns null when
            // either item is missing.
            XmlNode propertiesNode = myExtensionsOrFeaturesTreeDocument.SelectSingleNode("//item[@text_id=\"" + 163.ToString() + "\"]");
            if (propertiesNode != null)
            {
                XmlNode node = propertiesNode.SelectSingleNode(".//item[@text_id=\"" + key + "\"]");
                if (node != null)
                {
                    return node.Attributes["text"].Value;
                }
            }
            return null;
        }

        private string GetLimits(string key)
        {
            // Performs the same lookup as GetProperties.
            XmlNode propertiesNode = myExtensionsOrFeaturesTreeDocument.SelectSingleNode("//item[@text_id=\"" + 163.ToString() + "\"]");
            if (propertiesNode != null)
            {
                XmlNode node = propertiesNode.SelectSingleNode(".//item[@text_id=\"" + key + "\"]");
                if (node != null)
                {
                    return node.Attributes["text"].Value;
                }
            }
            return null;
        }

        public string GetVulkanCapability(string name)
        {
            // Matches an item by its text. Returns "1" when image0 equals IMG_VALID written as
            // text, "0" when the item exists but image0 differs or is absent, and "" when there is
            // no such item or no document.
            XmlNode node = myExtensionsOrFeaturesTreeDocument?.SelectSingleNode("//item[@text='" + name + "']");
            if (node != null)
            {
                string image = node.Attributes?["image0"]?.Value;
                if (image == openglex.Img.IMG_VALID.ToString())
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            return "";
        }

        public string m_VulkanVersion
        {
            get
            {
                return GetProperties("Api Version");
            }
        }

        public string m_VulkanGpuMemory
        {
            get
            {
                return GetProperties("Device ID");
            }
        }

        public string m_VulkanDriverVersion
        {
            get
            {
                return GetProperties("Driver Version");
            }
        }

        public string m_VulkanDeviceIds
        {
            get
            {
                // Example: Vendor ID "A" and Device ID "B" give "A:B". A missing entry adds
                // nothing on its side of the colon, because null concatenates as empty.
                return GetProperties("Vendor ID") + ":" + GetProperties("Device ID");
            }
        }

        public string m_VulkanVendor
        {
            get
            {
                return GetProperties("Vendor ID");
            }
        }

        public string m_VulkanRenderer
        {
            get
            {
                return GetProperties("Device Name");
            }
        }

        public override void SaveReport(string path)
        {
            openglex.Win32.oevSaveVkReport(path, myIndex);
        }
    }

    public class dxDevice : gvBaseDevice
    {
        public openglex.gvRenderingTest myRenderingTestContext { get; set; }

        /// <summary>
        /// Creates its own rendering-test context tagged "DX", while the GL and Vulkan classes take
        /// theirs from the owner.
        /// </summary>
        public dxDevice(openglex.Viewer owner, int index)
        {
            myRenderingTestContext = new openglex.gvRenderingTest(owner, null, "DX");
            myOwner = owner;
            myIndex = index;
            // myOwner must be assigned before this call, since ReadTreeView fetches through it. -2
            // selects the DirectX trees; the vendor tree is read separately afterwards.
            ReadTreeView(-2);
            ReadVendorExtensionsTree();
        }

        // DirectX
        private void ReadVendorExtensionsTree()
        {
            myVendorExtensionsTreeDocument = LoadXmlDocument(myOwner.ClientGetDXVendorTree());
        }

        public override string Header
        {
            get
            {
                // Takes the myIndex-th (zero-based) grandchild item of the tree root. myIndex must
                // be below the number of such items, because Item returns null when out of range.
                return myMainTreeDocument.SelectNodes("/tree/item/item").Item(myIndex).Attributes["text"].Value;
            }
        }

        public string m_DXVersion
        {
            get
            {
                return GetDocMainText(Ids.IDS_DIRECTX_VERSION);
            }
        }

        public string m_DXSM
        {
            get
            {
                return GetDocMainText(Ids.IDS_DIRECTX_SHADERMODEL);
            }
        }

        public ObservableCollection<openglex.gvTreeViewItem> myTree 
        {
            get
            {
                if (myMainTreeDocument == null)
                {
                    return null;
                }
                // The compliance item and its subtree are imported into a fresh document so that
                // //item is scoped to that subtree. The result is a flat list in document order,
                // root first. Example: a compliance item with two children that each have one
                // child yields five entries.
                XmlNode node = myMainTreeDocument.SelectSingleNode("//item[@text_id=\"" + Ids.IDS_COMPLIANCE.ToString() + "\"]");
                if (node != null)
                {
                    XmlDocument doc = new XmlDocument();
                    XmlNode newNode = doc.ImportNode(node, true);
                    doc.AppendChild(newNode);
                    return ConvertNodeListToTreeView(doc.SelectNodes("//item"));
                }
                else
                {
                    Console.WriteLine("No compliance field");
                }
                return new ObservableCollection<openglex.gvTreeViewItem>();
            }
        }

        public string m_DxVendorExtensions
        {
            get 
            {
                // An unread vendor tree gives an empty string.
                return myVendorExtensionsTreeDocument?.OuterXml ?? "";
            }
        }
        
        public string m_DxReport 
        {
            get 
            {
                // PtrToStringAnsi returns null when the native call hands back a null pointer.
                return Marshal.PtrToStringAnsi(openglex.Win32.oevClientGetDXReport(0));
            }
        }


        public string m_DxRenderer 
        {
            get 
            {
                if (myMainTreeDocument == null)
                {
                    return null;
                }
                // The device item is the one whose uid equals myIndex.
                XmlNode node = myMainTreeDocument.SelectSingleNode("//item[@uid=\"" + this.myIndex.ToString() + "\"]");
                if (node != null)
                {
                    return node.Attributes["text"].Value;
                }
                return null;
            }
        }

        public string m_DxVendor 
        {
            get 
            {
                if (myMainTreeDocument == null)
                {
                    return null;
                }
                // Inside the device item, the descendant with uid 100 holds the vendor id as
                // decimal text. It is re-emitted as uppercase hex with a 0x prefix, e.g. "255"
                // becomes "0xFF", which is the form of the hex keys in GetImageSource. Non-numeric
                // text makes int.Parse throw.
                int id = 100;
                XmlNode node = myMainTreeDocument.SelectSingleNode("//item[@uid=\"" + this.myIndex.ToString() + "\"]");
                if (node != null)
                {
                    XmlNode index = node.SelectSingleNode(".//item[@uid=\"" + id.ToString() + "\"]");
                    if (index != null)
                    {
                        int r = int.Parse(index.Attributes["text"].Value);
                        return string.Format("0x{0:X}", r);
                    }
                }
                return null;
            }
        }

        public string myReport 
        {
            get 
            {
                return m_DxReport;
            }
        }

        public string myVendorExtensions
        {
            get 
            {
                return m_DxVendorExtensions;
            }
        }

        public override string BitmapSource
        {
            get
            {
                return "Resources/" + GetImageSource(m_DxVendor, m_DxRenderer);
            }
        }
    }

    /// <summary>
    /// OpenGL device for one context type, chosen by myIndex from Contexts.
    /// </summary>
    public class glDevice : gvBaseDevice
    {
        /// <summary>
        /// Set by ReadPixelFormats.
        /// </summary>
        public bool IsValid;
        public ObservableCollection<openglex.gvPixelFormat> myPixelFormats;

        public openglex.gvRenderingTest myRenderingTestContext
        {
            get
            {
                return myOwner.myRenderingTestGL;
            }
        }

        public ObservableCollection<openglex.gvTreeViewItem> myTree
        {
            get
            {
                if (myMainTreeDocument == null)
                {
                    return null;
                }
                // Same compliance-subtree flattening as dxDevice.myTree, with null before any tree
                // is read and an empty collection when no compliance item exists.
                XmlNode node = myMainTreeDocument.SelectSingleNode("//item[@text_id=\"" + Ids.IDS_COMPLIANCE.ToString() + "\"]");
                if (node != null)
                {
                    XmlDocument doc = new XmlDocument();
                    XmlNode newNode = doc.ImportNode(node, true);
                    doc.AppendChild(newNode);
                    return ConvertNodeListToTreeView(doc.SelectNodes("//item"));
                }
                else 
                {
                    Console.WriteLine("No compliance field");
                }
                return new ObservableCollection<openglex.gvTreeViewItem>();
            }
        }

        public string myReport
        {
            get 
            {
                return m_Report;
            }
        }

        public override string BitmapSource
        {
            get
            {
                return "Resources/" + GetImageSource(m_GLVendor, m_GLRenderer);
            }
        }

        public glDevice(int index)
        {
        }

        public override string ToString()
        {
            return m_GLRenderer;
        }

        public ObservableCollection<openglex.gvPixelFormat> PixelFormats
        {
            get
            {
                return this.myPixelFormats;
            }
        }

        public string m_AdapterRAM
        {
            get
            {
                return GetDocMainValue(Ids.IDS_MEMORY);
            }
        }

        public static string[] Contexts
        {
            get
            {
                string[] tests = { "No Acceleration", "Core Profile 2.0", "Forward Context 3.0" };
                string[] prod = { "No Acceleration", "Core Profile 2.0", "Forward Context 3.0", "Forward Context 3.1", "Forward Context 3.2", "Forward Context 3.3", "Forward Context 4.0", "Forward Context 4.1", "Forward Context 4.2", "Forward Context 4.3", "Forward Context 4.4", "Forward Context 4.5", "Forward Context 4.6" };
                // FastBoot limits the list to its first three entries. myIndex selects an entry,
                // so it must be below the length of the list in use: 3 or 13.
                return openglex.TestUnit.FastBoot ? tests : prod;
            }
        }
        public string m_Context
        {
            get
            {
                return Contexts[myIndex];
            }
        }

        public string m_GLRenderer
        {
            get
            {
                return GetStringFromIndex(Ids.IDS_RENDERERS);
            }
        }

        public string m_GLVendor
        {
            get
            {
                return GetStringFromIndex(Ids.IDS_VENDORS);
            }
        }

        public string m_GLVersion
        {
            get
            {
                return GetStringFromIndex(Ids.IDS_VERSIONS);
            }
        }

        public string m_Monitor
        {
            get
            {
                return GetDocMainText(Ids.IDS_MONITOR);
            }
        }

        public string m_DesktopMode
        {
            get
            {
                // Item 284 is looked up directly. Trim drops surrounding whitespace, and a missing
                // item gives an empty string.
                return GetDocMainText(284).Trim();
            }
        }

        public string m_GLSLVersion
        {
            get
            {
                return GetStringFromIndex(Ids.IDS_GLSLVER);
            }
        }

        public string m_GLESVersion
        {
            get
            {
                return GetStringFromIndex(Ids.IDS_GLESVER);
            }
        }

        public string m_GLCoreVersion
        {
            get
            {
                // Returns "N/A" when the main tree has no compliance item. Otherwise the version
                // text is cut to major.minor: "4.6.0 Build" splits into "4", "6" and "0 Build" and
                // gives "4.6". The text must contain at least one dot.
                XmlNode node = myMainTreeDocument.SelectSingleNode("//item[@text_id=\"" + Ids.IDS_COMPLIANCE.ToString() + "\"]");
                if (node != null)
                {
                    string[] parts = GetStringFromIndex(Ids.IDS_VERSIONS).Split('.');
                    return parts[0] + '.' + parts[1];
                }
                return "N/A";
            }
        }

        public string m_Report
        {
            get 
            {
                return Marshal.PtrToStringAnsi(openglex.Win32.oevClientGetGLReport(myIndex));
            }
        }

        public string m_LatestDriverUrl
        {
            get 
            {
                string[,] names = 
                            { 
            { "3Dfx Interactive Inc.", "" },
            { "3Dlabs", "http://www.3dlabs.com/content/Legacy/drivers/driverSelect.asp" },
            { "ATI Technologies Inc.", "http://ati.amd.com/support/driver.html" },          // amd
            { "ATI", "http://ati.amd.com/support/driver.html" },
            { "Brian Paul", "http://www.mesa3d.org/" },
            { "Diamond Multimedia", "http://ati.amd.com/support/driver.html" },
            { "Imagination Technologies", "http://www.imgtec.com/Downloads/index.asp" },          // imagine
            { "Intel", "http://downloadcenter.intel.com/" },          // intel
            { "Intergraph Corporation", "http://www.intergraph.com/" }, 
            { "Matrox", "http://www.matrox.com/graphics/en/corpo/support/drivers/home.php" },          // Matrox
            { "Mesa project: www.mesa3d.org", "" },
            { "METABYTE/WICKED3D", "" },
            { "Microsoft Corporation", "http://windowsupdate.microsoft.com" },          // Microsoft
            { "Microsoft", "http://windowsupdate.microsoft.com" },          // Microsoft
            { "NVIDIA Corporation", "http://www.nvidia.com/Download/index.aspx?lang=en-us" },          // NVIDIA
            { "S3 Graphics, Incorporated", "http://www.s3graphics.com/en/resources/drivers/index.jsp" },
            { "S3 Incorporated", "http://www.s3graphics.com/en/resources/drivers/index.jsp" },
            { "S3", "http://www.s3graphics.com/en/resources/drivers/index.jsp" },
            { "SciTech Software, Inc.", "" },
            { "SGI", "" },
            { "SiS", "http://www.sis.com/download/agreement.php?url=/download/" },
            { "Trident", "" },
            { "Tungsten Graphics, Inc", "" },          //Tungsten Graphics
            { "XGI", "http://www.xgitech.com/sd/sd_download.asp" },
            { null, null }
                            };
                // Uses the same first-substring-match scheme as GetImageSource, but against the GL
                // vendor text. An empty string means a listed vendor without an entry, while null
                // means no row matched, which includes an empty vendor text. Where one key is part
                // of another, the longer key is listed first.
                int index = 0;
                string key = GetStringFromIndex(Ids.IDS_VENDORS);
                for (; names[index, 0] != null; index++)
                {
                    if (key.Contains(names[index, 0]))
                    {
                        return names[index, 1];
                    }
                }
                return null;
            }
        }

        public override string Header
        {
            get 
            {
                // Example: renderer "R" with myIndex 1 gives "R (Core Profile 2.0)".
                return m_GLRenderer + " (" + m_Context + ")";
            }
        }

        /// <summary>
        /// Reads no tree: myMainTreeDocument stays null until ReadPixelFormats runs, so that call
        /// has to come first.
        /// </summary>
        public glDevice(openglex.Viewer owner, int glContextIndex)
        {
            myIndex = glContextIndex;
            myOwner = owner;
        }

        public void ReadPixelFormats()
        {
            // Loads both trees for this context first, then builds one gvPixelFormat per p element
            // anywhere in the pixel-format XML.
            ReadTreeView(myIndex);
            XmlDocument doc = new XmlDocument();
            string xml = myOwner.ClientGetPixelFormats(myIndex);
            try
            {
                doc.LoadXml(xml);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            myPixelFormats = new ObservableCollection<openglex.gvPixelFormat>();
            foreach (XmlNode pf in doc.SelectNodes("//p"))
            {
                myPixelFormats.Add(new openglex.gvPixelFormat(myOwner, pf));
            }
            // A parse failure is logged and leaves the list empty, and IsValid becomes true either
            // way.
            IsValid = true;
        }

        public override void SaveReport(string path)
        {
            openglex.Win32.oevSaveGLReport(path, myIndex);
        }

        public bool IsCoreProfile 
        {
            get 
            {
                // Index 0 is the "No Acceleration" entry of Contexts; every later entry counts as
                // core.
                return myIndex >= 1;
            }
        }
    }

}
