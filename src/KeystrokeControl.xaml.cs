/*
 * Edits one hot key's keystroke by handling the entered and deleted events of its capture box,
 * subscribed in the constructor and removed again in Dispose. An entered keystroke is built from
 * the modifier keys held at that moment plus the pressed key, then checked against every hot key
 * reachable through the view model's grandparent. A conflict with an executing hot key needs the
 * user's confirmation; a conflict with any other hot key is resolved silently by moving the
 * keystroke. Deletion is refused for hot keys marked not mutable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Talrotro.OfficeTools.HotKeyManager.Controls;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// Interaction logic for KeystrokeControl.xaml
    /// </summary>
    public partial class KeystrokeControl : IDisposable
    {
        #region Constructors
        public KeystrokeControl()
        {
            InitializeComponent();
            // The handlers are static, so the subscriptions keep no reference to this instance;
            // Dispose removes them.
            keystrokeCaptureBox.KeystrokeEntered += KeystrokeEnteredHandler;
            keystrokeCaptureBox.KeystrokeDeleted += KeystrokeDeletedHandler;
        }
        #endregion Constructors

        #region Static Methods
        public static void KeystrokeDeletedHandler(object sender, RoutedEventArgs e)
        {
            var eventArgs = e as KeystrokeEventArgs;
            if (eventArgs == null)
                return;

            // Immutable hot keys keep their keystroke, and the user is told why in a panel owned
            // by the nearest window above the sender.
            if (!eventArgs.HotKeyViewModel.Mutable)
            {
                GeneralMessagePanel.Show(FindAncestorOfType<Window>(sender as DependencyObject),
                    "Error", "Unable to delete keystroke " + eventArgs.HotKeyViewModel.HotKeyForDisplay +
                    " assigned to '" + eventArgs.HotKeyViewModel.Description + "' because this hot key is marked as not mutable");
                    return;
            }

            eventArgs.HotKeyViewModel.DeleteKeystroke();
        }

        public static void KeystrokeEnteredHandler(object sender, RoutedEventArgs e)
        {
            var eventArgs = e as KeystrokeEventArgs;
            if (eventArgs == null)
                return;

            try
            {
                // Modifiers are read from the keyboard state when the handler runs, not from the
                // event arguments.
                ModifierKeys modifierKeys = Keyboard.Modifiers;
                bool usesControl = ((modifierKeys & ModifierKeys.Control) == ModifierKeys.Control);
                bool usesAlt = ((modifierKeys & ModifierKeys.Alt) == ModifierKeys.Alt);
                bool usesShift = ((modifierKeys & ModifierKeys.Shift) == ModifierKeys.Shift);
                Key key = eventArgs.KeyEventArgs.Key;
                // With Alt held the key arrives as Key.System and the real key is in SystemKey;
                // for Alt+F, Key is System and SystemKey is F, so F is stored.
                if (eventArgs.KeyEventArgs.Key == Key.System)
                    key = eventArgs.KeyEventArgs.SystemKey;

                // look for a dupe and allow the user to make change
                string label;
                string category;
                string application;
                string author;
                // The search runs over the view model's grandparent, so duplicates are found
                // across all categories under it, and the out values describe the clashing hot key
                // for the prompt.
                HotKeyViewModel dupeViewModel = eventArgs.HotKeyViewModel.Parent.Parent.FindDuplicateKeystroke(
                    usesControl, usesAlt, usesShift, key, out category, out label, out application,
                    out author);

                if (dupeViewModel != null)
                {
                    // Taking a keystroke from an executing hot key needs the user's consent;
                    // otherwise it is taken without asking.
                    if (dupeViewModel.Execute)
                    {
                        // A temporary view model built only to format the new combination for the
                        // prompt.
                        HotKeyViewModel changedViewModel = new HotKeyViewModel(usesControl, usesAlt, usesShift, key);
                        bool yesClicked = MessagePanel.Show(FindAncestorOfType<Window>(sender as DependencyObject),
                            "Duplicate hot key", changedViewModel.HotKeyForDisplay,
                            author, category, label, eventArgs.HotKeyViewModel.Label);

                        if (yesClicked)
                        {
                            // assign our new values
                            eventArgs.HotKeyViewModel.AssignKeystrokeDetails(usesControl, usesAlt, usesShift, key, true);
                            dupeViewModel.DeleteKeystroke();
                        }
                    }
                    else
                    {
                        // assign our new values
                        eventArgs.HotKeyViewModel.AssignKeystrokeDetails(usesControl, usesAlt, usesShift, key);
                        dupeViewModel.DeleteKeystroke();
                    }
                }
                else
                {
                    // assign our new values
                    eventArgs.HotKeyViewModel.AssignKeystrokeDetails(usesControl, usesAlt, usesShift, key);
                }
            }
            catch (InvalidKeyException ex)
            {
                // Keys the view model rejects leave the hot key unchanged and only show the
                // exception message.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Walks up the visual tree starting with obj itself, so an obj that is already a T is
        /// returned; yields null when no ancestor matches or obj is null.
        /// </summary>
        public static T FindAncestorOfType<T>(DependencyObject obj) where T : DependencyObject
        {
            while (obj != null)
            {
                var ancestor = obj as T;
                if (ancestor != null)
                    return ancestor;

                obj = VisualTreeHelper.GetParent(obj);
            }

            return default(T);
        }
        #endregion Static Methods

        #region Destructors
        public void Dispose()
        {
            keystrokeCaptureBox.KeystrokeEntered -= KeystrokeEnteredHandler;
            keystrokeCaptureBox.KeystrokeDeleted -= KeystrokeDeletedHandler;
        }
        #endregion Destructors
    }
}
