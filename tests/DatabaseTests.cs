/*
 * Covers gvDatabase: loading a glview XML file, adding renderers and extensions, filtering by
 * operating system and text, and selecting between renderers, vendors and extensions. It also
 * checks icon choice and a binary save that BinaryDatabase and GVDatabase read back. Extensions
 * point to renderers through ref ids, and the browsing lists come back sorted by name.
 */
using System;
using System.IO;
using System.Linq;
using openglex;
using Xunit;

public class DatabaseTests
{
    const string Rtx = "NVIDIA GeForce RTX 3060";

    /// <summary>
    /// Writes three renderers with ids 1 to 3, two on Win and one on Mac, and two extensions:
    /// bindless refers to renderers 1 and 2, anisotropic to 1 and 3.
    /// </summary>
    static gvDatabase Load()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "<glview version=\"3\" last-updated=\"\"><extensions>"
            + "<ext name=\"GL_ARB_bindless_texture\" core=\"4.6\" req=\"GL 4.0\"><ref id=\"1\"/><ref id=\"2\"/><function>glGetTextureHandleARB</function></ext>"
            + "<ext name=\"GL_EXT_texture_filter_anisotropic\"><ref id=\"1\"/><ref id=\"3\"/></ext>"
            + "</extensions><renderers>"
            + "<renderer name=\"" + Rtx + "\" vendor=\"NVIDIA Corporation\" version=\"560.94.0\" os=\"Win\" id=\"1\"/>"
            + "<renderer name=\"AMD Radeon RX 6800\" vendor=\"ATI Technologies Inc.\" version=\"24.9.1\" os=\"Win\" id=\"2\"/>"
            + "<renderer name=\"Apple M2\" vendor=\"Apple\" version=\"4.1.0 Metal\" os=\"Mac\" id=\"3\"/>"
            + "</renderers></glview>");
        gvDatabase db = new gvDatabase();
        Assert.True(db.LoadXml(path));
        return db;
    }

    [Fact]
    public void BrowsesRenderersVendorsAndExtensions()
    {
        gvDatabase db = Load();
        // A second Rtx renderer with a newer driver gets the next id, 4, and the extension added
        // after it refers to that id.
        Assert.Equal("4", db.AddRenderer(Rtx, null, "NVIDIA Corporation", "566.14.0", "Win", DateTime.Now));
        db.AddExtension("GL_NV_mesh_shader", "4", DateTime.Now);

        Assert.Equal(new[] { "GL_ARB_bindless_texture", "GL_EXT_texture_filter_anisotropic", "GL_NV_mesh_shader" }, db.Extensions.Select(e => e.name));
        Assert.Equal("GL 4.0", db.Extensions.First().req);
        Assert.Equal(new[] { "glGetTextureHandleARB" }, db.Extensions.First().functions);
        // Of the two Rtx drivers, 560.94.0 and 566.14.0, the higher one is returned.
        Assert.Equal("566.14.0", db.GetHighestDriver(Rtx));
        // The Win filter drops the Mac renderer and, with it, its vendor. Name order puts renderer
        // 2 ahead of both Rtx entries.
        db.FilterOperatingSystem = "Win";
        Assert.Equal(new[] { "ATI Technologies Inc.", "NVIDIA Corporation" }, db.Vendors.Select(v => v.name));
        Assert.Equal(new[] { "AMD Radeon RX 6800", Rtx, Rtx }, db.Renderers.Select(r => r.name));
        // A text filter of NV narrows all three lists; among the extensions only GL_NV_mesh_shader
        // has NV in its name.
        db.FilterExpression = "NV";
        Assert.Equal(new[] { "NVIDIA Corporation" }, db.Vendors.Select(v => v.name));
        Assert.Equal(new[] { Rtx, Rtx }, db.Renderers.Select(r => r.name));
        Assert.Equal(new[] { "GL_NV_mesh_shader" }, db.Extensions.Select(e => e.name));

        // With both filters cleared, the renderers sort as renderer 2, the Mac renderer and then
        // both Rtx entries. The extensions sort as bindless, anisotropic and mesh shader.
        db.FilterOperatingSystem = db.FilterExpression = "";
        db.BuildDerivatedTables();
        gvRenderer[] renderers = db.Renderers.ToArray();
        gvExtension[] extensions = db.Extensions.ToArray();
        // renderers[2] is the Rtx with id 1, which both loaded extensions refer to. The second
        // argument filters by name, so EXT keeps only anisotropic.
        Assert.Equal(new[] { "GL_ARB_bindless_texture", "GL_EXT_texture_filter_anisotropic" },
            db.SelectExtensionsFromRenderers(new[] { renderers[2] }, "").Select(e => e.name));
        Assert.Equal(new[] { "GL_EXT_texture_filter_anisotropic" }, db.SelectExtensionsFromRenderers(new[] { renderers[2] }, "EXT").Select(e => e.name));
        Assert.Equal(new[] { "Apple" }, db.SelectVendorFromRenderers(new[] { renderers[1] }, "").Select(v => v.name));
        // extensions[1] is anisotropic, whose refs 1 and 3 resolve to the Mac renderer and the
        // Rtx.
        Assert.Equal(new[] { "Apple M2", Rtx }, db.SelectRenderersFromExtensions(new[] { extensions[1] }, "").Select(r => r.name));
        // The vendor owns two Rtx renderers, yet the name comes back once.
        Assert.Equal(new[] { Rtx }, db.SelectRenderersFromVendors(db.Vendors.Where(v => v.name == "NVIDIA Corporation").ToList(), "").Select(r => r.name));

        Assert.Equal("Resources/icn_9.png", db.Vendors.Last().ImageSource);
        Assert.Equal(Img.IMG_AMD, renderers[0].ImageIndex);
        Assert.Equal(Img.IMG_NV, extensions[2].ImageIndex);
        Assert.Equal(Img.IMG_OGL, extensions[0].ImageIndex);
        // A null os gets the same icon as Win, and iOS 17 still matches even though a version
        // follows the name.
        Assert.Equal(new[] { "Resources/icn_14.png", "Resources/icn_23.png", "Resources/icn_24.png", "Resources/icn_43.png", "Resources/icn_42.png", "Resources/icn_41.png", "Resources/icn_14.png" },
            new[] { "Win", "Mac", "Linux", "Android", "Be", "iOS 17", null }.Select(os => new gvRenderer(db, new Renderer { os = os }).ImageSource2));
    }

    [Fact]
    public void AddsRenderersAndExtensionsOnce()
    {
        gvDatabase db = new gvDatabase();
        // A missing file makes LoadXml return false but leaves an empty database that accepts
        // additions.
        Assert.False(db.LoadXml(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
        Assert.Empty(db.Renderers);
        Assert.Empty(db.Extensions);

        // Without an explicit id, the next number is issued. The same fields again return null,
        // while a new driver version counts as new. A given id such as 0x2503 is returned as is,
        // even when its fields match renderer 2, and only a repeat of it returns null.
        Assert.Equal("1", db.AddRenderer(Rtx, null, "NVIDIA Corporation", "560.94.0", "Win", DateTime.Now));
        Assert.Null(db.AddRenderer(Rtx, null, "NVIDIA Corporation", "560.94.0", "Win", DateTime.Now));
        Assert.Equal("2", db.AddRenderer(Rtx, null, "NVIDIA Corporation", "566.14.0", "Win", DateTime.Now));
        Assert.Equal("0x2503", db.AddRenderer(Rtx, "0x2503", "NVIDIA Corporation", "566.14.0", "Win", DateTime.Now));
        Assert.Null(db.AddRenderer(Rtx, "0x2503", "NVIDIA Corporation", "566.14.0", "Win", DateTime.Now));

        // The one-argument form reports whether the name was new. The id form adds a renderer ref:
        // repeating it adds no second ref, and a null id keeps the extension out of the list.
        Assert.True(db.AddExtension("GL_EXT_texture_filter_anisotropic"));
        Assert.False(db.AddExtension("GL_EXT_texture_filter_anisotropic"));
        db.AddExtension("GL_EXT_texture_filter_anisotropic", "1", DateTime.Now);
        db.AddExtension("GL_EXT_texture_filter_anisotropic", "1", DateTime.Now);
        db.AddExtension("GL_ARB_texture_filter_anisotropic", "2", DateTime.Now);
        db.AddExtension("GL_NV_mesh_shader", null, DateTime.Now);
        Assert.Equal(new[] { "GL_ARB_texture_filter_anisotropic", "GL_EXT_texture_filter_anisotropic" }, db.Extensions.Select(e => e.name));
        Assert.Equal(new[] { "1" }, db.Extensions.Last().refs);

        foreach (gvExtension e in db.Extensions)
            db.FixAlias(e.Node, "ARB");
        // FixAlias gives the EXT extension the ARB name as its alias, since that ARB entry exists,
        // and leaves the ARB entry without one.
        Assert.Equal(new string[] { null, "GL_ARB_texture_filter_anisotropic" }, db.Extensions.Select(e => e.alias));
    }

    [Fact]
    public void BinaryDatabaseReadsBackWhatXmlSaved()
    {
        gvDatabase db = Load();
        // Against 560.94.0 the Win entry 99.0.0 loses, so versions compare as numbers, and the Mac
        // entry 999.0.0 is not picked either.
        db.AddRenderer(Rtx, null, "NVIDIA Corporation", "99.0.0", "Win", DateTime.Now);
        db.AddRenderer(Rtx, null, "NVIDIA Corporation", "999.0.0", "Mac", DateTime.Now);
        string path = Path.GetTempFileName();
        db.SaveAsBinary(path, 1);

        BinaryDatabase binary = new BinaryDatabase();
        binary.Load(path, 1);
        GVDatabase gv = new GVDatabase();
        Assert.True(gv.Load(path, 1, 0));
        Assert.False(gv.Load(path + ".missing", 1, 0));

        Extension bindless = binary.myExtensions[0];
        Assert.Equal("GL_ARB_bindless_texture", bindless.name);
        Assert.Equal(new[] { "1", "2" }, bindless.refs);
        Assert.Equal(new[] { "glGetTextureHandleARB" }, bindless.functions);
        Assert.Equal(new[] { "1", "2" }, gv.myExtensions[0].renderersRefs);
        Assert.Equal(new[] { "glGetTextureHandleARB" }, gv.myExtensions[0].functions);
        Assert.Equal(db.Renderers.Select(r => r.id).OrderBy(id => id), binary.myRenderers.Select(r => r.id));
        Assert.Equal(binary.myRenderers.Select(r => r.version), gv.myRenderers.Select(r => r.version));
        Assert.Equal("560.94.0", binary.GetHighestVersion(Rtx));
        Assert.Equal("560.94.0", gv.GetHighestVersion(Rtx));
        // For the Mac-only renderer, whose version is 4.1.0 Metal, GVDatabase gives an empty
        // string.
        Assert.Equal("", gv.GetHighestVersion("Apple M2"));

        // gvDatabase browses a BinaryDatabase set through m_BinDocument with no XML loaded. The
        // Win filter drops the Mac entries from Renderers, yet extension refs still keep renderer
        // 3.
        gvDatabase browser = new gvDatabase { m_BinDocument = binary, FilterOperatingSystem = "Win" };
        Assert.Equal(new[] { "AMD Radeon RX 6800", Rtx, Rtx }, browser.Renderers.Select(r => r.name));
        Assert.Equal(new[] { "1", "3" }, browser.Extensions.Last().refs);
        Assert.Equal("560.94.0", browser.GetHighestDriver(Rtx));
    }
}
