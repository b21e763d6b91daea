/*
 * Checks that ReadStringFile keeps only quoted lines, keyed by their leading number.
 */
using System.IO;
using SolneVel;
using Xunit;

public class LocalizedStringsTests
{
    [Fact]
    public void ReadsQuotedLinesAsIdsFromTheBase()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "99 \"first\"\nno quotes here\n100 \"Renderer: %s\"\n");
        LocalizedStrings strings = new LocalizedStrings();
        strings.ReadStringFile(path);

        Assert.Equal("first", strings.GetString(99));
        Assert.Equal("Renderer: %s", strings.GetString(100, true));
        // With false the id counts from the first id in the file, 99, so 1 reads entry 100. Ids
        // with no entry come back as $ followed by the number.
        Assert.Equal("Renderer: %s", strings.GetString(1, false));
        Assert.Equal("$101", strings.GetString(101));
        Assert.Equal("$98", strings.GetString(98));
    }
}
