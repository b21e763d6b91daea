/*
 * Reads a binary database file into two lists, extension records and renderer records, and picks
 * the highest driver version among the renderer entries with a given name whose os is "Win". Each
 * record type writes and reads its own fields in one fixed order through helpers inherited from
 * its base. Load hands the file to the native library first and then parses the same file itself:
 * a header, a count and that many extensions, then a second count and that many renderers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace openglex
{
    public class Extension : oevDatabase.CSerializable
    {
        public string name { get; set; }
        public string date { get; set; }
        public string status { get; set; }
        public string core { get; set; }
        /// <summary>
        /// specs is neither written nor read, so a deserialized record leaves it unchanged.
        /// </summary>
        public string specs { get; set; }
        public string cat { get; set; }
        public string alias { get; set; }
        public string spec { get; set; }
        public string req { get; set; }
        public string depends { get; set; }
        public string affects { get; set; }
        public int number;

        public List<string> refs;
        public List<string> functions;

        /// <summary>
        /// Writes both list counts before either list, so Deserialize must read both counts first.
        /// refs and functions must be non-null.
        /// </summary>
        public void Serialize(System.IO.BinaryWriter writer)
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
            writer.Write(refs.Count);
            writer.Write(functions.Count);
            foreach (string s in refs) WritePascalString(writer, s);
            foreach (string s in functions) WritePascalString(writer, s);
        }

        /// <summary>
        /// The field order must mirror Serialize exactly. Each list is replaced with a fresh one
        /// filled from its count.
        /// </summary>
        public void Deserialize(System.IO.BinaryReader reader)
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
            int i = reader.ReadInt32();
            int j = reader.ReadInt32();
            refs = new List<string>();
            functions = new List<string>();
            for (int k = 0; k < i; k++) refs.Add(ReadPascalString(reader));
            for (int k = 0; k < j; k++) functions.Add(ReadPascalString(reader));
        }
    }

    public class Renderer : oevDatabase.CSerializable
    {
        public string vendor { get; set; }
        public string name { get; set; }
        public string version { get; set; }
        public string date { get; set; }
        public string os { get; set; }
        public string id { get; set; }

        /// <summary>
        /// Writes six strings in the order Deserialize reads them back.
        /// </summary>
        public void Serialize(System.IO.BinaryWriter writer)
        {
            WritePascalString(writer, vendor);
            WritePascalString(writer, name);
            WritePascalString(writer, version);
            WritePascalString(writer, date);
            WritePascalString(writer, os);
            WritePascalString(writer, id);
        }

        public void Deserialize(System.IO.BinaryReader reader)
        {
            vendor = ReadPascalString(reader);
            name = ReadPascalString(reader);
            version = ReadPascalString(reader);
            date = ReadPascalString(reader);
            os = ReadPascalString(reader);
            id = ReadPascalString(reader);
        }
    }

    public class BinaryDatabase
    {
        public List<Extension> myExtensions;

        public List<Renderer> myRenderers;

        /// <summary>
        /// Parses the text before the first space with the current culture and returns 0 when it is
        /// not a number: "4.6 build" gives 4.6.
        /// </summary>
        private static float VersionToFloat(string versionString)
        {
            float val;
            if (float.TryParse(versionString.Split(' ')[0], out val))
            {
                return val;
            }
            return 0f;
        }

        /// <summary>
        /// Keeps entries with exactly this name and os "Win", then sorts them by VersionToTuple in
        /// descending order. Tuples compare item by item, so "4.6.0" as (4,6,0) beats "4.5.13" as
        /// (4,5,13). Unparsable versions sort last, ties keep list order, and no match returns an
        /// empty string. Load must have filled myRenderers first.
        /// </summary>
        public string GetHighestVersion(string renderer)
        {
            List<Renderer> renderersWithSameName = new List<Renderer>();
            foreach (Renderer r in myRenderers)
                if (r.name == renderer && r.os == "Win")
                    renderersWithSameName.Add(r);

            if (renderersWithSameName.Count > 0)
            {
                return renderersWithSameName.OrderByDescending(r => VersionToTuple(r.version)).FirstOrDefault().version;
            }
            return "";
        }

        internal static Tuple<int, int, int> VersionToTuple(string versionString)
        {
            string[] versionParts = versionString.Split(' ')[0].Split('.');
            if (versionParts.Length >= 3 &&
                int.TryParse(versionParts[0], out int major) &&
                int.TryParse(versionParts[1], out int minor) &&
                int.TryParse(versionParts[2], out int patch))
            {
                return Tuple.Create(major, minor, patch);
            }
            return Tuple.Create(0, 0, 0);
        }

        /// <summary>
        /// The lists are replaced before reading, so an exception partway through leaves them
        /// partly filled. The file must exist, because it is opened with FileMode.Open.
        /// </summary>
        public void Load(string aFilePath, int version)
        {
            Win32.oevClientLoadBinary(aFilePath);
            myExtensions = new List<Extension>();
            myRenderers = new List<Renderer>();
            using (var reader = new System.IO.BinaryReader(new System.IO.FileStream(aFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
            {
                reader.ReadBytes(4); // magic number
                // Skips eight bytes after the four-byte magic. BinaryReader reads the counts that
                // follow as little-endian 32-bit integers.
                reader.ReadInt64();
                int nExtensions = reader.ReadInt32();
                for (int i = 0; i < nExtensions; i++)
                {
                    Extension ext = new Extension();
                    ext.Deserialize(reader);
                    myExtensions.Add(ext);
                }
                int nRenderers = reader.ReadInt32();
                for (int i = 0; i < nRenderers; i++)
                {
                    Renderer ren = new Renderer();
                    ren.Deserialize(reader);
                    myRenderers.Add(ren);
                }
            }
        }
    }
}
