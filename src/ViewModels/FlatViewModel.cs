/*
 * Holds one keystroke together with its category and application view models, so each can sit in
 * one flat row. Each setter raises a change notice under its own property name so bound views
 * refresh.
 */
using System.ComponentModel;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// This class provides a flat view of a keystroke.
    /// </remarks>
    public class FlatViewModel : ViewModelBase
    {
        /// <summary>
        /// The three references are set independently, and nothing here checks that the keystroke
        /// belongs to the given category or application.
        /// </summary>
        private ApplicationViewModel _application;
        public ApplicationViewModel Application
        {
            get { return _application; }
            set { _application = value; OnPropertyChanged("Application"); }
        }
        private CategoryViewModel _category;
        public CategoryViewModel Category
        {
            get { return _category; }
            set { _category = value; OnPropertyChanged("Category"); }
        }
        private HotKeyViewModel _keystroke;
        public HotKeyViewModel Keystroke
        {
            get { return _keystroke; } 
            set { _keystroke = value; OnPropertyChanged("Keystroke"); }
        }
    }
}
