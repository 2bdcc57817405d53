/*
 * Code-behind for a modal message window with a caption, a text and one button that closes it; the
 * static Show builds, owns and displays it in one call.
 */
using System.Windows;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// Interaction logic for GeneralMessagePanel.xaml
    /// </summary>
    public partial class GeneralMessagePanel
    {
        public GeneralMessagePanel()
        {
            InitializeComponent();
        }

        public static void Show(Window owner, string caption, string msg)
        {
            // Owner and Topmost keep the panel above the owning window, and ShowDialog blocks the
            // caller until the button closes it.
            var warningMsgBox = new GeneralMessagePanel { Title = caption, Message = msg, Owner = owner, Topmost = true };
            warningMsgBox.ShowDialog();
        }

        public string Message
        {
            // The text lives only in the XAML text block, so Message holds no state of its own.
            get { return textMessage.Text; }
            set { textMessage.Text = value; }
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
