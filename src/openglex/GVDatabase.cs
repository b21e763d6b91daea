/*
 * Reads a binary file of extension and renderer records into two public lists, then finds the
 * highest version reported for a named renderer on Windows. Load must succeed before
 * GetHighestVersion is called, because myRenderers stays null until Load assigns it. Versions are
 * compared as integer triples from VersionToTuple, not as text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace openglex
{
    public class GVDatabase
    {
        public List<GVExtension> myExtensions;
        public List<GVRenderer> myRenderers;

        private static float VersionToFloat(string versionString)
        {
            // Parse the leading part of the version string as a float
            if (float.TryParse(versionString.Split(' ')[0], out float versionFloat))
            {
                return versionFloat;
            }
            else
            {
                return 0.0f;
            }
        }
        /// <summary>
        /// Keeps renderers whose name matches exactly and whose os is "Win", then takes the one
        /// with the largest version triple. Ties keep list order, because OrderByDescending is
        /// stable. With no match it returns an empty string. For example, "4.6.0 NVIDIA" gives
        /// (4,6,0) and beats "4.5.13399" at (4,5,13399), because the second component decides
        /// first.
        /// </summary>
        public string GetHighestVersion(string renderer)
        {
            List<GVRenderer> filteredRenderers = new List<GVRenderer>();

            foreach (var r in myRenderers)
            {
                if (r.name == renderer && r.os == "Win")
                {
                    filteredRenderers.Add(r);
                }
            }

            if (filteredRenderers.Count > 0)
            {
                // Use the custom version tuple sorting to find the maximum version
                return filteredRenderers.OrderByDescending(r => VersionToTuple(r.version)).FirstOrDefault().version;
            }
            else
            {
                return "";
            }
        }

        private static Tuple<int, int, int> VersionToTuple(string versionString)
        {
            // Split the version string and convert the first three elements to integers
            var parts = versionString.Split(' ')[0].Split('.');

            if (parts.Length >= 3 && int.TryParse(parts[0], out int part1) && int.TryParse(parts[1], out int part2) && int.TryParse(parts[2], out int part3))
            {
                return Tuple.Create(part1, part2, part3);
            }
            else
            {
                // Return a default tuple if the version string is invalid
                return Tuple.Create(0, 0, 0);
            }
        }


        public bool Load(string aFilePath, int version, int renderer)
        {
            if (aFilePath == null || !File.Exists(aFilePath))
            {
                return false;
            }

            Win32.oevClientLoadBinary(aFilePath);

            myExtensions = new List<GVExtension>();
            myRenderers = new List<GVRenderer>();

            // The file holds 4 skipped bytes, a skipped 8-byte integer, an Int32 extension count
            // with that many extension records, then an Int32 renderer count with that many
            // renderer records. If a read throws, the exception escapes and the lists keep
            // whatever was read so far.
            using (BinaryReader reader = new BinaryReader(new FileStream(aFilePath, FileMode.Open, FileAccess.Read)))
            {
                reader.ReadBytes(4);
                reader.ReadInt64();
                int numExtensions = reader.ReadInt32();
                for (int i = 0; i < numExtensions; i++)
                {
                    GVExtension cur = new GVExtension();
                    cur.Deserialize(reader);
                    myExtensions.Add(cur);
                }

                int numRenderers = reader.ReadInt32();
                for (int i = 0; i < numRenderers; i++)
                {
                    GVRenderer cur = new GVRenderer();
                    cur.Deserialize(reader);
                    myRenderers.Add(cur);
                }
            }

            return true;
        }
    }
}
