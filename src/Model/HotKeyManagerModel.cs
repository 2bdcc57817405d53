namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;
    using Talrotro.Util;

    /// <summary>
    /// Root class for Model layer in Hot Key Manager.
    /// This single class and its aggregates represent all categories, keystrokes and applications that can be loaded
    /// and manipulated by HKM.
    /// </summary>
    [Serializable]
    [XmlRoot("HotKeyManagerModel", Namespace = "", IsNullable = false)]
    public class HotKeyManagerModel : IDisposable
    {
        /// <summary>
        /// Subkey path under HKEY_LOCAL_MACHINE, opened by GetTalrotroRegistryValue.
        /// </summary>
        public const string OfficeToolsRegistryKey = "Office Tools\\Settings";
        public const string PathNameRegistryValue = "Path Name";
        /// <summary>
        /// Used only when the registry key exists but its value is missing or empty.
        /// </summary>
        public const string PathNameDefaultValue = @"C:\jaltetra\Api\Office Tools";

        public const string ConfigurationFileName = "HotKeysConfiguration.xml";

        /// <summary>
        /// Load HotKeysConfiguration.xml from given path.
        /// If for whatever reason load fails, HotKeyManagerModel.LoadingErrors is filled with the reason(s) for failure
        /// You need to check this collection right after calling LoadFromXml
        /// </summary>
        /// <param name="filePath">Full path for HotKeysConfiguration.xml</param>
        /// <returns>HotKeyManagerModel, possibly invalid. Check HotKeyManagerModel.LoadingErrors collection for validity.</returns>
        public static HotKeyManagerModel LoadFromXml(string filePath)
        {
            // HotKey.ParsingErrors is static and shared across loads. Clearing it here means it
            // holds only the errors from this load.
            HotKey.ParsingErrors.Clear();
            HotKeyManagerModel hkm = null;

            try
            {

                // A missing or unreadable file throws from StreamReader. That goes to the outer
                // catch, which builds a fallback model but does not log.
                using (TextReader reader = new StreamReader(filePath))
                {
                    try
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(HotKeyManagerModel));

                        // xml deserialization itself can uncover structural errors
                        hkm = xmlSerializer.Deserialize(reader) as HotKeyManagerModel;

                        // FilePath is XmlIgnore, so deserialization never restores it. It is set
                        // here from the loaded path.
                        if (hkm != null)
                            hkm._filePath = filePath;

                    }
                    catch (Exception x)
                    {
                        QuickLogger.LogError(x, MethodInfo.GetCurrentMethod().Name);
                        Console.WriteLine(Utils.GetExceptionText(x));

                        // On a deserialization error the result is a Create(filePath) model with
                        // the five default applications, so a later Save() writes to filePath.
                        hkm = Create(filePath);
                        hkm.LoadingErrors.Add(string.Format("ERROR: Loading Hot Key Manager configuration file {0}. The specific error was: {1}", filePath, x.Message));
                        hkm.HasLoadingErrors = true;
                    }
                }

                // The duplicate checks also run on the fallback model, whose built-in application
                // ids are distinct.
                if (hkm != null)
                {
                    // Each id is counted across the whole model, so a clash between an application
                    // and a keystroke is reported too. Every holder of a shared id adds its own
                    // message, so an id found twice yields two messages.
                    foreach (var app in hkm.Applications)
                    {
                        int occurrences = CountIdOccurrences(app.Id, hkm);
                        if (occurrences > 1)
                        {
                            hkm.LoadingErrors.Add(string.Format("ERROR: Id '{0}' of Application '{1}' is found more than once in configuration file {2}", app.Id, app.Name, filePath));
                            hkm.HasLoadingErrors = true;
                        }

                        foreach (var category in app.Categories)
                        {
                            // Empty Label and Description are filled from Type before the id
                            // checks run, so the duplicate message shows the derived label.
                            if (!string.IsNullOrEmpty(category.Type))
                            {
                                if (string.IsNullOrEmpty(category.Label))
                                    category.Label = Utils.Decamelize(category.Type);

                                if (string.IsNullOrEmpty(category.Description))
                                    category.Description = Utils.Decamelize(category.Type);
                            }

                            occurrences = CountIdOccurrences(category.Id, hkm);

                            if (occurrences > 1)
                            {
                                hkm.LoadingErrors.Add(string.Format("ERROR: Id '{0}' of Category '{1}' is found more than once in configuration file {2}", category.Id, category.Label, filePath));
                                hkm.HasLoadingErrors = true;
                            }

                            foreach (var hotKey in category.HotKeys)
                            {
                                occurrences = CountIdOccurrences(hotKey.Id, hkm);

                                if (occurrences > 1)
                                {
                                    hkm.LoadingErrors.Add(string.Format("ERROR: Id '{0}' of Keystroke '{1}' is found more than once in configuration file {2}", hotKey.Id, hotKey.Label, filePath));
                                    hkm.HasLoadingErrors = true;
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception x)
            {
                // Covers errors from opening the file and from the checks above, for example a
                // null Categories array.
                hkm = Create(filePath);
                hkm.LoadingErrors.Add(string.Format("ERROR: Loading Hot Key Manager configuration file {0}. The specific error was: {1}", filePath, x.Message));
                hkm.HasLoadingErrors = true;
            }
            finally
            {
                // Runs for both the loaded model and the fallback model, so KeystrokeAdded
                // forwarding works for either.
                if (hkm != null)
                {
                    hkm.HookEvents();
                }
            }

            return hkm;
        }

        /// <summary>
        /// Load HotkeysConfiguration.xml from default folder. This is the configuration file most apps with load
        /// If for whatever reason it fails, HotKeyManagerModel.LoadingErrors is filled with the reason(s) for failure
        /// You need to check this collection right after calling LoadFromXml
        /// </summary>
        /// <returns>HotKeyManagerModel, possibly invalid. Check HotKeyManagerModel.LoadingErrors collection for validity.</returns>
        public static HotKeyManagerModel LoadFromXml()
        {
            return LoadFromXml(DefaultFilePath);
        }


        /// <summary>
        /// Builds the default application and version set. This path never calls HookEvents.
        /// </summary>
        public static HotKeyManagerModel Create()
        {
            HotKeyManagerModel hkm = new HotKeyManagerModel();
            hkm.FilePath = DefaultFilePath;
            hkm.HasLoadingErrors = false;

            hkm.CreateOfficeApplications();
            return hkm;
        }

        /// <summary>
        /// Create a model and set its FilePath to the path given by the user
        /// Use this method when user saves as new file to a newly selected path
        /// </summary>
        /// <param name="filePath">Full file path, along with file name and extension in most cases this is C:\jaltetra\Api\Office Tools\HotKeysConfiguration.xml</param>
        public static HotKeyManagerModel Create(string filePath)
        {
            HotKeyManagerModel hkm = new HotKeyManagerModel();
            hkm.FilePath = filePath;

            hkm.CreateOfficeApplications();
            return hkm;
        }

        /// <summary>
        /// Create a model and set its FilePath to the path given by the user
        /// Use this method when user saves as new file to a newly selected path
        /// </summary>
        /// <param name="folderPath">Folder path, in most cases this is C:\jaltetra\Api\Office Tools</param>
        /// <param name="fileName">File name with extension</param>
        public static HotKeyManagerModel Create(string folderPath, string fileName)
        {
            // A null folder becomes empty, so Path.Combine returns fileName alone. This overload
            // adds no applications, so Applications stays null.
            if (string.IsNullOrEmpty(folderPath))
                folderPath = string.Empty;

            var path = Path.Combine(folderPath, fileName);

            return new HotKeyManagerModel { FilePath = path };
        }

        /// <summary>
        /// Save Hot Keys configuration to given place.
        /// This may or may not be the original file. 
        /// </summary>
        public void Save(string filePath)
        {
            // The directory is created first because StreamWriter throws
            // DirectoryNotFoundException otherwise. A bare file name has an empty directory part,
            // so this step is skipped. FilePath is not changed here.
            string directoryPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directoryPath))
                Directory.CreateDirectory(directoryPath);

            using (TextWriter textWriter = new StreamWriter(filePath))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(HotKeyManagerModel));
                xmlSerializer.Serialize(textWriter, this);

                // Keystroke state is reset only after Serialize has succeeded. If Serialize
                // throws, the states are kept.
                foreach (var app in Applications) foreach (var category in app.Categories) foreach (var keys in category.HotKeys)
                            keys.ResetState();
            }
        }

        public void Save()
        {
            var directoryPath = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(directoryPath))
                Directory.CreateDirectory(directoryPath);

            // Same sequence as Save(string), using FilePath.
            using (TextWriter textWriter = new StreamWriter(FilePath))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(HotKeyManagerModel));
                xmlSerializer.Serialize(textWriter, this);

                foreach (var app in Applications) foreach (var category in app.Categories) foreach (var keys in category.HotKeys) 
                            keys.ResetState();
            }
        }

        public static string DefaultFilePath
        {
            get
            {
                // When config migration is enabled, the file lives under the per-user
                // LocalApplicationData folder. Otherwise the folder comes from the registry.
                return ApiRegistrySettings.IsConfigMigrationEnabled
                    ? Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Talrotro", "Office Tools", "PowerTools", ConfigurationFileName)
                    : Path.Combine(GetTalrotroRegistryValue(PathNameRegistryValue), ConfigurationFileName);
            }
        }

        public static string GetTalrotroRegistryValue(string valueName)
        {
            using (IRegistryKey hklm = new TalrotroRegistryKey<HKeyLocalMachine>(OfficeToolsRegistryKey, false))
            {
                // When the key is absent, the empty result makes DefaultFilePath a bare file name,
                // which resolves against the current directory.
                if (hklm.Key == null)
                    return string.Empty;

                string path = hklm.Key.GetValue(valueName) as string;

                if (string.IsNullOrEmpty(path))
                    path = PathNameDefaultValue;

                return path;
            }
        }
        private string _filePath;

        /// <summary>
        /// FilePath property is going to return in most cases the same file name we loaded the configuration from.
        /// </summary>
        [XmlIgnore]
        public string FilePath
        {
            get { return _filePath; }
            // Set only by the Create overloads and by LoadFromXml through the field.
            private set { _filePath = value; }
        }

        [XmlArray("Applications")]
        [XmlArrayItem("Application", typeof(OfficeApplication))]
        public OfficeApplication[] Applications { get; set; }

        [XmlArray("SupportedVersions")]
        [XmlArrayItem("SupportedVersion", typeof(SupportedVersion))]
        public SupportedVersion[] SupportedVersions { get; set; }

        /// <summary>
        /// Has no XmlIgnore, so it is written as an element with the model.
        /// </summary>
        public int Version { get; set; }

        [XmlIgnore]
        public bool HasLoadingErrors { get; private set; }

        public event EventHandler<KeystrokeAddedEventArgs> KeystrokeAdded;

        private void InvokeKeystrokeAdded(KeystrokeAddedEventArgs e)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot turn it into null.
            var h = KeystrokeAdded;

            if (h != null)
                h(this, e);
        }

        [XmlIgnore]
        public List<string> LoadingErrors = new List<string>();


        #region class internals

        /// <summary>
        /// This method creates new set of office apps
        /// </summary>
        private void CreateOfficeApplications()
        {
            List<OfficeApplication> applications = new List<OfficeApplication>();

            // The application ids are fixed, so every newly created file uses the same application
            // ids.
            applications.Add(new OfficeApplication() { Id = "1925C936-9778-470C-BF1B-36DD12D7F927", Name = "Microsoft Excel", Categories = new Category[] { }, Culture = "en-US" });
            applications.Add(new OfficeApplication() { Id = "1CE91706-FC10-460C-A21B-72D28136C83A", Name = "Microsoft PowerPoint", Categories = new Category[] { }, Culture = "en-US" });
            applications.Add(new OfficeApplication() { Id = "11D6D74B-130E-49ee-87FD-AA21D787FF00", Name = "Microsoft Outlook", Categories = new Category[] { }, Culture = "en-US" });
            applications.Add(new OfficeApplication() { Id = "D3A74CD5-D3B3-4a71-8F4C-DCA2D63B9CD5", Name = "Microsoft Word", Categories = new Category[] { }, Culture = "en-US" });
            applications.Add(new OfficeApplication() { Id = "C20C9C95-1D95-4535-A4CC-0FB9C327B47A", Name = "Microsoft OneNote", Categories = new Category[] { }, Culture = "en-US" });

            this.Applications = applications.ToArray();

            List<SupportedVersion> versions = new List<SupportedVersion>();

            // "All" uses an empty Number.
            versions.Add(new SupportedVersion { Display = "All", Number = "" });
            versions.Add(new SupportedVersion { Display = "Office 2003", Number = "11" });
            versions.Add(new SupportedVersion { Display = "Office 2007+", Number = "12" });
            versions.Add(new SupportedVersion { Display = "Office 2010+", Number = "14" });

            this.SupportedVersions = versions.ToArray();
        }

        /// <summary>
        /// Id is a key component of configuration of Hot Keys, they need to be unique in their context.
        /// Context is for apps (excel, powerpoint etc.) categories, keystrokes etc.
        /// </summary>
        private static int CountIdOccurrences(string id, HotKeyManagerModel hkm)
        {
            // The item being checked counts itself, so 1 means unique.
            int result = 0;

            foreach (var app in hkm.Applications)
            {
                if (app.Id == id)
                    result++;

                foreach (var cat in app.Categories)
                {
                    if (cat.Id == id)
                        result++;

                    // Categories whose HotKeys is null are skipped.
                    if (cat.HotKeys != null)
                        foreach (var hk in cat.HotKeys)
                        {
                            if (hk.Id == id)
                                result++;
                        }
                }
            }

            return result;
        }
        #endregion

        private void HookEvents()
        {
            // Forwards each application's KeystrokeAdded to this model's own event.
            foreach (var app in Applications) { app.KeystrokeAdded += OnKeystrokeAdded; }
        }
        private void OnKeystrokeAdded(object sender, KeystrokeAddedEventArgs e)
        {
            InvokeKeystrokeAdded(e);
        }

        public void Dispose()
        {
            // Removes the handlers that HookEvents added.
            foreach (var app in Applications) { app.KeystrokeAdded -= OnKeystrokeAdded; }
        }
    }
}
