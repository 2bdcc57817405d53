using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.OfficeTools.HotKeyManager.Model;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// This class is the root view model for the application and provides properties bound
    /// to the main user control display.
    /// </remarks>
    public class HotKeyManagerViewModel : ViewModelBase
    {
        #region Private member(s)
        /// <summary>
        /// A reference to the underlying data model for this view model.
        /// </summary>
        private HotKeyManagerModel _model;
        private HotKeyManagerModel ManagerModel
        {
            get
            {
                // Reads and writes are locked on this instance because the model is set from the
                // worker's completion path and read from command handlers.
                lock (this) { return _model; }
            }

            set
            {
                lock (this) { _model = value; }
            }
        }

        /// <summary>
        /// Helper var to determine load state of the current view model.
        /// </summary>
        private bool _loaded = false;

        /// <summary>
        /// Worker thread for long running process to load hot key configuration file.
        /// </summary>
        private BackgroundWorker _backgroundWorker;

        /// <summary>
        /// Current list of loading errors if any.
        /// </summary>
        private List<string> _loadingErrors = new List<string>();

        /// <summary>
        /// Indicates whether hot keys are enabled or not.
        /// </summary>
        private bool _useHotKeys;

        /// <summary>
        /// Collection of supported versions of office.
        /// </summary>
        private ObservableCollection<SupportedVersionViewModel> _supportedVersions;

        /// <summary>
        /// Collection of application ViewModel(s) expressed in terms of
        /// Excel, OneNote, and Outlook supported applications.
        /// </summary>
        private ObservableCollection<ApplicationViewModel> _applications;
        #endregion

        #region Public ctor(s)
        /// <summary>
        /// Initializes a new instance of the HotKeyManagerViewModel class.
        /// </summary>
        public HotKeyManagerViewModel()
        {
            InitializeCommands();
        }

        /// <summary>
        /// Initializes a new instance of the HotKeyManagerViewModel class.
        /// </summary>
        /// <param name="dispatcherObject">
        /// A reference to the dispatcher object vested with the UI thread;
        /// supplied to facilitate inter-thread communication.
        /// </param>
        /// <param name="filePath">Path to an external hot key configuration file.</param>
        public HotKeyManagerViewModel(DispatcherObject dispatcherObject, string filePath)
        {
            // Errors are recorded but loading still goes ahead, so the worker receives the same
            // path and reports its own failure.
            if (String.IsNullOrEmpty(filePath))
            {
                LoadingErrors.Add(String.Format("ERROR: Invalid configuration file path '{0}'", filePath));
            }
            if (!File.Exists(filePath))
            {
                LoadingErrors.Add(String.Format("ERROR: Configuration file '{0}' not found", filePath));
            }
            Initialize(filePath);
        }

        /// <summary>
        /// Initializes a new instance of the HotKeyManagerViewModel class.
        /// </summary>
        /// <param name="dispatcherObject">
        /// A reference to the dispatcher object vested with the UI thread;
        /// supplied to facilitate inter-thread communication.
        /// </param>
        public HotKeyManagerViewModel(DispatcherObject dispatcherObject)
        {
            // An empty path makes DoWork load the default configuration file.
            Initialize(String.Empty);
        }
        #endregion

        #region Public event(s)
        /// <summary>
        /// The hot key manager has completed loading hot keys and is running in
        /// the background waiting for hot keys to be invoked from within supported
        /// Office applications.
        /// </summary>
        public event EventHandler LoadCompleted;

        /// <summary>
        /// Occurs when loading completed.
        /// </summary>
        /// <param name="e">A reference to the EventArgs class.</param>
        protected virtual void OnLoadCompleted(EventArgs e)
        {
            if (LoadCompleted != null)
                LoadCompleted(this, e);
        }
        #endregion

        #region Public command(s)
        /// <summary>
        /// Gets the command property to handle XML file reload.
        /// </summary>
        /// <remarks>
        /// This command facilitates resetting state of the object to the state at which
        /// it was in when the hot key configuration file was last loaded.
        /// </remarks>
        public ICommand ReloadCommand { get; private set; }

        /// <summary>
        /// Executes reload of the underlying hot key configuration file.
        /// </summary>
        /// <param name="param">Not used.</param>
        private void ExecuteReload(object param)
        {
            // Reload is possible only with unsaved changes and no loading errors; it discards
            // edits by reading the file again.
            if (!CanExecuteReload(param))
                return;
            // FilePath is read before Initialize replaces the model, so the same file is reloaded.
            Initialize(this.FilePath);
        }

        /// <summary>
        /// Determines whether reload is permitted.
        /// </summary>
        /// <param name="param">Not used.</param>
        private bool CanExecuteReload(object param)
        {
            // Reload queried after each update to any category's hotkeys. This allows users to
            // save and reload afterwards, but not while a load is still running.
            return IsDirty && HasNoLoadingErrors && !_backgroundWorker.IsBusy;
        }

        /// <summary>
        /// Gets the command property to handle XML file save.
        /// </summary>
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// Executes save of the underlying hot key configuration file.
        /// </summary>
        /// <param name="param">Not used.</param>
        private void ExecuteSave(object param)
        {
            // CanExecuteSave always returns true, so save always runs.
            if (CanExecuteSave(param))
            {
                try
                {
                    // Save any dirty keystrokes to file
                    if (ManagerModel != null)
                        ManagerModel.Save();

                    // Update preferences so that hot keys will either be enabled or disabled
                    PreferencesManager.Instance.Preferences.Globals.UseHotkeys = UseHotKeys ? "True" : "False";
                    // Preferences are written after the hot key file, so a failed model save
                    // leaves both as they were and the user is told.
                    PreferencesManager.Instance.SavePreferences();

                    // Each application's ViewModel will reset state
                    if (_applications != null)
                    {
                        // State is reset only after a successful save, so a failed save leaves
                        // everything dirty.
                        foreach (ApplicationViewModel avm in _applications)
                            avm.ResetState();
                    }
                }
                catch (Exception ex)
                {
                    QuickLogger.LogError(ex, MethodBase.GetCurrentMethod().Name);
                    MessageBox.Show(String.Format("ERROR: Save process failed; specific error is: {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Determines whether save is permitted.
        /// </summary>
        /// <param name="param">Not used.</param>
        private bool CanExecuteSave(object param)
        {
            return true;
        }

        /// <summary>
        /// Gets the command property to handle exit of hot key manager.
        /// </summary>
        public ICommand StopCommand { get; private set; }

        /// <summary>
        /// Stops the hot key manager.
        /// </summary>
        private void ExecuteStop(object param)
        {
            Utils.ManagerStopping();
        }

        /// <summary>
        /// Determines whether stop is permitted.
        /// </summary>
        /// <param name="param">Not used.</param>
        private bool CanExecuteStop(object param)
        {
            return true;
        }
        #endregion

        #region Public propert(ies)
        /// <summary>
        /// Gets a list of loading errors.
        /// </summary>
        public List<string> LoadingErrors
        {
            get
            {
                return _loadingErrors;
            }
            set
            {
                _loadingErrors = value;
                OnPropertyChanged("LoadingErrors");
            }
        }

        /// <summary>
        /// Gets a value indicating whether loading errors exist or not.
        /// </summary>
        public bool HasLoadingErrors
        {
            // A null list counts as no errors.
            get { return _loadingErrors != null && _loadingErrors.Count > 0; }
        }

        /// <summary>
        /// Gets a value indicating whether loading errors exist or not.
        /// </summary>
        public bool HasNoLoadingErrors
        {
            get { return !HasLoadingErrors; }
        }

        /// <summary>
        /// Errors are kept statically on HotKey and so are shared by every manager instance.
        /// </summary>
        public IList<string> ParsingErrors
        {
            get { return HotKey.ParsingErrors; }
        }

        /// <summary>
        /// Gets a value indicating whether one or more parsing errors were encountered.
        /// </summary>
        public bool HasParsingErrors
        {
            get
            {
                return HotKey.ParsingErrors.Count > 0;
            }
        }

        /// <summary>
        /// Gets the path to the user's hot key configuration file.
        /// </summary>
        public string FilePath
        {
            get 
            {
                if (ManagerModel == null)
                    return String.Empty;

                return ManagerModel.FilePath;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hot keys are enabled.
        /// </summary>
        public bool UseHotKeys
        {
            get { return _useHotKeys; }
            set { _useHotKeys = value; OnPropertyChanged("UseHotKeys"); }
        }

        /// <summary>
        /// Gets a value indicating whether load has completed or not.
        /// </summary>
        public bool Loaded
        {
            get { return _loaded; }
        }

        /// <summary>
        /// Gets a value indicating whether data has changed within any of the loaded categories.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (_applications != null)
                {
                    foreach (ApplicationViewModel vm in _applications)
                    {
                        if (vm.IsDirty)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets all the supported versions loaded from the configuration file.
        /// </summary>
        public ObservableCollection<SupportedVersionViewModel> SupportedVersions
        {
            get
            {
                return _supportedVersions;
            }
            set
            {
                _supportedVersions = value;
                OnPropertyChanged("SupportedVersions");
            }
        }

        /// <summary>
        /// Gets all the applications loaded from the configuration file.
        /// </summary>
        public ObservableCollection<ApplicationViewModel> Applications
        {
            get
            {
                return _applications;
            }
            set
            {
                _applications = value;
                OnPropertyChanged("Applications");
            }
        }
        #endregion

        #region Public method(s)

        /// <summary>
        /// Imports a previously exported configuration file.
        /// </summary>
        /// <param name="filePath">Path to the file to import.</param>
        /// <returns>"Success" on success; an error message otherwise.</returns>
        public string ImportHotkeys(string filePath)
        {
            // Returns "Success" without doing anything when no model is loaded yet.
            string result = "Success";
            bool enableRollback = false;
            bool importedOk = false;

            if (this.ManagerModel != null)
            {
                // Hold onto the current config file path
                string currFilePath = this.ManagerModel.FilePath;

                // Initialize rollback mechanism
                string rollbackFilePath = this.FilePath + ".bak";
                // A backup is taken so a failed write to the current file can be undone; if the
                // copy fails, rollback stays disabled and the import continues.
                try
                {
                    File.Copy(this.FilePath, rollbackFilePath, true);
                    enableRollback = true;
                }
                catch
                { }

                try
                {
                    HotKeyManagerModel newModel = HotKeyManagerModel.LoadFromXml(filePath);
                    // Set only after the new file has parsed, so a failure to read the import file
                    // never restores the backup.
                    importedOk = true;
                    // An import file with errors is refused and the current model is left
                    // untouched.
                    if (newModel.HasLoadingErrors)
                        result = "ERROR: The specified file contains invalid hot key configuration(s)";
                    else
                    {
                        // Load in the new data
                        this.ManagerModel = newModel;

                        // Save the imported data to the current configuration file path
                        this.ManagerModel.Save(currFilePath);

                        // Read it back so the model, its path and the view models all match
                        CollectionTransfer transfer = DoWork(currFilePath);
                        this.ManagerModel = transfer.Model;
                        this.Applications = transfer.Applications;
                        this.SupportedVersions = transfer.SupportedVersions;

                        // Update initialization parameters: refresh everything here
                        OnPropertyChanged(String.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // Restores the backup only when the failure came after parsing, when the
                    // current file may be half written.
                    if (importedOk && enableRollback)
                        File.Copy(rollbackFilePath, currFilePath, true);
                    result = String.Format("ERROR: Import process failed; specific error is: {0}", ex.Message);
                }
                finally
                {
                    // Delete rollback file if it exists.
                    File.Delete(rollbackFilePath);
                }
            }
            return result;
        }

        /// <summary>
        /// Exports the current configuration file to the supplied file path.
        /// </summary>
        /// <param name="filePath">Path to an export destination file.</param>
        /// <returns>"Success" on success; an error message otherwise.</returns>
        public string ExportHotkeys(string filePath)
        {
            string result = "Success";
            if (this.ManagerModel != null)
            {
                try
                {
                    // Exports the file as last saved; unsaved edits in memory are not included.
                    File.Copy(this.ManagerModel.FilePath, filePath, true);
                }
                catch (Exception ex)
                {
                    result = String.Format("ERROR: Export process failed; specific error is: {0}", ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Notifies that the hot key manager is starting.
        /// </summary>
        internal bool Start()
        {
            return Utils.ManagerStarting();
        }

        /// <summary>
        /// Notifies that the hot key manager is stopping.
        /// </summary>
        internal void Stop()
        {
            Utils.ManagerStopping();
        }

        /// <summary>
        /// Loads a HotKeyManagerViewModel instance from the default hot key configuration file.
        /// </summary>
        /// <param name="dispatcherObject">
        /// Dispatcher object vested with the UI thread in case the xml code uses
        /// again threads to schedule parsing operations to the user interface thread.
        /// </param>
        public static HotKeyManagerViewModel LoadFromXml(DispatcherObject dispatcherObject)
        {
            return new HotKeyManagerViewModel(dispatcherObject);
        }

        /// <summary>
        /// Loads a HotKeyManagerViewModel instance from a supplied hot key configuration file.
        /// </summary>
        /// <param name="dispatcherObject">
        /// Dispatcher object vested with the UI thread in case the xml code uses
        /// again threads to schedule parsing operations to the user interface thread.
        /// </param>
        /// <param name="filePath">
        /// Path of configuration file.
        /// </param>
        public static HotKeyManagerViewModel LoadFromXml(DispatcherObject dispatcherObject, string filePath)
        {
            return new HotKeyManagerViewModel(dispatcherObject, filePath);
        }

        /// <summary>
        /// Returns the first enabled or disabled hot key with the same modifiers and key, searching
        /// one application or, when officeApp is null, all of them; the featured key of each
        /// category is checked before its regular keys.
        /// </summary>
        public HotKeyViewModel FindDuplicateKeystroke(ApplicationViewModel officeApp, bool usesControl, bool usesAlt, bool usesShift, Key key, out string category, out string label, out string application, out string author)
        {
            HotKeyViewModel foundIt = null;
            application = String.Empty;
            category = String.Empty;
            author = String.Empty;
            foreach (ApplicationViewModel avm in Applications)
            {
                // Outputs are overwritten as the search goes on and are valid only when a match is
                // returned; on no match they are all cleared.
                application = avm.Name;
                if (officeApp == null || avm == officeApp)
                {
                    foreach (CategoryViewModel cvm in avm.Categories)
                    {
                        category = cvm.Label;
                        author = cvm.Author;
                        if (cvm.HasFeaturedKeystroke)
                        {
                            if (cvm.FeaturedKeystroke.Matches(usesControl, usesAlt, usesShift, key))
                            {
                                foundIt = cvm.FeaturedKeystroke;
                                // This break leaves only the featured check; the regular key loop
                                // still runs but the outer test ends the category loop.
                                break;
                            }
                        }
                        foreach (HotKeyViewModel hvm in cvm.HotKeys)
                        {
                            if (hvm.Matches(usesControl, usesAlt, usesShift, key))
                            {
                                foundIt = hvm;
                                break;
                            }
                        }
                        if (foundIt != null)
                        {
                            break;
                        }
                    }
                }
                if (foundIt != null)
                {
                    break;
                }
            }
            if (foundIt == null)
            {
                category = String.Empty;
                label = String.Empty;
                application = String.Empty;
                author = String.Empty;
            }
            else
                label = foundIt.Label;
            return foundIt;
        }
        #endregion

        #region Private method(s)
        /// <summary>
        /// Initializes the underlying HotKeyManagerModel and this object.
        /// </summary>
        private void Initialize(string filePath)
        {
            // Commands are rebuilt on every load and reload, replacing the instances bound before.
            InitializeCommands();
            InitializeBackgroundWorker();
            // Runs on a worker thread; CanExecuteReload refuses a reload while the worker is still
            // busy.
            _backgroundWorker.RunWorkerAsync(filePath);
        }

        /// <summary>
        /// Initializes commands supported by this view model.
        /// </summary>
        private void InitializeCommands()
        {
            this.ReloadCommand = new RelayCommand(param => this.ExecuteReload(param),
                param => this.CanExecuteReload(param));

            this.SaveCommand = new RelayCommand(param => this.ExecuteSave(param),
                param => this.CanExecuteSave(param));

            this.StopCommand = new RelayCommand(param => this.ExecuteStop(param),
                param => this.CanExecuteStop(param));
        }

        /// <summary>
        /// Initializes a background worker if one does not yet exist.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            if (_backgroundWorker == null)
            {
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            }
        }

        /// <summary>
        /// Completion handler for background worker invocation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised on the thread that started the worker; when DoWork threw, reading Result
            // throws.
            WorkCompleted(e.Result as CollectionTransfer);
        }

        /// <summary>
        /// Called when the background worker has completed its work.
        /// </summary>
        private void WorkCompleted(CollectionTransfer result)
        {
            // A null result leaves the previous model and collections in place and LoadCompleted
            // is never raised.
            if (result == null)
                return;
            this.ManagerModel = result.Model;
            this.Applications = result.Applications;
            this.SupportedVersions = result.SupportedVersions;
            // Earlier errors, including the path errors from the constructor, are kept unless the
            // model reports its own.
            if (ManagerModel.HasLoadingErrors)
            {
                this.LoadingErrors = ManagerModel.LoadingErrors;
            }
            this.UseHotKeys = QuickLogger.IsTextAffirmative(PreferencesManager.Instance.Preferences.Globals.UseHotkeys);

            // Set last so handlers of LoadCompleted see a fully populated view model.
            _loaded = true;
            OnLoadCompleted(EventArgs.Empty);
        }

        /// <summary>
        /// Entry point for background worker.
        /// </summary>
        private void backgroundWorker_DoWork(Object sender, DoWorkEventArgs e)
        {
            e.Result = DoWork(e.Argument as string);
        }

        /// <summary>
        /// Entry point to in worker thread that initializes the users application configuration.
        /// </summary>
        /// <remarks>
        /// Creates a model that encapsulates all the hot keys and tracks object dirtiness which
        /// is saved to file if invoked.
        /// </remarks>
        private CollectionTransfer DoWork(string filePath)
        {
            HotKeyManagerModel model;
            if (String.IsNullOrEmpty(filePath))
                model = HotKeyManagerModel.LoadFromXml();
            else
                model = HotKeyManagerModel.LoadFromXml(filePath);

            ObservableCollection<ApplicationViewModel> applications = new ObservableCollection<ApplicationViewModel>();
            if (model != null)
            {
                if (model.Applications != null)
                {
                    foreach (OfficeApplication oa in model.Applications)
                    {
                        // Applications with no hot keys in any category are left out of the tree.
                        if (oa.HasKeystrokes)
                            applications.Add(new ApplicationViewModel(this, oa));
                    }
                }
            }

            ObservableCollection<SupportedVersionViewModel> supportedVersions = new ObservableCollection<SupportedVersionViewModel>();
            if (model != null)
            {
                if (model.SupportedVersions != null)
                {
                    foreach (SupportedVersion sv in model.SupportedVersions)
                        supportedVersions.Add(new SupportedVersionViewModel(sv));
                }
            }

            return new CollectionTransfer()
            {
                Model = model,
                Applications = applications,
                SupportedVersions = supportedVersions
            };
        }
        #endregion
    }
}
