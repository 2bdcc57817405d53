using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// A read-only text box that captures a key press for the HotKeyViewModel in its DataContext.
    /// Delete or Backspace without modifiers raises KeystrokeDeleted; any other key but a lone
    /// Ctrl, Alt or Shift raises KeystrokeEntered.
    /// </summary>
    public class KeystrokeCaptureBox : TextBox
    {
        /// <summary>
        /// Identifies the KeystrokeEntered routed event.
        /// </summary>
        public static readonly RoutedEvent KeystrokeEnteredEvent = EventManager.RegisterRoutedEvent(
            "KeystrokeEntered", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeystrokeCaptureBox));

        /// <summary>
        /// Identifies the KeystrokeDeleted routed event.
        /// </summary>
        public static readonly RoutedEvent KeystrokeDeletedEvent = EventManager.RegisterRoutedEvent(
            "KeystrokeDeleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeystrokeCaptureBox));

        /// <summary>
        /// Initializes a new read-only instance of the KeystrokeCaptureBox class.
        /// </summary>
        public KeystrokeCaptureBox()
        {
            IsReadOnly = true;
        }

        /// <summary>
        /// Occurs when a keystroke is typed.
        /// </summary>
        public event RoutedEventHandler KeystrokeEntered
        {
            add { AddHandler(KeystrokeEnteredEvent, value); }
            remove { RemoveHandler(KeystrokeEnteredEvent, value); }
        }

        /// <summary>
        /// Occurs when Delete or Backspace is pressed without modifiers.
        /// </summary>
        public event RoutedEventHandler KeystrokeDeleted
        {
            add { AddHandler(KeystrokeDeletedEvent, value); }
            remove { RemoveHandler(KeystrokeDeletedEvent, value); }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            e.Handled = true;

            Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.LeftShift:
                case Key.RightShift:
                    return;
            }

            bool deleted = (key == Key.Delete || key == Key.Back) && Keyboard.Modifiers == ModifierKeys.None;
            RaiseEvent(new KeystrokeEventArgs(deleted ? KeystrokeDeletedEvent : KeystrokeEnteredEvent, DataContext as HotKeyViewModel, e));
        }
    }
}
