/*
 * Declares the native library's entry points and the objects that present one rendering context,
 * one display mode and one vendor. A gvDevice is tied to one context index: its constructor asks
 * the owner for two XML trees for that index, and most of its properties find an item by its
 * numeric text_id attribute and read that item's text or value. The vendor-keyed properties scan
 * fixed two-column tables from the top and stop at the first row whose key occurs in the vendor
 * string. Display modes wrap one XML node, and vendors ask their owning database for an icon.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace openglex
{
    /// <summary>
    /// Every import uses the C calling convention and default string marshalling. The IntPtr
    /// results are raw native pointers that callers must convert themselves.
    /// </summary>
    public class Win32
    {
        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevClientInitializeStage1();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevClientInitializeStage2();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevClientInitializeStage3();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevClientInitializeStage4();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevClientRelease();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevClientScan(int index, int ret);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevInitWad(string szXml);

        /// <summary>
        /// BinaryDatabase.Load calls this with the same path before its own reader parses that
        /// file.
        /// </summary>
        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevClientLoadBinary(string szPath);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevSetDriverVersion(string szVersion, uint uTotalRAM);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevClientSaveDatabase(string szFile);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetMainTree(int i);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetCapsAndExtTree(int i);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetMonitorList();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetDisplayModeList(string szDevice);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetPixelFormats(int i);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetReportTests(int renderer);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int gvGetVendorImageIcon(string szVendor);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int gvGetExtImageIcon(string vendor);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr gvGetVendorLink(string vendor);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetGLReport(int renderer);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetVkReport(int renderer);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetDXReport(int renderer);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetDXVendorTree();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetUpdateReport();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr gvGetVendorFromExtension(string vendor);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevGetRenderingTests(string api);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr gvCreateExtensionLinkExt(string i_ext, int i_db);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void oevRunRenderingTests(string szRequest);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevGetGLReportName(string szPath, int i_db);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr gvExtension_GetShortName(string value);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevGetVkReportCount();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevGetVkReportName(string szPath, int i_db);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevGetCpuReportName(string szPath);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevLoadGLReport(string szPath, int slot);

        /// <summary>
        /// gvDevice.SaveReport passes its Index as the slot.
        /// </summary>
        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevSaveGLReport(string szPath, int slot);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevSaveVkReport(string szPath, int slot);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevSaveCpuReport(string szPath);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevGetDesktopDepth();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int oevIsType(string szText, int i_db, int i_type);

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr gvReportGetLogFile();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int gvReportHasErrors();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int gvReportSetLogFile();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevClientGetSummaryTree();

        [DllImport("infogl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr oevGetHighestDriver(string renderer);
    }

    public class gvDevice
    {
        /// <summary>
        /// The viewer that supplies both XML trees, the pixel format XML and one image path.
        /// </summary>
        Viewer Owner;

        /// <summary>
        /// text_id values matched against the XML trees. The first three are looked up in the caps
        /// and extensions tree, and the monitor one in the main tree.
        /// </summary>
        private const int IDS_RENDERERS = 357;
        private const int IDS_VENDORS = 358;
        private const int IDS_VERSIONS = 211;
        private const int IDS_MONITOR = 365;

        /// <summary>
        /// Index picks the context: it selects both XML trees, the entry in Contexts and the slot
        /// passed to the native report save.
        /// </summary>
        public int Index;
        /// <summary>
        /// Set to true at the end of construction even when either tree failed to parse.
        /// </summary>
        public bool IsValid;

        public override string ToString()
        {
            return m_GLRenderer;
        }

        /// <summary>
        /// Builds a new collection on every read from freshly fetched XML. Each p element at any
        /// depth becomes one gvPixelFormat, and a failed parse leaves the document empty, so the
        /// collection is empty.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<gvPixelFormat> PixelFormats
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                string xml = Owner.ClientGetPixelFormats(Index);
                try
                {
                    doc.LoadXml(xml);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                System.Collections.ObjectModel.ObservableCollection<gvPixelFormat> p =
                    new System.Collections.ObjectModel.ObservableCollection<gvPixelFormat>();
                foreach (XmlNode fmt in doc.SelectNodes("//p"))
                {
                    p.Add(new gvPixelFormat(Owner, fmt));
                }
                return p;
            }
        }

        /// <summary>
        /// Returns the text attribute of the first item in document order, at any depth of the caps
        /// and extensions tree, whose text_id equals the index. No such item gives an empty string,
        /// while an item without a text attribute throws.
        /// </summary>
        string GetStringFromIndex(int index)
        {
            // The integer is embedded in the XPath literal: index 357 gives
            // //item[@text_id="357"].
            XmlNode item = m_DocExt.SelectSingleNode("//item[@text_id=\"" + index.ToString() + "\"]");
            if (item != null)
            {
                return item.Attributes["text"].Value;
            }
            return "";
        }

        /// <summary>
        /// Runs the same search as GetStringFromIndex, but in the main tree.
        /// </summary>
        public string GetDocMainText(int index)
        {
            XmlNode item = m_DocMain.SelectSingleNode("//item[@text_id=\"" + index.ToString() + "\"]");
            if (item != null)
            {
                return item.Attributes["text"].Value;
            }
            return "";
        }

        /// <summary>
        /// Works like GetDocMainText but returns the value attribute, which the item must carry.
        /// </summary>
        string GetDocMainValue(int index)
        {
            XmlNode item = m_DocMain.SelectSingleNode("//item[@text_id=\"" + index.ToString() + "\"]");
            if (item != null)
            {
                return item.Attributes["value"].Value;
            }
            return "";
        }

        /// <summary>
        /// Maps the vendor string to an image name through the table below.
        /// </summary>
        public string m_ImageSource
        {
            get
            {
                // Rows are checked from top to bottom, and the final null row is the end marker
                // the loop stops on, so new rows must go above it.
                string[,] mapping =
                {
                    {"ATI Technologies Inc.", "ati.png"},
                    {"Jane Sample", "mesa.png"},
                    {"Diamond Multimedia" ,"3dlabs.png"},
                    {"Intel", "intel.png" },
                    {"Intergraph Corporation", "intergraph.png" },
                    {"Imagination Technologies", "imagine.png" },
                    {"Matrox", "matrox.png" },
                    {"Microsoft Corporation",  "gdi.png"},
                    {"Microsoft", "gdi.png" },
                    {"NVIDIA Corporation", "nvidia.png" },
                    {"ATI",  "ati.png"},
                    {"3Dfx Interactive Inc.", "3dfx.png" },
                    {"METABYTE/WICKED3D", "3dfx.png" },
                    {"3Dlabs",  "3dlabs.png"},
                    {"S3",  "s3.png"},
                    {"S3 Graphics, Incorporated", "s3.png" },
                    {"S3 Incorporated", "s3.png" },
                    {"SGI",  "sgi.png"},
                    {"SiS",  "sis.png"},
                    {"Moore Threads", "mthreads.png" },
                    {"Trident",  "trident.png"},
                    {"SciTech Software, Inc.", "scitech.png" },
                    {"Mesa project: www.mesa3d.org",  "mesa.png"},
                    {"Tungsten Graphics, Inc",  "tg.png"},
                    {"XGI",  "xgi.png"},
                    {"Radeon", "radeonpro.png"},
                    {null, null},
                };
                int i = 0;
                string imageSource = null;

                // The first row whose key occurs anywhere in the vendor string wins, so a vendor
                // containing both the row 0 key and the shorter row 10 key takes row 0.
                while (mapping[i, 0] != null)
                {
                    if (m_GLVendor.Contains(mapping[i, 0]))
                    {
                        // Only a row 0 match whose renderer also contains "Pro" asks the owner for
                        // the image. Every other match returns the bare file name from the table.
                        if (i == 0 && m_GLRenderer.Contains("Pro"))
                        {
                            imageSource = Owner.GetImageSource("radeonpro.png");
                            break;
                        }
                        imageSource = mapping[i, 1];
                        break;
                    }
                    i++;
                }

                // Null when no row matches, including when the vendor string is empty.
                return imageSource;
            }
        }

        public string BitmapSource
        {
            get
            {
                // A null image name yields just "Resources/".
                return "Resources/" + m_ImageSource;
            }
        }

        public string m_AdapterRAM
        {
            get
            {
                // Value attribute of the main tree item keyed by GLview.Ids.IDS_MEMORY.
                return GetDocMainValue(GLview.Ids.IDS_MEMORY);
            }
        }

        /// <summary>
        /// Returns the three-entry list when TestUnit.FastBoot is set and the thirteen-entry list
        /// otherwise. Both start with the same three names, so indexes 0 to 2 mean the same in
        /// either list.
        /// </summary>
        public static string[] Contexts
        {
            get
            {
                string[] tests = { "No Acceleration",
                    "Core Profile 2.0",
                    "Forward Context 3.0"
                };
                string[] prod = { "No Acceleration",
                    "Core Profile 2.0",

                    "Forward Context 3.0",
                    "Forward Context 3.1",
                    "Forward Context 3.2",
                    "Forward Context 3.3",
                    "Forward Context 4.0",
                    "Forward Context 4.1",
                    "Forward Context 4.2",
                    "Forward Context 4.3",
                    "Forward Context 4.4",
                    "Forward Context 4.5",
                    "Forward Context 4.6"
                };


                return TestUnit.FastBoot ? tests : prod;

            }
        }

        public string m_Context
        {
            get
            {
                // Throws when Index is past the end of the list Contexts currently returns, for
                // example Index 5 while FastBoot is set.
                return Contexts[Index];
            }
        }

        public string m_GLRenderer
        {
            get
            {
                return GetStringFromIndex(IDS_RENDERERS);
            }
        }

        public string m_GLVendor
        {
            get
            {
                return GetStringFromIndex(IDS_VENDORS);
            }
        }

        public string m_GLVersion
        {
            get
            {
                return GetStringFromIndex(IDS_VERSIONS);
            }
        }

        public string m_Monitor
        {
            get
            {
                return GetDocMainText(IDS_MONITOR);
            }
        }

        public string m_DesktopMode
        {
            get
            {
                // Reads the main tree item with text_id 284 and trims surrounding whitespace.
                return GetDocMainText(284).Trim();
            }
        }



        public string m_VulkanVersion
        {
            get
            {
                // The outer search covers the whole main tree. The inner search starts with .// so
                // it only sees descendants of that section, and either one missing gives "N/A".
                XmlNode item = m_DocMain.SelectSingleNode("//item[@text_id=\"" + GLview.Ids.IDS_VK.ToString() + "\"]");
                if (item != null)
                {
                    XmlNode item2 = item.SelectSingleNode(".//item[@text_id=\"" + GLview.Ids.IDS_VULKAN_VERSION.ToString() + "\"]");
                    if (item2 != null)
                    {
                        return item2.Attributes["text"].Value;
                    }
                }
                return "N/A";
            }
        }

        public string m_GLCoreVersion
        {
            get
            {
                // Only checks that the compliance item exists in the main tree. The version itself
                // comes from the caps and extensions tree.
                XmlNode item = m_DocMain.SelectSingleNode("//item[@text_id=\"" + GLview.Ids.IDS_COMPLIANCE.ToString() + "\"]");
                if (item != null)
                {
                    // Keeps the first two dot-separated parts: "4.6.0 build" gives "4.6". A
                    // version without a dot throws.
                    string[] p = GetStringFromIndex(IDS_VERSIONS).Split('.');
                    return p[0] + "." + p[1];
                }
                return "N/A";
            }
        }

        public string m_DXVersion
        {
            get
            {
                return GetDocMainText(GLview.Ids.IDS_DIRECTX_VERSION);
            }
        }

        public string m_DXSM
        {
            get
            {
                return GetDocMainText(GLview.Ids.IDS_DIRECTX_SHADERMODEL);
            }
        }

        public string m_Report
        {
            get
            {
                string xml = "";
                if (m_DocMain.SelectSingleNode("//item[@text_id=\"" + GLview.Ids.IDS_COMPLIANCE.ToString() + "\"]") != null)
                    return xml.Replace("\\\\line", "\r\n").Replace("\\\\b0", "").Replace("\\\\i0", "").Replace(
                        "\\\\b", "").Replace("\\\\i", "").Replace("\\i0", "");
                return xml;
            }
        }

        /// <summary>
        /// Uses the same first-containing-key scan as m_ImageSource over its own table, without the
        /// renderer check. No match gives null, and several rows map to an empty string.
        /// </summary>
        public string m_LatestDriverUrl
        {
            get
            {
                string[,] mapping = {
                    {"ATI Technologies Inc.", "http://ati.amd.com/support/driver.html"},
                    {"Jane Sample", "http://www.mesa3d.org/"},
                    {"Diamond Multimedia", "http://ati.amd.com/support/driver.html"},
                    {"Intel", "http://downloadcenter.intel.com/"},
                    {"Intergraph Corporation", "http://www.intergraph.com/"},
                    {"Imagination Technologies", "http://www.imgtec.com/Downloads/index.asp"},
                    {"Matrox", "http://www.matrox.com/graphics/en/corpo/support/drivers/home.php"},
                    {"Microsoft Corporation", "http://windowsupdate.microsoft.com"},
                    {"Microsoft", "http://windowsupdate.microsoft.com"},
                    {"NVIDIA Corporation", "http://www.nvidia.com/Download/index.aspx?lang=en-us"},
                    {"ATI",  "http://ati.amd.com/support/driver.html"},
                    {"3Dfx Interactive Inc.", ""},
                    {"METABYTE/WICKED3D", ""},
                    {"3Dlabs",  "http://www.3dlabs.com/content/Legacy/drivers/driverSelect.asp"},
                    {"S3",  "http://www.s3graphics.com/en/resources/drivers/index.jsp"},
                    {"S3 Graphics, Incorporated", "http://www.s3graphics.com/en/resources/drivers/index.jsp"},
                    {"S3 Incorporated", "http://www.s3graphics.com/en/resources/drivers/index.jsp"},
                    {"SGI",  ""},
                    {"SiS",  "http://www.sis.com/download/agreement.php?url=/download/"},
                    {"Trident",  ""},
                    {"SciTech Software, Inc.", ""},
                    {"Mesa project: www.mesa3d.org",  ""},
                    {"Tungsten Graphics, Inc",  ""},
                    {"XGI",  "http://www.xgitech.com/sd/sd_download.asp"},
                    {null, null},
                };
                int i = 0;
                string latestDriverUrl = null;
                // Vendor text from the caps and extensions tree. An empty string matches no row.
                string s = GetStringFromIndex(IDS_VENDORS);

                while (mapping[i, 0] != null)
                {
                    if (s.Contains(mapping[i, 0]))
                    {
                        latestDriverUrl = mapping[i, 1];
                        break;
                    }
                    i++;
                }

                return latestDriverUrl;
            }
        }

        /// <summary>
        /// Main tree and caps-and-extensions tree for Index. Each stays an empty document when its
        /// XML fails to parse, so the text_id lookups then return empty strings or "N/A".
        /// </summary>
        private XmlDocument m_DocMain;
        private XmlDocument m_DocExt;

        public string Header
        {
            get
            {
                // For Index 1, a renderer named R reads "R (Core Profile 2.0)" with either context
                // list.
                return m_GLRenderer + " (" + m_Context + ")";
            }
        }

        public gvDevice(Viewer owner, int SelectedIndex, bool bFast)
        {
            Index = SelectedIndex;
            Owner = owner;

            // The two rendering tests receive this object before its trees are loaded.
            RenderingTestGL = new gvRenderingTest(owner, this, "OpenGL");
            RenderingTestVk = new gvRenderingTest(owner, this, "Vulkan");

            m_DocMain = new XmlDocument();
            string xml = Owner.ClientGetMainTree(SelectedIndex);
            // Parse failures are only written to the console and leave the matching tree empty.
            try
            {
                m_DocMain.LoadXml(xml);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            m_DocExt = new XmlDocument();
            xml = Owner.ClientGetCapsAndExtTree(SelectedIndex);
            try
            {
                m_DocExt.LoadXml(xml);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            IsValid = true;
        }

        public void SaveReport(string path)
        {
            // Passes Index as the native slot number, so the saved report belongs to the context
            // this object was built for.
            Win32.oevSaveGLReport(path, Index);
        }

        public bool IsCoreProfile
        {
            get
            {
                // Index 0 is "No Acceleration" in both context lists, so every higher index counts
                // as core profile.
                return Index >= 1;
            }
        }

        public gvRenderingTest RenderingTestGL { get; set; }
        public gvRenderingTest RenderingTestVk { get; set; }
    }

    /// <summary>
    /// One display mode taken from an XML node. Each property is a string attribute read through
    /// ReadAttr by name.
    /// </summary>
    public class gvDisplayMode : gvNodal
    {
        public int Index { get; set; }

        public override string ToString()
        {
            return Header;
        }

        public gvDisplayMode(XmlNode node, int index)
        {
            // Node is the inherited field that the attribute properties read.
            Node = node;
            Index = index;
        }

        public string dmPelsWidth
        {
            get
            {
                return ReadAttr("dmPelsWidth");
            }
        }

        public string dmPelsHeight
        {
            get
            {
                return ReadAttr("dmPelsHeight");
            }
        }

        public string dmBitsPerPixel
        {
            get
            {
                return ReadAttr("dmBitsPerPixel");
            }
        }

        public string dmDisplayFrequency
        {
            get
            {
                return ReadAttr("dmDisplayFrequency");
            }
        }

        public string Header
        {
            get
            {
                // Joins the four attributes, for example "1920 x 1080 pixels, 32 bits, 60 Hz".
                return dmPelsWidth + " x " + dmPelsHeight + " pixels, " + dmBitsPerPixel + " bits" +
                ", " + dmDisplayFrequency + " Hz";
            }
        }
    }

    /// <summary>
    /// Base for database entries: ties each entry to its owning gvDatabase and requires a settable
    /// name.
    /// </summary>
    public abstract class gvDatabaseItem : gvNodal
    {
        public gvDatabase Owner;
        public abstract string name { get; set; }
    }

    public class gvOs
    {
        public string name { get; set; }
        public string ImageSource { get; set; }
    }

    /// <summary>
    /// A vendor entry whose image comes from the owner's icon index for its name.
    /// </summary>
    public class gvVendor : gvDatabaseItem
    {
        string _name;
        public override string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public gvVendor(gvDatabase owner, string name)
        {
            Owner = owner;
            this.name = name;
        }

        public int ImageIndex
        {
            get
            {
                // Passes null as the second argument, and ImageSource builds its path from the
                // result.
                return Owner.GetVendorImageIcon(name, null);
            }
        }

        public string ImageSource
        {
            get
            {
                // Icon index 3 gives "Resources/icn_3.png".
                return "Resources/icn_" + ImageIndex.ToString() + ".png";
            }
        }
    }
}
