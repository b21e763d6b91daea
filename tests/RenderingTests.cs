/*
 * Covers gvRenderingTest: a run through the native call with results gathered afterwards, saving
 * results as CSV, the test list picked for each context index, and the XML payload carrying the
 * chosen options.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using GLview;
using openglex;
using Xunit;

public class RenderingTests
{
    static XmlNode Payload(gvRenderingTest test)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(test.Payload);
        return doc.DocumentElement;
    }

    [Fact]
    public void RunGivesResultsAndSavesThemAsCsv()
    {
        gvRenderingTest test = new Viewer(12).myRenderingTestGL;
        test.SelectedScene = TEST_SCENE.Multiple_Cubes;
        Assert.Null(test.Results);

        // The run takes the payload text; OnRunCompleted then reads one result per tested version,
        // here 3.3 and 4.6, and until then Results stays null.
        Win32.oevRunRenderingTests(test.Payload);
        test.OnRunCompleted();

        Assert.Equal(new[] { "3.3", "4.6" }, test.Results.Select(r => r.name));
        gvRenderingTestParameter result = test.Results[0];
        // Each result carries renderer index 12, scene 1 for Multiple_Cubes and the display size,
        // while fps stays null.
        Assert.Equal("12", result.renderer);
        Assert.Equal("1", result.scene);
        Assert.Equal("1920 x 1080", result.display);
        Assert.Null(result.fps);

        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // SaveResults writes a header and one line per result, three lines here. The date is close
        // to the current UTC time, and a null fps is written as not drawn.
        test.SaveResults(path);
        string[] lines = File.ReadAllLines(path);
        Assert.Equal("Date, Version, Build, Renderer, Name, Result, Scene, Display", lines[0]);
        Assert.InRange(DateTime.Parse(lines[1].Split(',')[0]), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        Assert.Equal(3, lines.Length);
        Assert.EndsWith(",4.6,1.0.0.0,12,4.6,not drawn,1,1920 x 1080", lines[2]);
    }

    [Fact]
    public void TestListFollowsTheContext()
    {
        // The list follows the index given to the Viewer: index 0 lists 1.1, 1.5 and 2.1, index 1
        // adds 2.0, and index 2 gets 3.3 and 4.6 plus a Vulkan list.
        Assert.Equal(new[] { "1.1", "1.5", "2.1" }, new Viewer(0).myRenderingTestGL.TestList);
        Assert.Equal(new[] { "1.1", "1.5", "2.0", "2.1" }, new Viewer(1).myRenderingTestGL.TestList);
        Assert.Equal(new[] { "3.3", "4.6" }, new Viewer(2).myRenderingTestGL.TestList);
        Assert.Equal(new[] { "1.0", "1.3" }, new Viewer(2).myRenderingTestVk.TestList);
    }

    [Fact]
    public void PayloadCarriesTheOptions()
    {
        Viewer viewer = new Viewer(12);
        gvRenderingTest gl = viewer.myRenderingTestGL;
        // Before any option changes, option is the full screen flag alone, width and height come
        // from the chosen mode, 1280 x 720, and every test is sent joined by semicolons.
        gl.SelectedDisplayMode = gl.DisplayModes[0];
        XmlNode payload = Payload(gl);
        Assert.Equal(gvRenderingTest.WGLDIAG_OPTION_FS.ToString(), payload["option"].InnerText);
        Assert.Equal("1280", payload["width"].InnerText);
        Assert.Equal("720", payload["height"].InnerText);
        Assert.Equal("0", payload["displaymode"].InnerText);
        Assert.Equal("1", payload["pixelformat"].InnerText);
        Assert.Equal("12", payload["renderer"].InnerText);
        Assert.Equal("3.3;4.6", payload["test"].InnerText);

        // With full screen off, the five set flags are ORed into option and the size is 1920 x
        // 1080 instead of the chosen mode. Turning off TestAll sends only SelectedTest.
        gl.IsFullScreen = false;
        gl.IsVSync = gl.UseTransparency = gl.UseUserClipPlane = gl.UseBindlessGraphics = gl.IsDebug = true;
        gl.TestAll = false;
        gl.SelectedTest = "4.6";
        gl.SelectedScene = TEST_SCENE.Iron_Fist_Boxing_Kings;
        payload = Payload(gl);
        Assert.Equal((gvRenderingTest.WGLDIAG_OPTION_VSYNC | gvRenderingTest.WGLDIAG_OPTION_TRANSPARENCY | gvRenderingTest.WGLDIAG_OPTION_CLIP_PLANE
            | gvRenderingTest.WGLDIAG_OPTION_VBUM | gvRenderingTest.WGLDIAG_OPTION_DEBUG).ToString(), payload["option"].InnerText);
        Assert.Equal("1920", payload["width"].InnerText);
        Assert.Equal("1080", payload["height"].InnerText);
        Assert.Equal("4.6", payload["test"].InnerText);
        Assert.Equal(new[] { "0", "1", "2", "3" }, gl.SceneList.Select(scene => { gl.SelectedScene = scene; return Payload(gl)["scene"].InnerText; }));

        gvRenderingTest vk = viewer.myRenderingTestVk;
        // For Vulkan, only the full screen and exclusive flags reach option, even though clip
        // plane and bindless are set. The renderer is 13, not 12.
        vk.UseUserClipPlane = vk.UseBindlessGraphics = vk.IsExclusiveFs = true;
        payload = Payload(vk);
        Assert.Equal((gvRenderingTest.WGLDIAG_OPTION_FS | gvRenderingTest.WGLDIAG_OPTION_FS_EX).ToString(), payload["option"].InnerText);
        Assert.Equal("13", payload["renderer"].InnerText);

        // The dx test sends an empty pixelformat and its own list, and a Metal test built with a
        // null second argument sends no tests.
        payload = Payload(new dxDevice(viewer, 0).myRenderingTestContext);
        Assert.Equal("", payload["pixelformat"].InnerText);
        Assert.Equal("11.0;12.0", payload["test"].InnerText);
        Assert.Equal("", Payload(new gvRenderingTest(viewer, null, "Metal"))["test"].InnerText);
    }
}
