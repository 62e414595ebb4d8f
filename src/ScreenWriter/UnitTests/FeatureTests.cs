/*
 * Tests ScreenWriter's SetFeatureState and ReinstallFeature through their effects on the
 * TsSvrState registry value and through the trace text. MSI_FEATURES is set once for the fixture.
 * Before each test the SuiteChainer key is recreated empty and a fresh StringWriter listener is
 * attached to Trace; it is detached afterwards. In each test, SetFeatureState runs on install
 * handle 1 before any reinstall.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using NUnit.Framework;
using TsMsiApiAssembly;

namespace ScreenWriter.UnitTests
{
    /// <summary>
    /// SetFeatureState and ReinstallFeature on the Windows Installer stand-in, whose session holds
    /// the features that MSI_FEATURES lists; ScreenWriter's trace tells what it did.
    /// </summary>
    [TestFixture]
    public class FeatureTests
    {
        /// <summary>
        /// Key where SetFeatureState records the TsSvrState value.
        /// </summary>
        private const string SuiteChainerKey = @"SOFTWARE\Sage\SuiteChainer";
        private const string Product = "{11111111-2222-3333-4444-555555555555}";
        private StringWriter _trace;
        private TextWriterTraceListener _listener;

        [OneTimeSetUp]
        public void ListTheSessionsFeatures()
        {
            // A process-wide variable, so one setting holds for every test in the fixture.
            Environment.SetEnvironmentVariable("MSI_FEATURES", "TsSvr=1,SuiteScripting=3");
        }

        [SetUp]
        public void CreateTheSuiteChainerKey()
        {
            // With false, a missing key does not throw; recreating it empty stops a TsSvrState
            // value from an earlier test reaching this one.
            Registry.LocalMachine.DeleteSubKeyTree(SuiteChainerKey, false);
            Registry.LocalMachine.CreateSubKey(SuiteChainerKey).Close();
            // A new writer for each test means the trace checks see only this test's output.
            _trace = new StringWriter();
            _listener = new TextWriterTraceListener(_trace);
            Trace.Listeners.Add(_listener);
        }

        [TearDown]
        public void RemoveTheListener()
        {
            // Trace.Listeners is global, so a listener that is not removed would keep collecting
            // output after its test.
            Trace.Listeners.Remove(_listener);
        }

        private static object TsSvrState()
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(SuiteChainerKey))
            {
                // GetValue returns null for a missing value, which the tests read as nothing
                // recorded.
                return registryKey.GetValue("TsSvrState");
            }
        }

        [Test]
        public void ReinstallsAFeatureThatWasAdvertisedAtInstall()
        {
            using (tsActivate.ScreenWriter screenWriter = new tsActivate.ScreenWriter())
            {
                screenWriter.SetFeatureState(1, "TsSvr");
                // TsSvr is listed as 1, equal to INSTALLSTATE_ADVERTISED, and is recorded as
                // "Advertise".
                Assert.AreEqual("Advertise", TsSvrState());
                int installed, action;
                TsMsiApi.MsiGetFeatureState(1, "TsSvr", out installed, out action);
                // After SetFeatureState, the installed state reads INSTALLSTATE_LOCAL instead of
                // the listed advertised state.
                Assert.AreEqual(TsMsiApi.INSTALLSTATE_LOCAL, installed);

                screenWriter.ReinstallFeature(Product, "TsSvr", TestContext.CurrentContext.TestDirectory);
            }
            StringAssert.Contains("MsiReinstallFeature Succeeded!", _trace.ToString());
        }

        [Test]
        public void LeavesAFeatureThatIsNotAdvertisedAlone()
        {
            using (tsActivate.ScreenWriter screenWriter = new tsActivate.ScreenWriter())
            {
                // SuiteScripting is listed as 3, equal to INSTALLSTATE_LOCAL, so no TsSvrState is
                // written and the reinstall below makes no MsiReinstallFeature call.
                screenWriter.SetFeatureState(1, "SuiteScripting");
                Assert.IsNull(TsSvrState());

                screenWriter.ReinstallFeature(Product, "SuiteScripting", TestContext.CurrentContext.TestDirectory);
            }
            StringAssert.DoesNotContain("MsiReinstallFeature", _trace.ToString());
        }

        [Test]
        public void LogsTheErrorOfAnUnknownFeature()
        {
            using (tsActivate.ScreenWriter screenWriter = new tsActivate.ScreenWriter())
            {
                screenWriter.SetFeatureState(1, "NoSuchFeature");
            }
            // 1606 is ERROR_UNKNOWN_FEATURE; it is logged and not thrown, because the using block
            // completes.
            StringAssert.Contains("**** Error 1606:", _trace.ToString());
            Assert.IsNull(TsSvrState());
        }
    }
}
