/*
 * Holds msi.dll entry points as P/Invoke declarations, together with the numbers they return or
 * take. Each function returns a Win32 error code as an int, where 0 means success, and the
 * ERROR_MSG strings pair with the codes that share their suffix. MsiGetFeatureState,
 * MsiSetInstallLevel and MsiSetFeatureState need an install session handle, while
 * MsiReinstallFeature works by product code. No CharSet is given, so strings are marshalled as
 * ANSI.
 */
using System.Runtime.InteropServices;

namespace TsMsiApiAssembly
{
    /// <summary>
    /// Calls into Windows Installer (msi.dll) and its return codes, states and reinstall modes.
    /// </summary>
    public class TsMsiApi
    {
        /// <summary>
        /// Return codes of the functions below.
        /// </summary>
        public const int ERROR_INVALID_HANDLE = 6;
        public const int ERROR_INVALID_PARAMETER = 87;
        public const int ERROR_INSTALL_SERVICE_FAILURE = 1601;
        public const int ERROR_INSTALL_USEREXIT = 1602;
        public const int ERROR_INSTALL_FAILURE = 1603;
        public const int ERROR_INSTALL_SUSPEND = 1604;
        public const int ERROR_UNKNOWN_PRODUCT = 1605;
        public const int ERROR_UNKNOWN_FEATURE = 1606;
        public const int ERROR_FUNCTION_FAILED = 1627;

        /// <summary>
        /// Each message goes with the code of the same name, such as ERROR_MSG_UNKNOWN_FEATURE for
        /// ERROR_UNKNOWN_FEATURE (1606).
        /// </summary>
        public const string ERROR_MSG_INVALID_HANDLE = "The install handle is not valid.";
        public const string ERROR_MSG_INVALID_PARAMETER = "A parameter passed to Windows Installer is not valid.";
        public const string ERROR_MSG_INSTALL_SERVICE_FAILURE = "The Windows Installer service could not be reached.";
        public const string ERROR_MSG_INSTALL_USEREXIT = "The user cancelled the installation.";
        public const string ERROR_MSG_INSTALL_FAILURE = "The installation failed.";
        public const string ERROR_MSG_INSTALL_SUSPEND = "The installation is suspended and not finished.";
        public const string ERROR_MSG_UNKNOWN_PRODUCT = "The product is not installed.";
        public const string ERROR_MSG_UNKNOWN_FEATURE = "The feature is not known to this product.";
        public const string ERROR_MSG_FUNCTION_FAILED = "The function failed while the installer ran.";

        /// <summary>
        /// Values that MsiGetFeatureState reports and that MsiSetFeatureState takes.
        /// </summary>
        public const int INSTALLSTATE_ADVERTISED = 1;
        public const int INSTALLSTATE_LOCAL = 3;

        /// <summary>
        /// Bit flags combined with |; all four together give 0x8 | 0x80 | 0x100 | 0x400 = 0x588.
        /// </summary>
        public const uint REINSTALLMODE_FILEEQUALVERSION = 0x8;
        public const uint REINSTALLMODE_MACHINEDATA = 0x80;
        public const uint REINSTALLMODE_USERDATA = 0x100;
        public const uint REINSTALLMODE_PACKAGE = 0x400;

        [DllImport("msi.dll")]
        public static extern int MsiGetFeatureState(uint hInstall, string feature, out int installed, out int action);

        [DllImport("msi.dll")]
        public static extern int MsiSetInstallLevel(uint hInstall, int level);

        [DllImport("msi.dll")]
        public static extern int MsiSetFeatureState(uint hInstall, string feature, int state);

        [DllImport("msi.dll")]
        public static extern int MsiReinstallFeature(string product, string feature, uint reinstallMode);
    }
}
