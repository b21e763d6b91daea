/*
 * Loads strings from a text file, one per line, and looks them up by number, falling back to "$"
 * plus the number when out of range. ReadStringFile must run before GetString, since only it
 * creates myStrings.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SolneVel
{
    public class LocalizedStrings
    {
        public static int BASE_STRING_INDEX = 99;

        public ObservableCollection<string> myStrings { get; set; }

        public string GetString(int value, bool useBase = true)
        {
            // With the base of 99, value 105 gives index 6.
            int index = value - (useBase ? BASE_STRING_INDEX : 0);

            if (index < 0 || index >= myStrings.Count)
                return "$" + value;
            return myStrings.ElementAt(index);
        }

        public void ReadStringFile(string path)
        {
            // A missing file leaves an empty collection, so every lookup falls back.
            myStrings = new ObservableCollection<string>();
            if (File.Exists(path))
            {
                using (StreamReader sr = File.OpenText(path))
                {
                    string s = null;
                    while ((s = sr.ReadLine()) != null)
                    {
                        // The text between the first two quotes is kept. Lines without a quote are
                        // skipped, so indexes count only quoted lines.
                        string[] components = s.Split('"');
                        if (components.Length > 1)
                        {
                            myStrings.Add(components[1]);
                        }
                    }

                    sr.Close();
                }
            }
        }
    }
}
