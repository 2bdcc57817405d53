namespace Talrotro.OfficeTools.HotKeyManager.Controls
{
    using System;
    using System.Windows;

    /// <summary>
    /// Asks whether a hot key that is already assigned should be assigned to another label instead.
    /// </summary>
    public partial class MessagePanel : Window
    {
        /// <summary>
        /// Initializes a new instance of the MessagePanel class.
        /// </summary>
        public MessagePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Modal and Topmost; the owner may be null. Returns true only when Yes is clicked.
        /// </summary>
        public static bool Show(Window owner, string caption, string hotKey, string author, string category, string label, string newLabel)
        {
            var panel = new MessagePanel { Title = caption, Owner = owner, Topmost = true };
            panel.textMessage.Text = String.Format("{0} is already assigned to '{1}' in category '{2}' ({3}). Do you want to assign it to '{4}' instead?",
                hotKey, label, category, author, newLabel);
            return panel.ShowDialog() == true;
        }

        private void YesClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
