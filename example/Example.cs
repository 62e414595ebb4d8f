using System;
using System.Diagnostics;
using Microsoft.Win32;
using tsActivate;

namespace Example
{
    /// <summary>
    /// Does the installer's part and no more: records the application data folder in the registry,
    /// as the suite's installer does, then calls ScreenWriter and shows its trace.
    /// Example.exe &lt;application data folder&gt; activate &lt;activation xml&gt; &lt;support folder&gt;
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4 || args[1] != "activate")
            {
                Console.Error.WriteLine("usage: Example.exe <application data folder> activate <activation xml> <support folder>");
                return 2;
            }

            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Timberline\General"))
            {
                registryKey.SetValue("Application Data Directory", args[0]);
            }
            Trace.Listeners.Add(new ConsoleTraceListener());

            using (ScreenWriter screenWriter = new ScreenWriter())
            {
                Console.WriteLine(string.Format("GetWininstFolder: {0}", screenWriter.GetWininstFolder()));
                bool activated = screenWriter.ActivateApps(args[2], args[3]);
                Console.WriteLine(string.Format("ActivateApps: {0}", activated));
                return activated ? 0 : 1;
            }
        }
    }
}
