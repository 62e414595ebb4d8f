/*
 * Activates installed screen files listed in an XML activation file and adjusts Windows Installer
 * feature states during setup. ActivateApps finds the XML, falling back to a saved copy in the
 * WININST folder, and deserializes it. For each app the configuration accepts whose screen file
 * exists and that is not pre-activated (or is the TS screen), it passes the numeric use count and
 * activation code to a native DLL export. SetFeatureState writes an "Advertise" marker to the
 * registry when a feature is advertised, and ReinstallFeature later reads that marker, so
 * SetFeatureState must run first for any reinstall to happen. Messages go to Trace and to a log
 * file in TEMP that is opened on first use, and an AssemblyResolve handler added in the
 * constructor loads missing assemblies from the support directory.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;
using tsMsiActivationAccessor;
using System.Reflection;
using tsActivationDataObjects;

namespace tsActivate
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets code in another AppDomain use an instance through a
    /// proxy; call Dispose to remove the AppDomain-wide resolve handler and close the log file.
    /// </summary>
    public class ScreenWriter : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Filled by ActivateApps from the XML file and read only within that call.
        /// </summary>
        private Configuration _configuration;
        private string _strLogFile;
        /// <summary>
        /// Opened lazily by WriteLogString on the first message and kept open until Dispose or
        /// finalization.
        /// </summary>
        private StreamWriter _LogFileStream = null;

        /// <summary>
        /// Native export that writes one activation; ActivateTheScreenFile counts a return of 0 as
        /// success. Strings are marshalled as ANSI, the default when no CharSet is given.
        /// </summary>
        [DllImport(
      "Tsnstall.dll", EntryPoint = "TSD_SaveActivation", CallingConvention = CallingConvention.StdCall)]
        private static extern int TSD_SaveActivation(
          string appAbbr,
          string tempScreenFolder,
          string registrationName,
          int numUses,
          int activationCode,
          int useZero);

        [DllImport("Tsnstall.dll", EntryPoint = "TSD_SetApplCode", CallingConvention = CallingConvention.StdCall)]
        private static extern int TSD_SetApplCode(string appAbbr, string screenDir, int applCode);

        /// <summary>
        /// Probe folder for ResolveAssembly. It stays empty until ActivateApps stores its
        /// SupportDir argument, so earlier lookups combine to a bare file name resolved against the
        /// current directory.
        /// </summary>
        private string _supportDir = string.Empty;
        /// <summary>
        /// Marker written by SetFeatureStateInReg and compared by ReinstallFeature; both sides use
        /// this exact string.
        /// </summary>
        private static readonly string FEATURE_STATE_ADVERTISE = "Advertise";
        private static readonly string SUITE_CHAINER_REG_KEY = @"SOFTWARE\Sage\SuiteChainer";

        /// <summary>
        /// The resolve event is hooked at construction, so assembly probing in the support folder
        /// covers every later call on this instance.
        /// </summary>
        public ScreenWriter()
        {
            // Dispose removes the handler again.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveAssembly);
        }        

        /// <summary>
        /// Closes the log if Dispose was never called. Exceptions are swallowed because an
        /// exception escaping a finalizer ends the process.
        /// </summary>
        ~ScreenWriter()
        {
            try
            {
                if (_LogFileStream != null)
                {
                    _LogFileStream.Close();
                }
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            try
            {
                Trace.WriteLine("ScreenWriter Dispose");
                // A freshly created delegate still removes the one added in the constructor,
                // because delegates compare equal when their target and method match.
                AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(ResolveAssembly);

                if (_LogFileStream != null)
                {
                    _LogFileStream.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the WININST folder under the application data folder, or an empty string if the
        /// lookup throws. ActivateApps combines an empty result with the file name, which leaves
        /// the bare relative name AccActivation.xml.
        /// </summary>
        public string GetWininstFolder()
        {
            Trace.WriteLine("=> tsActivate.ScreenWriter.GetWininstFolder()");
            string wininstFolder = string.Empty;
            try
            {
                wininstFolder = Path.Combine(tsMsiActivationAccessorClass.GetApplicationDataFolder(), @"Accounting\WININST");
            }
            catch (Exception e)
            {
                WriteLogString(string.Format("Exception in GetWininstFolder:\t{0}\n{1}", e.Message, e.StackTrace));
                wininstFolder = string.Empty;
            }
            if (string.Empty == wininstFolder)
            {
                WriteLogString("tsActivate.ScreenWriter.GetWininstFolder(): empty WininstFolder path!");
            }
            return wininstFolder;
        }

        /// <summary>
        /// Returns false if any selected app fails to activate or if an exception escapes the steps
        /// below. A missing screen file is only logged and does not clear success. After a failed
        /// app the loop goes on to the remaining apps, but an exception ends the run at that point.
        /// </summary>
        public bool ActivateApps(string XmlFile, string SupportDir)
        {
            bool success = true;

            Trace.WriteLine("=> tsActivate.ScreenWriter.ActivateApps()");
            try
            {
                WriteLogString(string.Format("SupportDir is:\t\t\t{0}", SupportDir));
                WriteLogString(string.Format("XmlFile is:\t\t\t{0}", XmlFile));

                // Computed before the existence check because it serves both as the fallback
                // source and as the copy target.
                string wininstCopy = Path.Combine(GetWininstFolder(), "AccActivation.xml");

                if (!File.Exists(XmlFile))
                {
                    WriteLogString(string.Format("Could not find:\t\t\t{0}", XmlFile));
                    WriteLogString(string.Format("Looking for activation file:\t\t\t{0}", wininstCopy));

                    if (File.Exists(wininstCopy))
                    {
                        WriteLogString(string.Format("Found file:\t\t\t{0}", wininstCopy));

                        XmlFile = wininstCopy;
                    }
                    else
                    {
                        // Caught below, so the caller gets false and the log holds this message.
                        throw new Exception("Could not find an activation xml file.");
                    }
                }
                else
                {
                    // A fresh activation file always replaces the copy left by an earlier run. It is
                    // read whole before the copy is written, so the copy itself may be given; a
                    // failed copy only gets logged, and the given file is still used.
                    try
                    {
                        File.WriteAllBytes(wininstCopy, File.ReadAllBytes(XmlFile));
                    }
                    catch (Exception e)
                    {
                        WriteLogString(string.Format("Could not copy to:\t\t\t{0}\n{1}", wininstCopy, e.Message));
                    }
                }

                // Stored before deserializing, so any assembly the runtime cannot find from here
                // on is probed in SupportDir by ResolveAssembly.
                _supportDir = SupportDir;
                _configuration = Configuration.DeSerialize(XmlFile);

                // One registration name, read once from the configuration, is used for every app
                // activated in this run.
                string regName = _configuration.RegistrationName.ToString();
                string message;

                foreach (AccountingApp aApp in _configuration.AccountingApps)
                {
                    // Apps the configuration rejects are skipped without a log line.
                    if (_configuration.IsValidAppToInstall(aApp))
                    {
                        WriteLogString("");
                        message = string.Format("{0} is a valid app to install.", aApp.FullAppName);
                        WriteLogString(message);

                        // get some values we need
                        string screenName = aApp.ScreenName;
                        string ActivationCode = aApp.ActivationCode;
                        // GetScreenFolder ends in a backslash, so the name is appended directly:
                        // folder X:\Data\Accounting\Screen\ and screen TS give
                        // X:\Data\Accounting\Screen\TS.scr.
                        string screenFilePath = GetScreenFolder() + screenName + ".scr";
                        string NumUses = aApp.NumUses;
                        // A non-empty override replaces the app's own use count; an empty override
                        // keeps NumUses.
                        if (aApp.OverrideNumUses != "")
                            NumUses = aApp.OverrideNumUses;

                        if (!File.Exists(screenFilePath))
                        {
                            message = string.Format("The file {0} does not exist.", screenFilePath);
                            WriteLogString(message);
                        }
                        else
                        {
                            message = string.Format("The file {0} exists on the machine.", screenFilePath);
                            WriteLogString(message);

                            // Apps with PreActivated equal to 1 are skipped, except the TS screen,
                            // which is always activated here.
                            if (aApp.PreActivated != 1 || aApp.ScreenName == "TS")
                            {
                                if (!ActivateTheScreenFile(screenName, NumUses, ActivationCode, regName))
                                {
                                    // something happened setting things up, log it and set success to false
                                    message = string.Format("{0} did not activate.  Number of Uses: {1}, Activation Code: {2}, Registration Name: {3}.", screenName, NumUses, ActivationCode, regName);
                                    WriteLogString(message);
                                    message = string.Format("{0} did not activate.  Number of Uses: {1}, Activation Code: {2}, Registration Name: {3}.\n\nTry using 'Change Registration or Uses' under the TS-Main 'tools' menu to activate the screen file.", screenName, NumUses, ActivationCode, regName);
                                    // The dialog is modal, so the run waits for the user after
                                    // each failing app.
                                    MessageBox.Show(message);
                                    success = false;
                                }
                                else
                                {
                                    message = string.Format("{0} activated successfully.", screenName);
                                    WriteLogString(message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace.
                WriteLogString(ex.Message);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Reads the feature's installed state for the install handle. Only when the state is
        /// advertised does it write the registry marker, set the install level to 1 and request a
        /// local install of the feature. Each failing Windows Installer call is logged with a
        /// mapped message. A failure to set the level does not stop the state request, and nothing
        /// is reported back to the caller.
        /// </summary>
        public void SetFeatureState(uint hInstall, string sFeature)
        {
            Trace.WriteLine("=> ScreenWriter.SetFeatureState()");

            try
            {
                // Detect state of Suite Services, SuiteScripting or TsSvr
                int iInstalled, iAction;
                // A non-zero return is an error code; iInstalled is used only on success.
                int uiRet = TsMsiApiAssembly.TsMsiApi.MsiGetFeatureState(hInstall, sFeature, out iInstalled, out iAction);
                if (0 != uiRet)
                {
                    Trace.WriteLine(string.Format("\tMsiGetFeatureState Failed on {0}", sFeature));
                    WriteLogString(string.Format("\tMsiGetFeatureState Failed on {0}", sFeature));
                    string sMessage;
                    switch (uiRet)
                    {
                        case TsMsiApiAssembly.TsMsiApi.ERROR_INVALID_PARAMETER:
                            sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INVALID_PARAMETER;
                            break;

                        case TsMsiApiAssembly.TsMsiApi.ERROR_UNKNOWN_FEATURE:
                            sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_UNKNOWN_FEATURE;
                            break;

                        // Codes not listed above are reported with the unknown-feature text.
                        default:
                            sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_UNKNOWN_FEATURE;
                            break;
                    }
                    sMessage = string.Format("\t**** Error {0}: {1} ****", uiRet, sMessage);
                    Trace.WriteLine(sMessage);
                    WriteLogString(sMessage) ;
                }
                else
                {
                    Trace.WriteLine("MsiGetFeatureState Succeeded!");
                    if (iInstalled == TsMsiApiAssembly.TsMsiApi.INSTALLSTATE_ADVERTISED)
                    {
                        // Save state of Suite Services, SuiteScripting or TsSvr in registry
                        string sFeatureState = FEATURE_STATE_ADVERTISE;
                        // The marker is written before the level and state calls, so it is present
                        // even if those calls fail. If the registry write throws, the outer catch
                        // logs it and the calls below are skipped.
                        SetFeatureStateInReg(sFeatureState);
                        Trace.WriteLine(string.Format("Feature State set to {0} in TsSvrState value under {1} key in the registry.", sFeatureState, SUITE_CHAINER_REG_KEY));

                        // Set Install Level to installed any Suite Service features
                        uiRet = TsMsiApiAssembly.TsMsiApi.MsiSetInstallLevel(hInstall, 1);
                        if (0 != uiRet)
                        {
                            Trace.WriteLine("\tMsiSetInstallLevel Failed");
                            WriteLogString("\tMsiSetInstallLevel Failed");
                            string sMessage;
                            switch (uiRet)
                            {
                                case TsMsiApiAssembly.TsMsiApi.ERROR_INVALID_HANDLE:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INVALID_HANDLE;
                                    break;
                                case TsMsiApiAssembly.TsMsiApi.ERROR_FUNCTION_FAILED:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_FUNCTION_FAILED;
                                    break;
                                // Codes not listed above are reported with the function-failed
                                // text.
                                default:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_FUNCTION_FAILED;
                                    break;
                            }
                            sMessage = string.Format("\t**** Error {0}: {1} ****", uiRet, sMessage);
                            Trace.WriteLine(sMessage);
                            WriteLogString(sMessage);
                        }
                        else
                        {
                            Trace.WriteLine("MsiSetInstallLevel Succeeded!");
                        }

                        // Include any Suite Service features
                        uiRet = TsMsiApiAssembly.TsMsiApi.MsiSetFeatureState(hInstall, sFeature, TsMsiApiAssembly.TsMsiApi.INSTALLSTATE_LOCAL);
                        if (0 != uiRet)
                        {
                            Trace.WriteLine(string.Format("\tMsiSetFeatureState Failed on {0}", sFeature));
                            WriteLogString(string.Format("\tMsiSetFeatureState Failed on {0}", sFeature));
                            string sMessage;
                            switch (uiRet)
                            {
                                case TsMsiApiAssembly.TsMsiApi.ERROR_FUNCTION_FAILED:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_FUNCTION_FAILED;
                                    break;
                                case TsMsiApiAssembly.TsMsiApi.ERROR_INVALID_HANDLE:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INVALID_HANDLE;
                                    break;
                                case TsMsiApiAssembly.TsMsiApi.ERROR_INVALID_PARAMETER:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INVALID_PARAMETER;
                                    break;
                                case TsMsiApiAssembly.TsMsiApi.ERROR_UNKNOWN_FEATURE:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_UNKNOWN_FEATURE;
                                    break;
                                // Codes not listed above fall back to the unknown-feature text.
                                default:
                                    sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_UNKNOWN_FEATURE;
                                    break;
                            }
                            sMessage = string.Format("\t**** Error {0}: {1} ****", uiRet, sMessage);
                            Trace.WriteLine(sMessage);
                            WriteLogString(sMessage);
                        }
                        else
                        {
                            Trace.WriteLine("MsiSetFeatureState Succeeded!");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                WriteLogString(e.Message);
            }

            Trace.WriteLine("<= ScreenWriter.SetFeatureState()");
        }

        /// <summary>
        /// Reinstalls the feature, with the file, machine data, package and user data modes
        /// combined, only when the registry marker reads Advertise; otherwise it does nothing.
        /// Failures are logged and never thrown.
        /// </summary>
        public void ReinstallFeature(string sProduct, string sFeature, string SupportDir)
        {
            Trace.WriteLine("=> ScreenWriter.ReinstallFeature()");

            try
            {
                // Check to see if there is Suite Server
                string sFeatureState = GetFeatureStateFromReg();
                Trace.WriteLine(string.Format("TsSvr Feature State = {0}", sFeatureState));

                if (sFeatureState == FEATURE_STATE_ADVERTISE)
                {
                    // Reinstallation flags set to initialization string, which reinstall all.
                    uint uiReinstallMode = TsMsiApiAssembly.TsMsiApi.REINSTALLMODE_FILEEQUALVERSION
                                             | TsMsiApiAssembly.TsMsiApi.REINSTALLMODE_MACHINEDATA
                                             | TsMsiApiAssembly.TsMsiApi.REINSTALLMODE_PACKAGE
                                             | TsMsiApiAssembly.TsMsiApi.REINSTALLMODE_USERDATA;

                    Trace.WriteLine(string.Format("Call MsiReinstallFeature(sProduct={0},sFeature={1},uiReinstallMode={2})",
                                                  sProduct, sFeature, uiReinstallMode));
                    // A non-zero result selects one of the messages below.
                    int uiRet = TsMsiApiAssembly.TsMsiApi.MsiReinstallFeature(sProduct, sFeature, uiReinstallMode);

                    if (0 != uiRet )
                    {
                        Trace.WriteLine("\tMsiReinstallFeature Failed");
                        WriteLogString("\tMsiSReinstallFeature Failed");
                        string sMessage;
                        switch (uiRet)
                        {
                            case TsMsiApiAssembly.TsMsiApi.ERROR_INSTALL_FAILURE:
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INSTALL_FAILURE;
                                break;
                            case TsMsiApiAssembly.TsMsiApi.ERROR_INVALID_PARAMETER:
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INVALID_PARAMETER;
                                break;
                            case TsMsiApiAssembly.TsMsiApi.ERROR_INSTALL_SERVICE_FAILURE:
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INSTALL_SERVICE_FAILURE;
                                break;
                            case TsMsiApiAssembly.TsMsiApi.ERROR_INSTALL_SUSPEND:
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INSTALL_SUSPEND;
                                break;
                            case TsMsiApiAssembly.TsMsiApi.ERROR_INSTALL_USEREXIT:
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INSTALL_USEREXIT;
                                break;
                            case TsMsiApiAssembly.TsMsiApi.ERROR_UNKNOWN_FEATURE:
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_UNKNOWN_FEATURE;
                                break;
                            case TsMsiApiAssembly.TsMsiApi.ERROR_UNKNOWN_PRODUCT:
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_UNKNOWN_PRODUCT;
                                break;
                            default:
                                // Codes not listed above are reported as a general install
                                // failure.
                                sMessage = TsMsiApiAssembly.TsMsiApi.ERROR_MSG_INSTALL_FAILURE;
                                break;
                        }
                        sMessage = string.Format("\t**** Error {0}: {1} ****", uiRet, sMessage);
                        Trace.WriteLine(sMessage);
                        WriteLogString(sMessage);
                    }
                    else
                    {
                        Trace.WriteLine("MsiReinstallFeature Succeeded!");
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                WriteLogString(e.Message);
            }
            Trace.WriteLine("<= ScreenWriter.ReinstallFeature()");
        }

        /// <summary>
        /// Writes the marker to the fixed TsSvrState value. OpenSubKey returns null when the key
        /// does not exist, and in that case nothing is written and the key is not created.
        /// </summary>
        private void SetFeatureStateInReg(string sFeatureState)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(SUITE_CHAINER_REG_KEY,
                                                                       RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (null != registryKey)
            {
                Trace.WriteLine(string.Format("SetFeatureStateInReg({0}) - {1} registry key opened.",
                                              sFeatureState, SUITE_CHAINER_REG_KEY));

                registryKey.SetValue("TsSvrState", sFeatureState);
                Trace.WriteLine(string.Format("SetValue(TsSvrState, {0}) - TsSvrState set under {1} registry key.",
                                              sFeatureState, SUITE_CHAINER_REG_KEY));
                registryKey.Close();
            }
        }

        private void SetFeatureStateInReg(string sFeature, string sFeatureState)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(SUITE_CHAINER_REG_KEY,
                                                                       RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (null != registryKey)
            {
                Trace.WriteLine(string.Format("SetFeatureStateInReg({0}) - {1} registry key opened.",
                                              sFeatureState, SUITE_CHAINER_REG_KEY));

                registryKey.SetValue(sFeature, sFeatureState);
                Trace.WriteLine(string.Format("SetValue({0}, {1}) - {0} set under {2} registry key.",
                                              sFeature, sFeatureState, SUITE_CHAINER_REG_KEY));
                registryKey.Close();
            }
        }

        /// <summary>
        /// Returns an empty string when the key is missing. An empty string never equals the
        /// marker, so ReinstallFeature then does nothing.
        /// </summary>
        private string GetFeatureStateFromReg()
        {
            // check registry for Suite Server installation
            string sFeatureState = string.Empty;
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(SUITE_CHAINER_REG_KEY);
            if (null != registryKey)
            {
                Trace.WriteLine(string.Format("GetFeatureStateFromReg() - {0} registry key opened.",
                                              SUITE_CHAINER_REG_KEY));

                sFeatureState = registryKey.GetValue("TsSvrState").ToString();
                Trace.WriteLine(string.Format(
                                  "GetValue(TsSvrState) - TsSvrState value {0} obtained from registry.",
                                  sFeatureState));
                registryKey.Close();
            }
            return sFeatureState;
        }

        /// <summary>
        /// Builds the screen folder from the application data directory value and ends it with a
        /// backslash so callers can append file names directly. Returns an empty string when the
        /// key is missing.
        /// </summary>
        private string GetScreenFolder()
        {
            string screenFolder = string.Empty;
            RegistryKey HklmKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Timberline\General");
            if (HklmKey != null)
            {
                screenFolder = HklmKey.GetValue("Application Data Directory").ToString() + @"\Accounting\Screen\";
                HklmKey.Close();
            }
            return screenFolder;
        }

        /// <summary>
        /// Same lookup as GetScreenFolder but one level up. ActivateTheScreenFile passes this
        /// folder, not the screen folder, as the native call's tempScreenFolder argument.
        /// </summary>
        private string GetAccountingFolder()
        {
            string accountingFolder = string.Empty;
            RegistryKey HklmKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Timberline\General");
            if (HklmKey != null)
            {
                accountingFolder = HklmKey.GetValue("Application Data Directory").ToString() + @"\Accounting\";
                HklmKey.Close();
            }
            return accountingFolder;
        }

        /// <summary>
        /// Returns true only when the native call returns 0. iRet starts at -1, so a non-numeric
        /// code or use count, or any exception, gives false. Example: NumUses "99999999999" passes
        /// the digit check, but Convert.ToInt32 throws an OverflowException, which is logged and
        /// yields false.
        /// </summary>
        private bool ActivateTheScreenFile(string ScreenName, string NumUses, string ActivationCode, string RegistrationName)
        {
            int iRet = -1;

            try
            {
                // IsStringNumeric may turn an empty string into "0" through ref, so an empty code
                // or use count is sent as 0.
                if (IsStringNumeric(ref ActivationCode) && IsStringNumeric(ref NumUses))
                {
                    int iNumUses = System.Convert.ToInt32(NumUses, 10);
                    int iActivationCode = System.Convert.ToInt32(ActivationCode, 10);

                    string accountingFolder = GetAccountingFolder();

                    iRet = TSD_SaveActivation(ScreenName, accountingFolder, RegistrationName, iNumUses, iActivationCode,
                                              0);
                }
            }
            catch (Exception e)
            {
                WriteLogString(e.Message);
            }
            return (0 == iRet);
        }

        /// <summary>
        /// Accepts only strings in which every character passes Char.IsDigit, so a sign, space or
        /// decimal point fails: "12a" stops at 'a' and "-5" fails on '-'. An empty string is
        /// replaced with "0" through ref and counts as numeric, and a null string throws inside the
        /// try and returns false.
        /// </summary>
        private bool IsStringNumeric(ref string myString)
        {
            bool myReturn = true;

            try
            {
                if (myString.Length == 0)
                    myString = "0";

                foreach (char c in myString)
                {
                    if (myReturn)
                        myReturn = Char.IsDigit(c);
                    else
                        break;
                }
            }
            catch
            {
                myReturn = false;
            }

            return myReturn;
        }

        /// <summary>
        /// Loads a requested assembly by its simple name from _supportDir. Returning null lets the
        /// runtime report the load failure as usual. Example: a request for
        /// "tsActivationDataObjects, Version=..., Culture=neutral" is split at the commas, keeps
        /// "tsActivationDataObjects" and loads that name plus .dll from the support folder.
        /// </summary>
        private Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            try
            {
                string[] words = args.Name.Split(',');

                string sPath = Path.Combine(_supportDir, words[0]);

                // special case for Xml Serializers DLLs
                if (sPath.EndsWith("XmlSerializers"))
                {
                    sPath = Path.ChangeExtension(sPath, ".dll");
                }
                else
                {
                    sPath = string.Format("{0}.dll", sPath);
                }

                // A missing or unloadable file throws here and is logged in the catch.
                return Assembly.LoadFrom(sPath);
            }
            catch (Exception e)
            {
                WriteLogString(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Creates the log in the TEMP folder on first use. File.CreateText overwrites an existing
        /// file, so the first message of each new instance truncates the log from an earlier run.
        /// Every line is flushed at once, so the file stays current if the process ends abruptly.
        /// </summary>
        private void WriteLogString(string strMessage)
        {
            try
            {
                if (_LogFileStream == null)
                {
                    // If TEMP is unset, Path.Combine throws on the null value and the catch only
                    // traces it. The stream stays null, so the next call tries again.
                    string strTempPath = Environment.GetEnvironmentVariable("TEMP");
                   
                    _strLogFile = Path.Combine(strTempPath, "Timberline Screen Writer.log");
                    _LogFileStream = File.CreateText(_strLogFile);
                    _LogFileStream.WriteLine("****ActivateApps Log****");
                    _LogFileStream.Flush();
                }

                Trace.WriteLine(strMessage);
                _LogFileStream.WriteLine(strMessage);
                _LogFileStream.Flush();
            }
            catch (Exception e)
            {
                // Failures go only to Trace, because logging them through the same file could fail
                // the same way.
                Trace.WriteLine(
                  string.Format("screenWriter.WriteLogString exception:\n{0}\n{1}", e.Message, e.StackTrace));
            }
        }
    }
}
