/*
 * A WPF window whose code-behind only loads its XAML layout and closes the window when its button
 * is clicked.
 */
namespace Talrotro.OfficeTools.HotKeyManager.Controls
{
    using System.Windows;

    public partial class LoadingErrorsWindow : Window
    {
        public LoadingErrorsWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

}
