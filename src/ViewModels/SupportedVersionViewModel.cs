using Talrotro.OfficeTools.HotKeyManager.Model;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// This class maps to a Talrotro supported version of the Office applications.
    /// </remarks>
    public class SupportedVersionViewModel : ViewModelBase
    {
        /// <summary>
        /// Wraps the model object directly, so setters change the loaded configuration.
        /// </summary>
        public SupportedVersionViewModel(SupportedVersion sv)
        {
            _sv = sv;
        }
        /// <summary>
        /// Gets or sets the number that identifies this supported version.
        /// </summary>
        public string Number
        {
            get { return _sv.Number; }
            set
            {
                _sv.Number = value;
                OnPropertyChanged("Number");
            }
        }

        private SupportedVersion _sv;

        /// <summary>
        /// Gets or sets the display element suitable for presentation purposes.
        /// </summary>
        public string Display
        {
            get { return _sv.Display; }
            set
            {
                _sv.Display = value;
                OnPropertyChanged("Display");
            }
        }

    }
}
