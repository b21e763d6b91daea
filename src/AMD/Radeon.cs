/*
 * Reads AMD Radeon driver details from the Windows registry: each property asks GetKey for one
 * value name, and GetKey walks the video device map to the first adapter whose provider is AMD.
 */
using System;
using Microsoft.Win32;

namespace AMD
{
    internal class Radeon
    {
        private static String GetKey(String value)
        {
            try
            {
                RegistryKey video_key = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\VIDEO", false);
                // Without the device map there is nothing to search, so this returns "N/A" instead
                // of the null used for other misses.
                if (video_key == null)
                {
                    return "N/A";
                }
                int max_value;
                // If parsing fails, max_value stays 0 and only Video0 is checked; the bound is
                // inclusive.
                Int32.TryParse(video_key.GetValue("MaxObjectNumber").ToString(), out max_value);
                for (int i = 0; i <= max_value; i++)
                {
                    object device_key_object = video_key.GetValue(@"\Device\Video" + i);
                    if (device_key_object != null)
                    {
                        String device_key_name = device_key_object.ToString();
                        String removeForwardSlash = @"\Registry\Machine\";
                        // Strips the prefix by length alone, so \Registry\Machine\X becomes X, a
                        // path under LocalMachine.
                        String device_key = device_key_name.Substring(removeForwardSlash.Length);
                        RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(device_key);
                        if (registryKey != null)
                        {
                            object providerName = registryKey.GetValue("ProviderName");
                            if (providerName != null && providerName.ToString() == "Advanced Micro Devices, Inc.")
                            {
                                return registryKey.GetValue(value).ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Missing values end up here too, because ToString on a null GetValue result
                // throws; the caller then gets null.
                Console.WriteLine(ex.Message);
            }
            return null;
        }

        public static String Version { get { return GetKey("RadeonSoftwareVersion"); } }
        public static String DriverDate { get { return GetKey("DriverDate"); } }
        public static String Software { get { return GetKey("RadeonSoftwareEdition"); } }
    }
}
