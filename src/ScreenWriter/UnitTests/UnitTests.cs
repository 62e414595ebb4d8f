using System;
using NUnit.Framework;
using tsActivate;

namespace ScreenWriter.UnitTests
{
    [TestFixture]
    public class UnitTests
    {
        public UnitTests()
        {
            _supportDir = GetType().Assembly.Location;
        }

        private string _xmlFile = "AccActivation.xml";
        private string _supportDir = "";
        private tsActivate.ScreenWriter _screenWriter = new tsActivate.ScreenWriter();

        [Test]
        public void DoActivateScreens()
        {
            // _supportDir holds the test assembly's file path, not its folder, so ResolveAssembly
            // combines names onto a file path; a false return fails the test.
            if (!_screenWriter.ActivateApps(_xmlFile, _supportDir))
            {
                throw new Exception("ActivateApps failed!");
            }
        }
    }
}
