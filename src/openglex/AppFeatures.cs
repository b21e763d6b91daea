/*
 * Holds application data objects. AppFeatures reads a table of site and vendor URLs from
 * AppFeatures.json. GVExtension and GVRenderer are records that write themselves to, and read
 * themselves from, a binary stream through the CSerializable helpers WritePascalString and
 * ReadPascalString. Each pair uses a fixed field order, so Deserialize must read exactly what
 * Serialize writes, in the same order.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace openglex
{
    public class AppFeatures
    {
        /// <summary>
        /// Property names serve as the JSON keys; Json.NET leaves any property without a matching
        /// key null.
        /// </summary>
        public class Urls
        {
            public string SiteVulkanDownload { get; set; }
            public string SiteItunes { get; set; }
            public string SiteMacAppStore { get; set; }
            public string SiteGooglePlay { get; set; }
            public string SitePublisher { get; set; }
            public string SiteSupport { get; set; }
            public string SiteDirectX { get; set; }
            public string ATITechnologiesInc { get; set; }
            public string BrianPaul { get; set; }
            public string DiamondMultimedia { get; set; }
            public string ImaginationTechnologies { get; set; }
            public string Intel { get; set; }
            public string IntergraphCorporation { get; set; }
            public string Matrox { get; set; }
            public string MesaProject { get; set; }
            public string Microsoft { get; set; }
            public string MicrosoftCorporation { get; set; }
            public string NVIDIACorporation { get; set; }
            public string S3 { get; set; }
            public string S3GraphicsIncorporated { get; set; }
            public string S3Incorporated { get; set; }
            public string SciTechSoftwareInc { get; set; }
            public string SGI { get; set; }
            public string SiS { get; set; }
            public string Trident { get; set; }
            public string TungstenGraphicsInc { get; set; }
        }

        public Urls myUrls;
        public AppFeatures()
        {
            try
            {
                // The relative path resolves against the process's current directory, not the
                // executable folder. Any read or parse failure is only logged, and myUrls stays
                // null.
                string json = System.IO.File.ReadAllText("AppFeatures.json");
                myUrls = JsonConvert.DeserializeObject<Urls>(json);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }
    }
    public class GVExtension : oevDatabase.CSerializable
    {
        public string name { get; set; }
        public string date { get; set; }
        public string status { get; set; }
        public string core { get; set; }
        public string specs { get; set; }
        public int number;
        public int hash;
        public string cat { get; set; }
        public string alias { get; set; }
        public string spec { get; set; }
        public string req { get; set; }
        public string depends { get; set; }
        public string affects { get; set; }


        public List<string> renderersRefs;
        public List<string> functions;

        /// <summary>
        /// Layout: ten strings in the order below, then number, then both list counts, then every
        /// renderer ref followed by every function. specs and hash are not written. Both lists must
        /// be non-null, since their Count is read.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            WritePascalString(writer, name);
            WritePascalString(writer, date);
            WritePascalString(writer, status);
            WritePascalString(writer, core);
            WritePascalString(writer, cat);
            WritePascalString(writer, alias);
            WritePascalString(writer, spec);
            WritePascalString(writer, req);
            WritePascalString(writer, depends);
            WritePascalString(writer, affects);
            writer.Write(number);
            // Both counts are written before either list so the reader knows how many strings
            // belong to each.
            writer.Write(renderersRefs.Count);
            writer.Write(functions.Count);
            foreach (string str in renderersRefs)
            {
                WritePascalString(writer, str);
            }
            foreach (string func in functions)
            {
                WritePascalString(writer, func);
            }
        }

        /// <summary>
        /// Mirrors Serialize field for field, and both lists are always recreated. Fields absent
        /// from the stream, such as specs and hash, keep whatever values the object already had.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            name = ReadPascalString(reader);
            date = ReadPascalString(reader);
            status = ReadPascalString(reader);
            core = ReadPascalString(reader);
            cat = ReadPascalString(reader);
            alias = ReadPascalString(reader);
            spec = ReadPascalString(reader);
            req = ReadPascalString(reader);
            depends = ReadPascalString(reader);
            affects = ReadPascalString(reader);
            number = reader.ReadInt32();
            int renderersRefsCount = reader.ReadInt32();
            int numFunctions = reader.ReadInt32();
            renderersRefs = new List<string>();
            functions = new List<string>();
            for (int i = 0; i < renderersRefsCount; i++)
            {
                renderersRefs.Add(ReadPascalString(reader));
            }
            for (int i = 0; i < numFunctions; i++)
            {
                functions.Add(ReadPascalString(reader));
            }
        }
    }

    public class GVRenderer : oevDatabase.CSerializable
    {
        public string vendor { get; set; }
        public string name { get; set; }
        public string version { get; set; }
        public string date { get; set; }
        public string os { get; set; }
        public string id { get; set; }
        public List<string> extensions;
        public bool isMaster { get; set; }

        /// <summary>
        /// Writes only six strings; extensions and isMaster are not part of the stream, and
        /// Deserialize leaves them untouched.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            WritePascalString(writer, vendor);
            WritePascalString(writer, name);
            WritePascalString(writer, version);
            WritePascalString(writer, date);
            WritePascalString(writer, os);
            WritePascalString(writer, id);
        }

        public void Deserialize(BinaryReader reader)
        {
            vendor = ReadPascalString(reader);
            name = ReadPascalString(reader);
            version = ReadPascalString(reader);
            date = ReadPascalString(reader);
            os = ReadPascalString(reader);
            id = ReadPascalString(reader);
        }


    }

}
