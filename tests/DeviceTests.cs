/*
 * Builds a Viewer and each kind of device on context index 12, with the vk and dx devices given 0
 * as their own index. It checks the strings each device reads, that the gl and vk devices reuse
 * the Viewer's rendering test objects, and what SaveReport produces.
 */
using System.IO;
using System.Linq;
using GLview;
using openglex;
using Xunit;

public class DeviceTests
{
    const int Newest = 12;

    [Fact]
    public void GlDeviceReadsTheContext()
    {
        Viewer viewer = new Viewer(Newest);
        glDevice device = new glDevice(viewer, Newest);
        // glDevice gets an explicit ReadPixelFormats call before its formats are checked; gvDevice
        // below lists its two formats without one.
        device.ReadPixelFormats();

        // The header is the renderer string followed by the context kind and the core version,
        // 4.6, in parentheses.
        Assert.Equal("NVIDIA GeForce RTX 3060/PCIe/SSE2 (Forward Context 4.6)", device.Header);
        Assert.Equal("NVIDIA Corporation", device.m_GLVendor);
        Assert.Equal("4.6.0 NVIDIA 560.94", device.m_GLVersion);
        Assert.Equal("4.60 NVIDIA", device.m_GLSLVersion);
        Assert.Equal("OpenGL ES 3.2 NVIDIA 560.94", device.m_GLESVersion);
        Assert.Equal("4.6", device.m_GLCoreVersion);
        Assert.Equal("Generic PnP Monitor", device.m_Monitor);
        Assert.Equal("1920 x 1080 x 32 bits, 144 Hz", device.m_DesktopMode);
        Assert.Equal("12288 MB", device.m_AdapterRAM);
        Assert.Equal("http://www.nvidia.com/Download/index.aspx?lang=en-us", device.m_LatestDriverUrl);
        // BitmapSource is the image name under Resources/, as the gv test shows with
        // m_ImageSource.
        Assert.Equal("Resources/nvidia.png", device.BitmapSource);
        Assert.Equal(new[] { "Compliance", "OpenGL 1.1", "OpenGL 3.3", "OpenGL 4.6" }, device.myTree.Select(i => i.Text));
        Assert.Equal(new[] { "1", "2" }, device.PixelFormats.Select(p => p.id));
        // Assert.Same checks identity, so the device holds the Viewer's own test object.
        Assert.Same(viewer.myRenderingTestGL, device.myRenderingTestContext);

        string path = Path.GetTempFileName();
        // SaveReport fills m_Report and writes that same text to the file. myReport opens with the
        // title line and then the renderer line.
        device.SaveReport(path);
        Assert.StartsWith("GLview report\nRenderer: NVIDIA GeForce RTX 3060", device.myReport);
        Assert.Equal(device.m_Report, File.ReadAllText(path));
    }

    [Fact]
    public void VkDeviceReadsTheDeviceProperties()
    {
        Viewer viewer = new Viewer(Newest);
        vkDevice device = new vkDevice(viewer, 0);

        Assert.Equal("NVIDIA GeForce RTX 3060", device.Header);
        Assert.Equal("1.3.280", device.m_VulkanVersion);
        Assert.Equal("560.94.0.0", device.m_VulkanDriverVersion);
        // The vendor and device ids are both in hex, joined by a colon.
        Assert.Equal("0x10DE:0x2503", device.m_VulkanDeviceIds);
        // GetVulkanCapability gives 1 for an extension marked supported, 0 for one marked
        // unsupported and an empty string for a name it has no entry for.
        Assert.Equal("1", device.GetVulkanCapability("VK_KHR_swapchain"));
        Assert.Equal("0", device.GetVulkanCapability("VK_AMD_shader_info"));
        Assert.Equal("", device.GetVulkanCapability("VK_KHR_video_queue"));
        Assert.Equal("Resources/nvidia.png", device.BitmapSource);
        Assert.Same(viewer.myRenderingTestVk, device.myRenderingTestContext);

        string path = Path.GetTempFileName();
        device.SaveReport(path);
        Assert.StartsWith("GLview Vulkan report\n", File.ReadAllText(path));
    }

    [Fact]
    public void DxDeviceReadsTheAdapter()
    {
        dxDevice device = new dxDevice(new Viewer(Newest), 0);

        Assert.Equal("NVIDIA GeForce RTX 3060", device.Header);
        Assert.Equal("NVIDIA GeForce RTX 3060", device.m_DxRenderer);
        Assert.Equal("0x10DE", device.m_DxVendor);
        Assert.Equal("12.0", device.m_DXVersion);
        Assert.Equal("6.7", device.m_DXSM);
        Assert.Equal("Resources/nvidia.png", device.BitmapSource);
        // The dx tree lists Compliance followed by three feature entries.
        Assert.Equal(new[] { "Compliance", "Compute shaders", "Ray tracing", "Mesh shaders" }, device.myTree.Select(i => i.Text));
        Assert.StartsWith("GLview DirectX report\n", device.myReport);
        Assert.Contains("NvAPI_D3D12_SetNvShaderExtnSlotSpace", device.myVendorExtensions);
        // The dx device's rendering test lists 11.0 and 12.0 as its tests.
        Assert.Equal(new[] { "11.0", "12.0" }, device.myRenderingTestContext.TestList);
    }

    [Fact]
    public void GvDeviceReadsTheContext()
    {
        // gvDevice takes the index twice, once through the Viewer and once directly, with false as
        // its third argument, as the Viewer passes too.
        gvDevice device = new gvDevice(new Viewer(Newest), Newest, false);

        Assert.Equal("NVIDIA GeForce RTX 3060/PCIe/SSE2 (Forward Context 4.6)", device.Header);
        Assert.Equal("NVIDIA Corporation", device.m_GLVendor);
        Assert.Equal("4.6.0 NVIDIA 560.94", device.m_GLVersion);
        Assert.Equal("4.6", device.m_GLCoreVersion);
        Assert.Equal("Generic PnP Monitor", device.m_Monitor);
        Assert.Equal("1920 x 1080 x 32 bits, 144 Hz", device.m_DesktopMode);
        Assert.Equal("12288 MB", device.m_AdapterRAM);
        Assert.Equal("12.0", device.m_DXVersion);
        // m_ImageSource is the bare file name, and BitmapSource adds the Resources/ folder to it.
        Assert.Equal("nvidia.png", device.m_ImageSource);
        Assert.Equal("Resources/nvidia.png", device.BitmapSource);
        Assert.Equal("1.3.280", device.m_VulkanVersion);
        Assert.Equal("http://www.nvidia.com/Download/index.aspx?lang=en-us", device.m_LatestDriverUrl);
        Assert.Equal(2, device.PixelFormats.Count);
        // These match the GL and Vk lists the Viewer takes from its own gvDevice.
        Assert.Equal(new[] { "3.3", "4.6" }, device.RenderingTestGL.TestList);
        Assert.Equal(new[] { "1.0", "1.3" }, device.RenderingTestVk.TestList);

        string path = Path.GetTempFileName();
        device.SaveReport(path);
        Assert.StartsWith("GLview report\n", File.ReadAllText(path));
    }
}
