using System;
using Microsoft.Win32;

namespace tsMsiActivationAccessor
{
    /// <summary>
    /// Reads the folders that the suite's installer records in the registry.
    /// </summary>
    public class tsMsiActivationAccessorClass
    {
        private static readonly string GENERAL_REG_KEY = @"SOFTWARE\Timberline\General";
        private static readonly string APPLICATION_DATA_VALUE = "Application Data Directory";

        /// <summary>
        /// The application data folder, from the value that ScreenWriter.GetScreenFolder reads too.
        /// Throws when the key or the value is missing.
        /// </summary>
        public static string GetApplicationDataFolder()
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(GENERAL_REG_KEY))
            {
                if (null == registryKey)
                {
                    throw new InvalidOperationException(string.Format("The registry key {0} is missing.", GENERAL_REG_KEY));
                }

                object folder = registryKey.GetValue(APPLICATION_DATA_VALUE);
                if (null == folder)
                {
                    throw new InvalidOperationException(string.Format("The registry value {0} is missing under {1}.",
                                                                      APPLICATION_DATA_VALUE, GENERAL_REG_KEY));
                }
                return folder.ToString();
            }
        }
    }
}
