/*
 * Parses a product element into ProductInfo. Child element texts fill Title, LatestRelease,
 * Changes, Site (from info-url) and UrlWin32. CrcWin32 comes from the crc attribute on urlWin32
 * and is null when that element is missing. IsNewerThan compares versions as numbers, so 10.0.0
 * beats 9.5.0, where plain text order would not.
 */
using System.Xml;
using openglex;
using Xunit;

public class ProductInfoTests
{
    static ProductInfo Read(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return new ProductInfo(doc.DocumentElement);
    }

    [Fact]
    public void ReadsTheFieldsAndComparesVersions()
    {
        ProductInfo info = Read("<product><title>GLview</title><version>7.2.1</version><last-release>2026-10-01</last-release>"
            + "<changes>Vulkan 1.4</changes><info-url>https://example.org/glview</info-url>"
            + "<urlWin32 crc=\"1A2B\">https://example.org/glview.exe</urlWin32></product>");

        Assert.Equal("GLview", info.Title);
        Assert.Equal("2026-10-01", info.LatestRelease);
        Assert.Equal("Vulkan 1.4", info.Changes);
        Assert.Equal("https://example.org/glview", info.Site);
        Assert.Equal("https://example.org/glview.exe", info.UrlWin32);
        Assert.Equal("1A2B", info.CrcWin32);
        Assert.True(info.IsNewerThan("7.1.9"));
        Assert.False(info.IsNewerThan("7.3.0"));
        Assert.True(Read("<product><version>10.0.0</version></product>").IsNewerThan("9.5.0"));
        Assert.Null(Read("<product><version>1</version></product>").CrcWin32);
    }
}
