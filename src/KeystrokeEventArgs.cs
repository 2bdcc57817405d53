using System.Windows;
using System.Windows.Input;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// Carries the captured key press and the hot key it was typed for.
    /// </summary>
    public class KeystrokeEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the KeystrokeEventArgs class for routedEvent.
        /// </summary>
        public KeystrokeEventArgs(RoutedEvent routedEvent, HotKeyViewModel hotKeyViewModel, KeyEventArgs keyEventArgs)
            : base(routedEvent)
        {
            HotKeyViewModel = hotKeyViewModel;
            KeyEventArgs = keyEventArgs;
        }

        /// <summary>
        /// Gets the hot key the keystroke was typed for.
        /// </summary>
        public HotKeyViewModel HotKeyViewModel { get; private set; }

        /// <summary>
        /// Gets the key press.
        /// </summary>
        public KeyEventArgs KeyEventArgs { get; private set; }
    }
}
