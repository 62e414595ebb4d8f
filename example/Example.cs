/*
 * Checks the command and its argument count, records the application data folder under
 * HKLM\SOFTWARE\Timberline\General, and for setfeature and reinstall also makes sure the
 * SuiteChainer key exists. It then sends Trace output to the console and makes one ScreenWriter
 * call: SetFeatureState, ReinstallFeature, or GetWininstFolder followed by ActivateApps. The exit
 * code is 2 for bad usage, 1 when activation returns false, and 0 otherwise.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using tsActivate;

namespace Example
{
    /// <summary>
    /// Does the installer's part and no more: records the application data folder in the registry,
    /// as the suite's installer does, then calls ScreenWriter and shows its trace.
    /// </summary>
    public class Program
    {
        private const string USAGE = "usage: Example.exe <application data folder> activate <activation xml> <support folder>\n"
                                     + "       Example.exe <application data folder> setfeature <install handle> <feature>\n"
                                     + "       Example.exe <application data folder> reinstall <product code> <feature> <support folder>";

        public static int Main(string[] args)
        {
            // With fewer than two arguments the command is empty, which fails every case below and
            // leads to the usage text.
            string command = args.Length > 1 ? args[1] : string.Empty;
            // Each command needs an exact count, so "folder activate a.xml support" passes with 4
            // arguments, while one extra argument is rejected.
            if (!((command == "activate" && args.Length == 4) || (command == "setfeature" && args.Length == 4)
                  || (command == "reinstall" && args.Length == 5)))
            {
                Console.Error.WriteLine(USAGE);
                return 2;
            }

            // CreateSubKey opens the key if it exists and creates it if not; the value is written
            // before any ScreenWriter is created.
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Timberline\General"))
            {
                registryKey.SetValue("Application Data Directory", args[0]);
            }
            if (command != "activate")
            {
                // SetFeatureState opens this key and never creates it.
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Sage\SuiteChainer").Close();
            }
            // Added before the ScreenWriter calls so that their trace shows on the console.
            Trace.Listeners.Add(new ConsoleTraceListener());

            using (ScreenWriter screenWriter = new ScreenWriter())
            {
                if (command == "setfeature")
                {
                    // uint.Parse throws on a non-numeric or negative handle before any feature is
                    // touched.
                    screenWriter.SetFeatureState(uint.Parse(args[2]), args[3]);
                    return 0;
                }
                if (command == "reinstall")
                {
                    screenWriter.ReinstallFeature(args[2], args[3], args[4]);
                    return 0;
                }

                Console.WriteLine(string.Format("GetWininstFolder: {0}", screenWriter.GetWininstFolder()));
                bool activated = screenWriter.ActivateApps(args[2], args[3]);
                Console.WriteLine(string.Format("ActivateApps: {0}", activated));
                // Returning inside the using block still disposes screenWriter.
                return activated ? 0 : 1;
            }
        }
    }
}
