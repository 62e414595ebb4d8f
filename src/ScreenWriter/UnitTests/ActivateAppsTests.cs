/*
 * Tests ActivateApps against the application data folder that InstallerSetup records once for the
 * run. The first test leaves five empty screen files, removes JC.scr, activates from
 * AccActivation.xml and then checks the text of each file. The second test shows that a missing
 * activation file is replaced by its copy in Accounting\WININST, and that the call returns false
 * once no copy is left.
 */
using System.IO;
using NUnit.Framework;

namespace ScreenWriter.UnitTests
{
    [TestFixture]
    public class ActivateAppsTests
    {
        private const string ActivationFile = "AccActivation.xml";

        /// <summary>
        /// For "GL" this gives &lt;application data folder&gt;\Accounting\Screen\GL.scr.
        /// </summary>
        private static string ScreenFile(string screenName)
        {
            return Path.Combine(InstallerSetup.ApplicationDataFolder, "Accounting", "Screen", screenName + ".scr");
        }

        [Test]
        public void ActivatesTheScreenFileOfEachInstalledApp()
        {
            // "" stands for the app with an empty ScreenName, whose screen file would be ".scr".
            foreach (string screenName in new[] { "GL", "AP", "PR", "TS", "" })
            {
                // Empty files make an untouched screen read back as "" afterwards.
                File.WriteAllText(ScreenFile(screenName), "");
            }
            // File.Delete does not throw when the file is absent, so JC.scr is surely missing and
            // the test checks that activation does not create it.
            File.Delete(ScreenFile("JC"));

            using (tsActivate.ScreenWriter screenWriter = new tsActivate.ScreenWriter())
            {
                Assert.IsTrue(screenWriter.ActivateApps(ActivationFile, TestContext.CurrentContext.TestDirectory));
            }

            // Each activated screen holds one line built from the registration name, the number of
            // uses and the activation code.
            Assert.AreEqual("Registration: Example Builders Ltd, Uses: 5, Activation code: 123456\n", File.ReadAllText(ScreenFile("GL")));
            Assert.AreEqual("Registration: Example Builders Ltd, Uses: 10, Activation code: 234567\n", File.ReadAllText(ScreenFile("AP")));
            Assert.AreEqual("", File.ReadAllText(ScreenFile("PR")), "a pre-activated app is left alone");
            Assert.AreEqual("Registration: Example Builders Ltd, Uses: 3, Activation code: 456789\n", File.ReadAllText(ScreenFile("TS")));
            Assert.IsFalse(File.Exists(ScreenFile("JC")));
            Assert.AreEqual("", File.ReadAllText(ScreenFile("")), "an app without a ScreenName is passed over");
        }

        [Test]
        public void FallsBackToTheWininstCopyOfAMissingActivationFile()
        {
            string wininstCopy = Path.Combine(InstallerSetup.ApplicationDataFolder, "Accounting", "WININST", ActivationFile);
            using (tsActivate.ScreenWriter screenWriter = new tsActivate.ScreenWriter())
            {
                // Overwriting lets the copy be made again when it is left over from an earlier
                // run.
                File.Copy(ActivationFile, wininstCopy, true);
                // Missing.xml does not exist, so success here can only come from the WININST copy.
                Assert.IsTrue(screenWriter.ActivateApps("Missing.xml", TestContext.CurrentContext.TestDirectory));
                Assert.IsTrue(screenWriter.ActivateApps(wininstCopy, TestContext.CurrentContext.TestDirectory), "the copy itself is given");

                File.Delete(wininstCopy);
                // With neither the file nor its copy present, ActivateApps reports false instead
                // of throwing.
                Assert.IsFalse(screenWriter.ActivateApps("Missing.xml", TestContext.CurrentContext.TestDirectory));
            }
        }
    }
}
