/*
 * Walks the device map the same way as the other adapter lookup, but the driver key must also
 * report DriverInstalled as "1", and a DriverVersion result is rewritten into a short form. The
 * four static properties differ only in the value name they request.
 */
using System;
using Microsoft.Win32;

namespace nVidia
{
    class Forceware
    {
        static string GetKey(string value)
        {
            try
            {
                RegistryKey mKeyOGL = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\VIDEO");
                // An absent device map gives "N/A". No match, or a caught exception such as a
                // missing MaxObjectNumber or requested value, gives null.
                if (mKeyOGL == null) return "N/A";

                int i = 0;
                Int32.TryParse(mKeyOGL.GetValue("MaxObjectNumber").ToString(), out i);

                // The bound is inclusive: a count of 2 visits Video0, Video1 and Video2, and an
                // unparsable count leaves only Video0.
                for (int j = 0; j <= i; j++)
                {
                    object o = mKeyOGL.GetValue("\\Device\\Video" + j.ToString());
                    if (o != null)
                    {
                        string s = o.ToString();
                        string reg = @"\Registry\Machine\";
                        string subkey = s.Substring(reg.Length);
                        RegistryKey mKey = Registry.LocalMachine.OpenSubKey(subkey);
                        if (mKey != null)
                        {
                            object o2 = mKey.GetValue("ProviderName");
                            if (o2 != null)
                            {
                                if (o2.ToString() == "NVIDIA")
                                {
                                    object o3 = mKey.GetValue("DriverInstalled");
                                    if (o3 != null)
                                    {
                                        // Compared as text, so the value must render exactly as
                                        // "1".
                                        if (o3.ToString() == "1")
                                        {
                                            string obj = mKey.GetValue(value).ToString();

                                            if (value == "DriverVersion")
                                            {
                                                // Keeps the character six from the end, then the two
                                                // characters four and three from the end, then a dot
                                                // and the last two: "31.0.15.3713" becomes "5" +
                                                // "37" + "." + "13", that is "537.13". Values
                                                // shorter than six characters throw and end in null.
                                                string end = obj.Substring(obj.Length - 2);
                                                return obj.Substring(obj.Length - 6, 1) + obj.Substring(obj.Length - 4, 2) + "." + end;
                                            }

                                            return obj;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;
        }

        public static string Version
        {
            get
            {
                return GetKey("DriverVersion");
            }
        }

        public static string DriverDate
        {
            get
            {
                return GetKey("DriverDate");
            }
        }

        public static string BiosString
        {
            get
            {
                return GetKey("HardwareInformation.BiosString");
            }
        }

        public static string AdapterString
        {
            get
            {
                return GetKey("HardwareInformation.AdapterString");
            }
        }
    }
}
