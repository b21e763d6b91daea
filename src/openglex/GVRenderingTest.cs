/*
 * Holds the settings of one rendering-test run for a single device and graphics API and turns them
 * into the XML request the owner runs. The constructor fills the choice lists, fetches the API's
 * test names from the owner, filters them by the device's profile index and then sets defaults.
 * Payload serialises the current settings and packs the on/off switches into a bit mask. After a
 * run, OnRunCompleted marks the object as run and raises a change for Results, which re-reads the
 * report from the owner on every read. SaveResults appends those rows to a CSV file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using System.IO;


namespace openglex
{
    public class gvRenderingTest : INotifyPropertyChanged
    {

        private Viewer Owner;

        /// <summary>
        /// Bit flags combined into the option element of Payload. Each is a distinct power of two,
        /// so they can be OR-ed: FS (0x800) plus VSYNC (0x1000) gives 0x1800, written as 6144.
        /// </summary>
        public const int WGLDIAG_OPTION_ANISO = 0x00000001;
        public const int WGLDIAG_OPTION_MULTISAMPLE = 0x00000002;
        public const int WGLDIAG_OPTION_PBUFFER = 0x00000004;
        public const int WGLDIAG_OPTION_MULTISAMPLEHINT = 0x00000008;
        public const int WGLDIAG_OPTION_LODBIAS = 0x00000010;
        public const int WGLDIAG_OPTION_FOG = 0x00000020;
        public const int WGLDIAG_OPTION_FBO = 0x00000040;
        public const int WGLDIAG_OPTION_ARGB = 0x00000080;
        public const int WGLDIAG_OPTION_FB_FLOAT32 = 0x00000100;
        public const int WGLDIAG_OPTION_CLIP_PLANE = 0x00000400;
        public const int WGLDIAG_OPTION_FS = 0x00000800;
        public const int WGLDIAG_OPTION_VSYNC = 0x00001000;
        public const int WGLDIAG_OPTION_TRANSPARENCY = 0x00002000;
        public const int WGLDIAG_OPTION_MIPMAP = 0x00004000;
        public const int WGLDIAG_OPTION_RETINADISPLAY = 0x00008000;
        public const int WGLDIAG_OPTION_MPENGINE = 0x00010000;
        public const int WGLDIAG_OPTION_INSTANCING = 0x00020000;
        public const int WGLDIAG_OPTION_VBUM = 0x00040000;
        public const int WGLDIAG_OPTION_FS_EX = 0x00080000;
        public const int WGLDIAG_OPTION_DEBUG = 0x00100000;

        private gvDevice Device;
        private string Api;

        /// <summary>
        /// Device index 2 and above counts as a core profile. The constructor uses the same
        /// threshold to keep only tests with major version 3 or higher.
        /// </summary>
        public bool IsCoreProfile
        {
            get
            {
                return Device.Index >= 2;
            }
        }

        /// <summary>
        /// Builds a fresh document on every read and writes it to the console as well as returning
        /// it. Child elements are appended in a fixed order: renderer, option, anisotropy,
        /// multisample, texturelod, pixelformat, fbenable, duration, scene, fbformat, displaymode,
        /// width, height, test.
        /// </summary>
        public string Payload
        {
            get
            {
                XmlDocument doc = new XmlDocument();

                XmlElement root = doc.CreateElement("root");
                XmlElement optEl = doc.CreateElement("option");
                XmlElement anisoEl = doc.CreateElement("anisotropy");
                XmlElement multisampleEl = doc.CreateElement("multisample");
                XmlElement textureLodEl = doc.CreateElement("texturelod");
                XmlElement renderer = doc.CreateElement("renderer");
                XmlElement pixelFormat = doc.CreateElement("pixelformat");
                XmlElement fbEnableEl = doc.CreateElement("fbenable");
                XmlElement sceneEl = doc.CreateElement("scene");
                XmlElement fbFormatEl = doc.CreateElement("fbformat");
                XmlElement durationEl = doc.CreateElement("duration");
                XmlElement dispModeElem = doc.CreateElement("displaymode");
                XmlElement width = doc.CreateElement("width");
                XmlElement height = doc.CreateElement("height");

                // The mask starts at zero, so the clearing branches below leave it unchanged and
                // only the set branches add bits.
                int val = 0;
                // Full screen is requested only when a display mode is also selected, and then its
                // width and height are sent. Otherwise the window case sends 1920 by 1080 with no
                // FS bit, even if IsFullScreen is true.
                if (IsFullScreen && SelectedDisplayMode != null)
                {
                    // fullscreen must have a valid display mode selected
                    val |= WGLDIAG_OPTION_FS;
                    width.InnerText = SelectedDisplayMode.dmPelsWidth;
                    height.InnerText = SelectedDisplayMode.dmPelsHeight;
                }
                else
                {
                    val &= ~WGLDIAG_OPTION_FS;
                    width.InnerText = "1920";   // use a default window size
                    height.InnerText = "1080";
                }
                if (IsVSync)
                {
                    val |= WGLDIAG_OPTION_VSYNC;
                }
                else
                {
                    val &= ~WGLDIAG_OPTION_VSYNC;
                }
                if (UseTransparency)
                {
                    val |= WGLDIAG_OPTION_TRANSPARENCY;
                }
                else
                {
                    val &= ~WGLDIAG_OPTION_TRANSPARENCY;
                }
                
                // Only OpenGL sends the clip-plane and VBUM bits and uses the device index as
                // renderer. Vulkan sends renderer 13 and may add FS_EX. Any other API leaves
                // renderer empty and adds no API-specific bits.
                if (Api == "OpenGL")
                {
                    if (UseUserClipPlane)
                    {
                        val |= WGLDIAG_OPTION_CLIP_PLANE;
                    }
                    else
                    {
                        val &= ~WGLDIAG_OPTION_CLIP_PLANE;
                    }
                    if (UseBindlessGraphics)
                    {
                        val |= WGLDIAG_OPTION_VBUM;
                    }
                    else
                    {
                        val &= ~WGLDIAG_OPTION_VBUM;
                    }
                    renderer.InnerText = Device.Index.ToString();
                }
                else if (Api == "Vulkan")
                {
                    renderer.InnerText = "13";
                    if (IsExclusiveFs)
                    {
                        val |= WGLDIAG_OPTION_FS_EX;
                    }
                }

                if (IsDebug)
                {
                    val |= WGLDIAG_OPTION_DEBUG;
                }

                optEl.InnerText = val.ToString();
                // Integers and enums are written with ToString, so the framebuffer choices go out
                // as their enum names, such as Default or sRGB.
                anisoEl.InnerText = anisotropy.ToString();
                multisampleEl.InnerText = multisample.ToString();
                textureLodEl.InnerText = textureLod.ToString();
                pixelFormat.InnerText = SelectedPixelFormat == null ? "" : SelectedPixelFormat.ToString();
                fbEnableEl.InnerText = fbEnable.ToString();
                fbFormatEl.InnerText = fbFormat.ToString();
                durationEl.InnerText = "6"; // seconds
                // Index is the mode's position in the monitor's list; an empty element means no
                // mode is selected.
                dispModeElem.InnerText = SelectedDisplayMode == null ? "" : SelectedDisplayMode.Index.ToString();
                // Scenes map to 0 through 3 in SceneList order, and scene stays empty for any
                // other value.
                if (SelectedScene == TEST_SCENE.Cube)
                {
                    sceneEl.InnerText = "0";
                }
                if (SelectedScene == TEST_SCENE.Multiple_Cubes)
                {
                    sceneEl.InnerText = "1";
                }
                if (SelectedScene == TEST_SCENE.Iron_Fist_Boxing_King)
                {
                    sceneEl.InnerText = "2";
                }
                if (SelectedScene == TEST_SCENE.Iron_Fist_Boxing_Kings)
                {
                    sceneEl.InnerText = "3";
                }
                XmlElement testEl = doc.CreateElement("test");
                // With TestAll, the names are joined by semicolons: each is prefixed with ";" and
                // the first character is then cut. So ["2.0.a", "3.3.b"] becomes ";2.0.a;3.3.b"
                // and then "2.0.a;3.3.b", and an empty list gives empty text. Without TestAll,
                // only SelectedTest is sent.
                if (!TestAll)
                {
                    testEl.InnerText = SelectedTest;
                }
                else
                {
                    foreach (string test in TestList)
                    {
                        testEl.InnerText = testEl.InnerText + ";" + test;
                    }
                    if (testEl.InnerText.Length > 0)
                        testEl.InnerText = testEl.InnerText.Substring(1);
                }
                root.AppendChild(renderer);
                root.AppendChild(optEl);
                root.AppendChild(anisoEl);
                root.AppendChild(multisampleEl);
                root.AppendChild(textureLodEl);
                root.AppendChild(pixelFormat);
                root.AppendChild(fbEnableEl);
                root.AppendChild(durationEl);
                root.AppendChild(sceneEl);
                root.AppendChild(fbFormatEl);
                root.AppendChild(dispModeElem);
                root.AppendChild(width);
                root.AppendChild(height);
                root.AppendChild(testEl);
                doc.AppendChild(root);

                Console.WriteLine(doc.InnerXml);
                return doc.InnerXml;
            }
        }

        public bool TestAll { get; set; } = true;

        public gvRenderingTest(Viewer viewer, gvDevice device, string api)
        {
            Owner = viewer;
            Device = device;
            Api = api;


            SceneList = new ObservableCollection<TEST_SCENE>();
            SceneList.Add(TEST_SCENE.Cube);
            SceneList.Add(TEST_SCENE.Multiple_Cubes);
            SceneList.Add(TEST_SCENE.Iron_Fist_Boxing_King);
            SceneList.Add(TEST_SCENE.Iron_Fist_Boxing_Kings);

            FramebufferFormats = new ObservableCollection<TEST_FRAMEBUFFER_FORMAT>();
            FramebufferFormats.Add(TEST_FRAMEBUFFER_FORMAT.Linear);
            FramebufferFormats.Add(TEST_FRAMEBUFFER_FORMAT.sRGB);
            FramebufferFormats.Add(TEST_FRAMEBUFFER_FORMAT.HDR);

            FramebufferAPIs = new ObservableCollection<TEST_FRAMEBUFFER_API>();
            FramebufferAPIs.Add(TEST_FRAMEBUFFER_API.Default);
            FramebufferAPIs.Add(TEST_FRAMEBUFFER_API.FrameBufferObject);
            FramebufferAPIs.Add(TEST_FRAMEBUFFER_API.PixelBuffer);


            AnisotropicLevels = new ObservableCollection<int>();
            // LODBIAS (0x10, that is 16) serves as the bound here, so each of these three lists
            // holds 0 through 15.
            for (int i = 0; i < WGLDIAG_OPTION_LODBIAS; ++i)
            {
                AnisotropicLevels.Add(i);
            }

            TextureLodBiases = new ObservableCollection<int>();
            for (int i = 0; i < WGLDIAG_OPTION_LODBIAS; ++i)
            {
                TextureLodBiases.Add(i);
            }

            MultisampleList = new ObservableCollection<int>();
            for (int i = 0; i < WGLDIAG_OPTION_LODBIAS; ++i)
            {
                MultisampleList.Add(i);
            }

            SelectedScene = TEST_SCENE.Cube;

            // build test list
            XmlDocument doc = new XmlDocument();
            // If the returned text does not parse, the error is only logged and doc stays empty,
            // so TestList ends up empty and no test gets selected.
            string tests = Owner.GetRenderingTests(api);
            try
            {
                doc.LoadXml(tests);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            TestList = new List<string>();
            foreach (XmlNode test in doc.SelectNodes("test/t"))
            {
                string t = test.Attributes["name"].Value;

                // A name must have at least two dot-separated parts or it is dropped. For OpenGL
                // the first two parts are parsed as major and minor, and a non-numeric part makes
                // int.Parse throw out of the constructor.
                string[] parts = t.Split('.');
                if (parts.Length >= 2)
                {
                    // filter by openglprofile
                    if (Api == "OpenGL")
                    {
                        int major = int.Parse(parts[0]);
                        int minor = int.Parse(parts[1]);
                        // Index 0 keeps a test only if its major or minor is 1, so "1.5.x" and
                        // "2.1.x" stay and "2.0.x" goes. Then index 0 or 1 drops any major of 3
                        // and above, and index 2 or higher drops any major below 3, so "3.2.x" is
                        // kept only from index 2 upward. Other APIs keep every name without
                        // parsing it.
                        if ((Device.Index == 0) && ((minor != 1 && major != 1)))
                        {
                            continue;
                        }
                        if ((Device.Index <= 1) && (major >= 3))
                        {
                            continue;
                        }
                        else if (Device.Index >= 2 && (major < 3))
                        {
                            continue;
                        }
                    }
                    TestList.Add(t);
                }
            }
            IsFullScreen = true;
            IsVSync = false;
            UseFog = false;
            TestAll = true;
            UseTransparency = false;
            UseUserClipPlane = false;
            UseQuincunx = false;
            UseBindlessGraphics = false;
            // SelectedMonitor must be set before DisplayModes is read, since DisplayModes comes
            // from the selected monitor; with no monitor the list is empty and no mode is chosen.
            // The last mode in the list becomes the default.
            if (Monitors.Count > 0)
                SelectedMonitor = Monitors[0];
            if (DisplayModes.Count > 0)
                SelectedDisplayMode = DisplayModes[DisplayModes.Count - 1];
            if (TestList.Count > 0)
                SelectedTest = TestList[0];

            anisotropy = 0;
            multisample = 0;
            textureLod = 0;
            // renderer is the value Results passes to the owner, and it is separate from the
            // device index that Payload writes.
            renderer = 0;
            if (PixelFormats.Count > 0)
                SelectedPixelFormat = PixelFormats[0];
            fbEnable = TEST_FRAMEBUFFER_API.Default;
            SelectedScene = TEST_SCENE.Cube;
            fbFormat = TEST_FRAMEBUFFER_FORMAT.sRGB;
        }

        public List<string> TestList { get; }
        public List<gvMonitor> Monitors { get { return Owner.Monitors; } }
        public ObservableCollection<gvDisplayMode> DisplayModes
        {
            get
            {
                // With no monitor, each read returns a new empty collection rather than a shared
                // one.
                if (SelectedMonitor != null)
                    return SelectedMonitor.DisplayModes;
                return new ObservableCollection<gvDisplayMode>();

            }
        }
        public ObservableCollection<gvPixelFormat> PixelFormats
        {
            get
            {
                if (Device != null)
                    return Device.PixelFormats;
                return new ObservableCollection<gvPixelFormat>();
            }
        }
        public ObservableCollection<TEST_SCENE> SceneList { get; set; }
        public ObservableCollection<TEST_FRAMEBUFFER_FORMAT> FramebufferFormats { get; set; }
        public ObservableCollection<TEST_FRAMEBUFFER_API> FramebufferAPIs { get; set; }

        public ObservableCollection<int> AnisotropicLevels { get; set; }
        public ObservableCollection<int> TextureLodBiases { get; set; }
        public ObservableCollection<int> MultisampleList { get; set; }
        /// <summary>
        /// Returns null until OnRunCompleted has set HasRan. Each read asks the owner for the
        /// report again, parses every test element anywhere in it and builds new parameter objects,
        /// so callers should keep the result rather than re-read it in a loop.
        /// </summary>
        public ObservableCollection<gvRenderingTestParameter> Results
        {
            get
            {
                if (!HasRan)
                    return null;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Owner.ClientGetReportTest(renderer));
                ObservableCollection<gvRenderingTestParameter> p = new ObservableCollection<gvRenderingTestParameter>();
                foreach (XmlNode node in doc.SelectNodes("//test"))
                {
                    p.Add(new gvRenderingTestParameter(this, node));
                }
                return p;
            }
        }

        /// <summary>
        /// Opens the file in append mode and writes the header only when the file is empty, so
        /// repeated saves add rows under one header. Results must be non-null, that is, this must
        /// be called after OnRunCompleted, or the loop throws. Values are joined with plain commas
        /// and no quoting, so a comma inside a value shifts later columns. The date is UTC in the
        /// current culture's format.
        /// </summary>
        public void SaveResults(string FileName)
        {
            string Build = Owner.BuildDetails;
            string Date = DateTime.UtcNow.ToString();

            using (StreamWriter stream = new StreamWriter(File.Open(FileName, FileMode.Append)))
            {
                if (stream.BaseStream.Length == 0)
                    stream.WriteLine("Date, Version, Build, Renderer, Name, Result, Scene, Display");
                foreach (var test in Results)
                {
                    stream.WriteLine(Date + "," + test.version + "," + Build + "," + test.renderer + "," + test.name + "," + test.result + "," + test.scene + "," + test.display);
                }
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only Results raises a change notification; the other properties are plain
        /// auto-properties, so a bound view does not see them change.
        /// </summary>
        public void OnRunCompleted()
        {
            HasRan = true;
            RaisePropertyChanged("Results");
        }

        public bool IsFullScreen { get; set; }
        public bool IsVSync { get; set; }
        public bool UseFog { get; set; }
        public bool UseTransparency { get; set; }
        public bool IsExclusiveFs { get; set; }
        public bool IsDebug { get; set; }
        public bool UseUserClipPlane { get; set; }
        public bool UseQuincunx { get; set; }
        public bool UseBindlessGraphics { get; set; }
        public gvDisplayMode SelectedDisplayMode { get; set; }
        public string SelectedTest { get; set; }
        public int anisotropy { get; set; }
        public int multisample { get; set; }
        public int textureLod { get; set; }
        public int renderer { get; set; }
        /// <summary>
        /// Set only by OnRunCompleted, and it gates Results.
        /// </summary>
        public bool HasRan;
        public int option;
        public gvMonitor SelectedMonitor { get; set; }
        public gvPixelFormat SelectedPixelFormat { get; set; }
        public TEST_FRAMEBUFFER_API fbEnable { get; set; }
        public TEST_SCENE SelectedScene { get; set; }
        public TEST_FRAMEBUFFER_FORMAT fbFormat { get; set; }

    }
}
