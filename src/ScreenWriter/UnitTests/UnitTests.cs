/*
 * Runs ScreenWriter.ActivateApps on AccActivation.xml, resolved against the working directory,
 * with the test assembly's folder as the support directory, and fails the test when it returns
 * false.
 */
using System;
using System.IO;
using NUnit.Framework;
using tsActivate;

namespace ScreenWriter.UnitTests
{
    [TestFixture]
    public class UnitTests
    {
        public UnitTests()
        {
            _supportDir = Path.GetDirectoryName(GetType().Assembly.Location);
        }

        private string _xmlFile = "AccActivation.xml";
        private string _supportDir = "";
        private tsActivate.ScreenWriter _screenWriter = new tsActivate.ScreenWriter();

        [Test]
        public void DoActivateScreens()
        {
            // A false return fails the test.
            if (!_screenWriter.ActivateApps(_xmlFile, _supportDir))
            {
                throw new Exception("ActivateApps failed!");
            }
        }
    }
}
