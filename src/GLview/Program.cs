/*
 * Prints reports for the last context index. The Viewer and the gl device are built on that index,
 * and the gl device reads its pixel formats first. Print then writes the gl, vk and dx devices in
 * turn, each as its header, two tree outlines and a blank line.
 */
using System;

namespace GLview
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int index = openglex.gvDevice.Contexts.Length - 1;
            openglex.Viewer viewer = new openglex.Viewer(index);

            glDevice gl = new glDevice(viewer, index);
            gl.ReadPixelFormats();
            Print(gl);
            Print(new vkDevice(viewer, 0));
            Print(new dxDevice(viewer, 0));
        }

        static void Print(gvBaseDevice device)
        {
            Export.XmlTreeTextExporter exporter = new Export.XmlTreeTextExporter();
            Console.WriteLine(device.Header);
            Console.Write(exporter.OutlineText(device, device.myMainTreeDocument));
            Console.Write(exporter.OutlineText(device, device.myExtensionsOrFeaturesTreeDocument));
            Console.WriteLine();
        }
    }
}
