/*
 * Points the working folder at the test output folder before building AppFeatures. It then checks
 * two vendor driver links it read and that the Vulkan download link stays null.
 */
using System;
using openglex;
using Xunit;

public class AppFeaturesTests
{
    [Fact]
    public void ReadsTheShippedFileFromTheWorkingFolder()
    {
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        AppFeatures features = new AppFeatures();

        Assert.Equal("http://www.nvidia.com/Download/index.aspx?lang=en-us", features.myUrls.NVIDIACorporation);
        Assert.Equal("http://downloadcenter.intel.com/", features.myUrls.Intel);
        Assert.Null(features.myUrls.SiteVulkanDownload);
    }
}
