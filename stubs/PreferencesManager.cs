// Working replacement of the suite's preferences store: the preferences are kept with
// XmlSerializer in Talrotro\Office Tools\Preferences.xml under the user's LocalApplicationData.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    /// <summary>
    /// The one store of the user's preferences in this process, read when first used.
    /// </summary>
    public class PreferencesManager
    {
        private static readonly Lazy<PreferencesManager> _instance = new Lazy<PreferencesManager>(() => new PreferencesManager());

        private static readonly string _filePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talrotro", "Office Tools", "Preferences.xml");

        private PreferencesManager()
        {
            Preferences = new UserPreferences();
            if (File.Exists(_filePath))
            {
                using (TextReader reader = new StreamReader(_filePath))
                {
                    Preferences = (UserPreferences)new XmlSerializer(typeof(UserPreferences)).Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// The store of this process.
        /// </summary>
        public static PreferencesManager Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// The user's preferences.
        /// </summary>
        public UserPreferences Preferences { get; private set; }

        /// <summary>
        /// Writes the preferences to the file.
        /// </summary>
        public void SavePreferences()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            using (TextWriter writer = new StreamWriter(_filePath))
            {
                new XmlSerializer(typeof(UserPreferences)).Serialize(writer, Preferences);
            }
        }
    }

    /// <summary>
    /// The user's preferences.
    /// </summary>
    public class UserPreferences
    {
        /// <summary>
        /// The preferences shared by every tool of the suite.
        /// </summary>
        public GlobalPreferences Globals { get; set; } = new GlobalPreferences();
    }

    /// <summary>
    /// The preferences shared by every tool of the suite.
    /// </summary>
    public class GlobalPreferences
    {
        /// <summary>
        /// "True" when hot keys are used, "False" otherwise.
        /// </summary>
        public string UseHotkeys { get; set; }
    }
}
