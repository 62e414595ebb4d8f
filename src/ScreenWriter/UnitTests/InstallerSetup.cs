using System;
using System.IO;
using Microsoft.Win32;
using NUnit.Framework;

namespace ScreenWriter.UnitTests
{
    /// <summary>
    /// Does once what the installer has done before it loads ScreenWriter: records a new
    /// application data folder, holding Accounting/WININST and Accounting/Screen, in the
    /// registry, and sets TEMP for the log.
    /// </summary>
    [SetUpFixture]
    public class InstallerSetup
    {
        public static string ApplicationDataFolder;

        [OneTimeSetUp]
        public void RecordApplicationDataFolder()
        {
            ApplicationDataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(ApplicationDataFolder, "Accounting", "WININST"));
            Directory.CreateDirectory(Path.Combine(ApplicationDataFolder, "Accounting", "Screen"));
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Timberline\General"))
            {
                registryKey.SetValue("Application Data Directory", ApplicationDataFolder);
            }
            Environment.SetEnvironmentVariable("TEMP", ApplicationDataFolder);
        }
    }
}
