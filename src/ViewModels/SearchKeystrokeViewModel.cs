using System.ComponentModel;
using System.Windows.Input;
using Talrotro.OfficeTools.HotKeyManager.Model;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// This view model pertains to a search hot key that is aggregated on the view model bound
    /// to the user control that hosts both category and details view models.
    /// </remarks>
    public class SearchKeystrokeViewModel : HotKeyViewModel
    {
        private ApplicationViewModel _avm;
        /// <summary>
        /// Starts as an empty keystroke with no modifiers and Key.None; the user fills it in as a
        /// search.
        /// </summary>
        public SearchKeystrokeViewModel(ApplicationViewModel avm) : base(false, false, false, Key.None)
        {
            _avm = avm;
            // Subscribing to the application view model keeps this object reachable until
            // OnDispose unsubscribes.
            _avm.PropertyChanged += new PropertyChangedEventHandler(AvmPropertyChanged);
        }

        private void AvmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relays the application's change so bindings on this object update.
            if (e.PropertyName == "SearchOptions")
                OnPropertyChanged("SearchOptions");
        }

        public SearchOptions SearchOptions
        {
            get { return _avm.SearchOptions; }
            set { _avm.SearchOptions = value; }
        }

        protected override void OnDispose()
        {
            // Removing a newly created delegate works because delegates with the same target and
            // method compare equal.
            _avm.PropertyChanged -= new PropertyChangedEventHandler(AvmPropertyChanged);
        }
    }
}
