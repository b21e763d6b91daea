/*
 * Checks how XmlTreeTextExporter turns device trees into text. Each node is one line that opens
 * with a bullet and is indented two spaces per level. A valued node reads as label, colon, value;
 * a group count or a value shown beside its label sits in parentheses; supported and unsupported
 * items end with a check mark or a cross.
 */
using GLview;
using GLview.Export;
using openglex;
using Xunit;

public class OutlineTests
{
    [Fact]
    public void FormatsEachNodeKind()
    {
        Viewer viewer = new Viewer(12);
        glDevice gl = new glDevice(viewer, 12);
        gl.ReadPixelFormats();
        XmlTreeTextExporter exporter = new XmlTreeTextExporter();

        // The gl features tree lists plain values first, then the extensions group with its count,
        // 3, and one indented line per extension.
        Assert.Equal(
            "• Renderer: NVIDIA GeForce RTX 3060/PCIe/SSE2\n" +
            "• Vendor: NVIDIA Corporation\n" +
            "• Version: 4.6.0 NVIDIA 560.94\n" +
            "• Shading language version: 4.60 NVIDIA\n" +
            "• OpenGL ES version: OpenGL ES 3.2 NVIDIA 560.94\n" +
            "• Max texture size: 32768\n" +
            "• Max viewport dimensions: 32768 x 32768\n" +
            "• Max compute work group count: 2147483647, 65535, 65535\n" +
            "• Stereo buffers: 0\n" +
            "• Max texture anisotropy: 16.0\n" +
            "• Aliased line width range: 1.0 - 10.0\n" +
            "• Extensions (3)\n" +
            "  • GL_ARB_bindless_texture ✓\n" +
            "  • GL_EXT_texture_filter_anisotropic ✓\n" +
            "  • GL_NV_mesh_shader ✓\n",
            exporter.OutlineText(gl, gl.myExtensionsOrFeaturesTreeDocument));
        // Only the start of the main tree is pinned, including the trailing space on the desktop
        // mode line.
        Assert.StartsWith("• Monitor: Generic PnP Monitor\n• Desktop mode: 1920 x 1080 x 32 bits, 144 Hz \n• Adapter RAM (12288 MB)\n• OpenGL 1.1 ✓\n",
            exporter.OutlineText(gl, gl.myMainTreeDocument));

        vkDevice vk = new vkDevice(viewer, 0);
        string vkText = exporter.OutlineText(vk, vk.myExtensionsOrFeaturesTreeDocument);
        Assert.Contains("• Device Name: NVIDIA GeForce RTX 3060\n", vkText);
        Assert.EndsWith("• VK_KHR_ray_tracing_pipeline ✓\n• VK_AMD_shader_info ✗\n", vkText);

        dxDevice dx = new dxDevice(viewer, 0);
        // The dx features tree holds just two lines, while its main tree nests the Compliance
        // items four spaces deep.
        Assert.Equal("• Feature level (12_2)\n• Max texture size: 16384\n", exporter.OutlineText(dx, dx.myExtensionsOrFeaturesTreeDocument));
        Assert.Contains("  • Vendor ID: 4318\n  • DirectX version: 12.0\n  • Shader model: 6.7\n  • Compliance\n    • Compute shaders ✓\n",
            exporter.OutlineText(dx, dx.myMainTreeDocument));
    }
}
