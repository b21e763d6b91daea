/*
 * Builds a cpuReport from an inline CPUView document, sets its stepping by hand and adds it twice
 * to a fresh cpuDatabase. The first add succeeds and the second is refused. The stored cpu element
 * takes the Signature text as its id and the code name as Name, while Specification, Family,
 * ExtModel and the later Stepping keep their names.
 */
using System.IO;
using System.Xml;
using openglex;
using Xunit;

public class CpuDatabaseTests
{
    [Fact]
    public void AddsAReportOnceFromAnEmptyDatabase()
    {
        XmlDocument xml = new XmlDocument();
        xml.LoadXml("<CPUView><Signature>A20F12</Signature><CodeName>Vermeer</CodeName><VendorName>AuthenticAMD</VendorName>"
            + "<Specification>AMD Ryzen 7 5800X 8-Core Processor</Specification><Technology>7 nm</Technology><Instructions>SSE4.2, AVX2</Instructions>"
            + "<Model>1</Model><Family>F</Family><ExtModel>21</ExtModel><ExtFamily>19</ExtFamily><Cores>8</Cores><Threads>16</Threads></CPUView>");
        cpuReport report = new cpuReport(xml);
        report.Stepping = 2;
        // GetRandomFileName only forms a name, so the database opens on a file that does not exist
        // and starts with no cpu entries.
        cpuDatabase db = new cpuDatabase(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

        Assert.Equal(0, db.m_XmlDocument.SelectNodes("glview/processors/cpu").Count);
        Assert.True(db.AddReport(report));
        Assert.False(db.AddReport(report));

        XmlNode cpu = db.m_XmlDocument.SelectSingleNode("glview/processors/cpu[@id=\"A20F12\"]");
        Assert.Equal("Vermeer", cpu.Attributes["Name"].Value);
        Assert.Equal("AMD Ryzen 7 5800X 8-Core Processor", cpu.Attributes["Specification"].Value);
        Assert.Equal("F", cpu.Attributes["Family"].Value);
        Assert.Equal("21", cpu.Attributes["ExtModel"].Value);
        Assert.Equal("2", cpu.Attributes["Stepping"].Value);
        Assert.Equal(16, report.Threads);
    }
}
