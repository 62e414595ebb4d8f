using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace tsActivationDataObjects
{
    /// <summary>
    /// The activation XML file: the registration name and the applications to activate.
    /// The element names are the member names.
    /// </summary>
    public class Configuration
    {
        public string RegistrationName = string.Empty;
        public List<AccountingApp> AccountingApps = new List<AccountingApp>();

        public static Configuration DeSerialize(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
            using (StreamReader reader = new StreamReader(path))
            {
                return (Configuration)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// An application's screen file is named after its ScreenName, so one without a name has
        /// nothing to activate.
        /// </summary>
        public bool IsValidAppToInstall(AccountingApp app)
        {
            return !string.IsNullOrEmpty(app.ScreenName);
        }
    }
}
