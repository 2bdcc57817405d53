/*
 * Code-behind for a user control whose constructor only loads its XAML layout and adds no logic of
 * its own.
 */
using System.Windows.Controls;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// Interaction logic for CategoryControl.xaml
    /// </summary>
    public partial class CategoryControl : UserControl
    {
        public CategoryControl()
        {
            InitializeComponent();
        }
    }
}
