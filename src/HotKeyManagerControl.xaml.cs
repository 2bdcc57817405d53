/*
 * Hosts the hot key editor, sets a HotKeyManagerViewModel as its DataContext and forwards the
 * Save, Reload and Stop commands to it. When built with a host cookie it also creates the host
 * adapter, the event service and the Excel component, which the OK and Cancel buttons use to
 * publish the outcome and close the host. The view model's LoadCompleted event starts it once
 * loading ends. Import replaces the view model after a successful import, and import and export
 * remember their last folder in a machine-wide registry key. Window size and location are read and
 * written through Utils, which keeps them in the current user's registry.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Talrotro.Util;
using Talrotro.Util.ServiceAdapters;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Talrotro.OfficeTools.Infrastructure.Office.Types;
using Talrotro.OfficeTools.Infrastructure.Services.Contracts;
using Talrotro.OfficeTools.Infrastructure.Services.Types;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Talrotro.OfficeTools.HotKeyManager.Controls;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// Interaction logic for HotKeyManagerControl.xaml
    /// </summary>
    public partial class HotKeyManagerControl : UserControl
    {
        #region Private Member Data

        private readonly SmartClientHostAdapter _smartClientHostAdapter;

        /// <summary>
        /// Every command handler reads this field when it runs, so replacing it, as Import does,
        /// redirects all commands to the new instance.
        /// </summary>
        private HotKeyManagerViewModel _viewModel;
        
        /// <summary>
        /// Stays null without a cookie unless set through EventService; OK and Cancel publish
        /// nothing while it is null.
        /// </summary>
        IEventService _service;

        private IExcelComponent _excelComponent;

        #endregion

        #region Public Member Data

        /// <summary>
        /// Backing field of ReloadCommand.
        /// </summary>
        public ICommand _reloadCommand;

        #endregion

        #region Public Methods and properties
        public static UIElement CreateRootElement(object cookie)
        {
            return new HotKeyManagerControl(cookie);
        }

        /// <summary>
        /// With a null cookie no host adapter, event service or Excel component is created, so OK
        /// and Cancel neither publish nor close a host.
        /// </summary>
        public HotKeyManagerControl() : this(null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HotKeyManagerControl"/> class.
        /// </summary>
        /// <param name="cookie">The cookie.</param>
        public HotKeyManagerControl(Object cookie)
        {
            try
            {
                InitializeComponent();
                if (cookie != null)
                {
                    // The adapter is created first because the Excel component needs its
                    // OfficeApplicationMoniker.
                    _smartClientHostAdapter = new SmartClientHostAdapter(cookie);
                    _service = new EventService();
                    _excelComponent = new ExcelComponent(_service, _smartClientHostAdapter.OfficeApplicationMoniker);
                }

                // The relay commands exist before the view model so they are in place when it is
                // built; each one calls the matching command of whichever view model _viewModel
                // holds at that moment.
                SaveCommand = new RelayCommand(ExecuteSave, CanExecuteSave);
                ReloadCommand = new RelayCommand(ExecuteReload, CanExecuteReload);
                StopCommand = new RelayCommand(ExecuteStop, CanExecuteStop);

                // The view model gets this control, so it can read the properties exposed here.
                _viewModel = new HotKeyManagerViewModel(this);

                DataContext = _viewModel;

                // Start runs only after the view model reports that loading is complete.
                _viewModel.LoadCompleted += viewModel_LoadCompleted;
            }
            catch (Exception ex)
            {
                // If any setup step throws, a parameterless view model is bound so the view still
                // has a DataContext, and the error is only logged. The relay commands may then not
                // exist, depending on which step failed.
                _viewModel = new HotKeyManagerViewModel();
                DataContext = _viewModel;

                QuickLogger.LogError(ex, MethodBase.GetCurrentMethod().Name);
            }
        }

        void viewModel_LoadCompleted(object sender, EventArgs e)
        {
            _viewModel.Start();
        }

        #endregion Public Methods and properties

        #region Public properties

        /// <summary>
        /// Write-only; the service set here is the one OK and Cancel publish through.
        /// </summary>
        public IEventService EventService
        {
            set
            {
                _service = value;
            }
        }

        public Boolean HasLoadingErrors
        {
            get
            {
                return _viewModel.HasLoadingErrors;
            }
        }

        public Boolean HasParsingErrors
        {
            get
            {
                // Reads the static parsing error list of HotKey, so it reflects errors from every
                // parse, not only this control's.
                return HotKey.ParsingErrors.Count > 0;
            }
        }

        public Size WindowSize
        {
        // Reads from the registry on each get; Utils returns an empty Size when nothing is stored
        // or reading fails.
        get { return Utils.GetHkmSize(); }
        set { Utils.SetHkmSize(value);  }
        }

        public Point WindowLocation
        {
            get { return Utils.GetHkmLocation(); }
            // Each set writes straight to the registry; failures are ignored.
            set { Utils.SetHkmLocation(value);  }
        }

        #endregion

        #region Commands
        public ICommand ReloadCommand
        {
            get { return _reloadCommand; }
            set { _reloadCommand = value;}
        }

        private void ExecuteReload(object param)
        {
            _viewModel.ReloadCommand.Execute(param);
        }

        private bool CanExecuteReload(object param)
        {
            return _viewModel.ReloadCommand.CanExecute(param);
        }

        public ICommand SaveCommand { get; set; }
        private void ExecuteSave(object param)
        {
            _viewModel.SaveCommand.Execute(param);
        }

        private bool CanExecuteSave(object param)
        {
            return _viewModel.SaveCommand.CanExecute(param);
        }

        public ICommand StopCommand { get; set; }
        private void ExecuteStop(object param)
        {
            _viewModel.StopCommand.Execute(param);
        }

        private bool CanExecuteStop(object param)
        {
            return _viewModel.StopCommand.CanExecute(param);
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Saves only when the view model allows it, then publishes true under the
            // "AssignPowerToolsHotkeys" event and closes the host.
            if (_viewModel.SaveCommand.CanExecute(null))
                _viewModel.SaveCommand.Execute(null);

            if (_service != null)
                _service.PublishEvent("AssignPowerToolsHotkeys", "ExcelComponent", true);

            if (_smartClientHostAdapter != null)
                _smartClientHostAdapter.Close(true);
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Reloading drops unsaved edits before false is published and the host closes.
            if (ReloadCommand.CanExecute(null))
                ReloadCommand.Execute(null);
            
            if (_service != null)
                _service.PublishEvent("AssignPowerToolsHotkeys", "ExcelComponent", false);

            if (_smartClientHostAdapter != null)
                _smartClientHostAdapter.Close(true);
        }

        public void ShowErrors()
        {
            ShowErrors(true);
        }

        public void ShowErrors(Boolean onErrorOnly)
        {
            // With onErrorOnly, nothing is shown unless loading reported errors; the parameterless
            // overload passes true.
            if (onErrorOnly && !_viewModel.HasLoadingErrors)
                return;

            // Owner is the direct Parent only when that parent is a Window; otherwise the dialog
            // has no owner.
            LoadingErrorsWindow window = new LoadingErrorsWindow
                                             {
                                                 DataContext = _viewModel,
                                                 Owner = Parent as Window
                                             };
            window.ShowDialog();
        }

        private void TabControlPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // get the point of the mouse double click
            var pt = e.GetPosition(tabControl);
            // Reacts only to a double click inside the 20 by 20 pixel square at the top left of
            // the tab control, with Ctrl, Alt and Shift all held.
            if (pt.X > 0 && pt.Y > 0 && pt.X < 20 && pt.Y < 20)
            {
                // check the key combination - this is not proper by design
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control &&
                    (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt &&
                    (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    // show the errors since eligible requirements were met
                    ShowErrors(false);

                    // copy the path to the file to the clipboard as well, 
                    // in case this is accessed from remote session
                    Clipboard.SetText(_viewModel.FilePath);
                }
            }
        }

        private void ImportMenuClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog();
                // Opens the machine-wide tool key for writing the last folder; if it cannot be
                // opened the import silently does nothing.
                using (IRegistryKey regKey = new TalrotroRegistryKey<HKeyLocalMachine>(HotKeyManagerModel.OfficeToolsRegistryKey, false))
                {
                    if (regKey.Key == null)
                        return;

                    // Without a stored value the dialog starts in C:\TEMP.
                    string lastImportString = regKey.Key.GetValue("HkmLastImport", @"C:\TEMP") as string;

                    dlg.Title = "Import hot keys";
                    dlg.InitialDirectory = lastImportString;
                    dlg.CheckFileExists = true;
                    dlg.DefaultExt = "*.xml";
                    dlg.Filter = "(*.xml)|*.xml";

                    if (dlg.ShowDialog().Value)
                    {
                        string result = _viewModel.ImportHotkeys(dlg.FileName);
                        // The view model reports success as the string "Success", compared without
                        // case; any other text is shown to the user as an error.
                        if (String.Compare(result, "Success", true) != 0)
                            MessageBox.Show(result);
                        else
                        {
                            // as soon as import succeeded, reload the view model
                            DataContext = _viewModel = new HotKeyManagerViewModel(this);
                        }

                        // save the last import directory
                        regKey.Key.SetValue("HkmLastImport", Path.GetDirectoryName(dlg.FileName), RegistryValueKind.String);
                    }
                }
            }
            catch (UnauthorizedAccessException uae)
            {
                // Only access errors, such as lacking write rights to the machine-wide key, are
                // caught and logged; other exceptions propagate.
                QuickLogger.LogError(uae, MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ExportMenuClick(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();

            try
            {
                using (IRegistryKey regKey = new TalrotroRegistryKey<HKeyLocalMachine>(HotKeyManagerModel.OfficeToolsRegistryKey, false))
                {
                    if (regKey.Key == null)
                        return;
                    
                    string lastExportString = regKey.Key.GetValue("HkmLastExport", @"C:\TEMP") as string;
                    dlg.InitialDirectory = lastExportString;

                    dlg.Title = "Export hot keys";
                    dlg.CheckFileExists = false;
                    dlg.DefaultExt = "*.xml";
                    dlg.Filter = "(*.xml)|*.xml";

                    if (dlg.ShowDialog().Value)
                    {
                        // As with import, any result other than "Success" is shown to the user,
                        // and the folder is saved either way.
                        string result = _viewModel.ExportHotkeys(dlg.FileName);
                        if (String.Compare(result, "Success", true) != 0)
                            MessageBox.Show(result);

                        // save the last export path
                        regKey.Key.SetValue("HkmLastExport", Path.GetDirectoryName(dlg.FileName), RegistryValueKind.String);
                    }
                }
            }
            catch (UnauthorizedAccessException uae)
            {
                QuickLogger.LogError(uae, MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion

        #region Read More

        private void ReadMoreHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Each click toggles the popup, so a second click closes it.
            ReadMorePopUp.IsOpen = !ReadMorePopUp.IsOpen;
        }

        #endregion
    }
}
