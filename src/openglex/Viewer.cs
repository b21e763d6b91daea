/*
 * Runs the native client setup in four stages and reads the monitor list as XML, wrapping each
 * monitor. It then keeps the rendering tests of a gvDevice built on the given index. The other
 * methods pass an index or a name to a native query and turn the returned ANSI string pointer into
 * a managed string.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace openglex
{
    public class Viewer
    {
        public List<gvMonitor> Monitors { get; set; }
        public gvRenderingTest myRenderingTestGL { get; set; }
        public gvRenderingTest myRenderingTestVk { get; set; }

        public string BuildDetails
        {
            get
            {
                return typeof(Viewer).Assembly.GetName().Version.ToString();
            }
        }

        public Viewer(int index)
        {
            // The stages are called in order, 1 to 4, before the monitor list or any device is
            // read.
            Win32.oevClientInitializeStage1();
            Win32.oevClientInitializeStage2();
            Win32.oevClientInitializeStage3();
            Win32.oevClientInitializeStage4();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Marshal.PtrToStringAnsi(Win32.oevClientGetMonitorList()));
            Monitors = new List<gvMonitor>();
            // //monitor matches monitor elements at any depth, in document order; with none,
            // Monitors stays an empty list.
            foreach (XmlNode monitor in doc.SelectNodes("//monitor"))
            {
                Monitors.Add(new gvMonitor(this, monitor));
            }

            // The device itself is not kept; only its two rendering tests outlive the constructor.
            gvDevice device = new gvDevice(this, index, false);
            myRenderingTestGL = device.RenderingTestGL;
            myRenderingTestVk = device.RenderingTestVk;
        }

        public string GetImageSource(string name)
        {
            return name;
        }

        public string ClientGetMainTree(int i)
        {
            // A zero pointer from the native call gives null here, as in each wrapper below.
            return Marshal.PtrToStringAnsi(Win32.oevClientGetMainTree(i));
        }

        public string ClientGetCapsAndExtTree(int i)
        {
            return Marshal.PtrToStringAnsi(Win32.oevClientGetCapsAndExtTree(i));
        }

        public string ClientGetDisplayModeList(string device)
        {
            return Marshal.PtrToStringAnsi(Win32.oevClientGetDisplayModeList(device));
        }

        public string ClientGetPixelFormats(int i)
        {
            return Marshal.PtrToStringAnsi(Win32.oevClientGetPixelFormats(i));
        }

        public string ClientGetReportTest(int renderer)
        {
            return Marshal.PtrToStringAnsi(Win32.oevClientGetReportTests(renderer));
        }

        public string GetRenderingTests(string api)
        {
            return Marshal.PtrToStringAnsi(Win32.oevGetRenderingTests(api));
        }

        public string ClientGetDXVendorTree()
        {
            return Marshal.PtrToStringAnsi(Win32.oevClientGetDXVendorTree());
        }
    }
}
