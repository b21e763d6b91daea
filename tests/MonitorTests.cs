/*
 * Checks the single monitor the Viewer lists, shown as its name with the display device in
 * parentheses, and its display modes in order. It also checks the two pixel formats of a gvDevice
 * on the same index, named by # and id, with flags as booleans and samples as text.
 */
using System.Linq;
using openglex;
using Xunit;

public class MonitorTests
{
    [Fact]
    public void ReadsMonitorsDisplayModesAndPixelFormats()
    {
        Viewer viewer = new Viewer(12);
        gvMonitor monitor = Assert.Single(viewer.Monitors);

        Assert.Equal("Generic PnP Monitor (DISPLAY1)", monitor.ToString());
        Assert.Equal(new[] { "1280 x 720 pixels, 32 bits, 60 Hz", "1920 x 1080 pixels, 32 bits, 144 Hz" },
            monitor.DisplayModes.Select(m => m.Header));

        gvPixelFormat[] formats = new gvDevice(viewer, 12, false).PixelFormats.ToArray();
        Assert.Equal("#1", formats[0].Name);
        Assert.True(formats[0].double_buffer);
        Assert.True(formats[1].double_buffer);
        Assert.False(formats[0].stereo);
        Assert.False(formats[1].stereo);
        Assert.False(formats[0].share_depth);
        Assert.Equal("8", formats[1].samples);
    }
}
