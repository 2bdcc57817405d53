using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Talrotro.OfficeTools.HotKeyManager.Model;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// This view model pertains to an office application and holds its categories, filtered by
    /// Filter and SearchOptions.
    /// </remarks>
    public class ApplicationViewModel : ViewModelBase
    {
        #region Private member(s)
        private readonly HotKeyManagerViewModel _parent;
        private readonly OfficeApplication _application;
        private ObservableCollection<CategoryViewModel> _categories;
        private string _filter;
        private SearchOptions _searchOptions = SearchOptions.Contains;
        private bool _dirtyBeforeRebuild;
        #endregion

        #region Public ctor(s)
        /// <summary>
        /// Initializes a new instance of the ApplicationViewModel class.
        /// </summary>
        public ApplicationViewModel(HotKeyManagerViewModel parent, OfficeApplication application)
        {
            _parent = parent;
            _application = application;
            BuildCategories();
        }
        #endregion

        #region Public propert(ies)
        /// <summary>
        /// Gets the manager view model that holds this application.
        /// </summary>
        public HotKeyManagerViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public string Name
        {
            get { return _application.Name; }
        }

        /// <summary>
        /// Gets the categories of the application, built with the current filter.
        /// </summary>
        public ObservableCollection<CategoryViewModel> Categories
        {
            get { return _categories; }
        }

        /// <summary>
        /// Gets or sets the text that the categories' hot keys are filtered by.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set { _filter = value; OnPropertyChanged("Filter"); BuildCategories(); }
        }

        /// <summary>
        /// Gets or sets how the filter is matched.
        /// </summary>
        public SearchOptions SearchOptions
        {
            get { return _searchOptions; }
            set { _searchOptions = value; OnPropertyChanged("SearchOptions"); BuildCategories(); }
        }

        /// <summary>
        /// Gets a value indicating whether any category or hot key of this application changed since
        /// the last ResetState, including edits made before the categories were rebuilt.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _dirtyBeforeRebuild || _categories.Any(c => c.IsDirty || (c.FeaturedKeystroke != null && c.FeaturedKeystroke.IsDirty) ||
                                                                 c.HotKeys.Any(h => h.IsDirty));
            }
        }
        #endregion

        #region Public method(s)
        /// <summary>
        /// Resets the dirty state of the categories and their hot keys.
        /// </summary>
        public void ResetState()
        {
            _dirtyBeforeRebuild = false;
            foreach (CategoryViewModel cvm in _categories)
            {
                cvm.IsDirty = false;
                if (cvm.FeaturedKeystroke != null)
                    cvm.FeaturedKeystroke.ResetState();
                foreach (HotKeyViewModel hvm in cvm.HotKeys)
                    hvm.ResetState();
            }
        }

        /// <summary>
        /// Returns the hot key of this application with the same modifiers and key, or null.
        /// </summary>
        public HotKeyViewModel FindDuplicateKeystroke(bool usesControl, bool usesAlt, bool usesShift, Key key, out string category, out string label, out string application, out string author)
        {
            return _parent.FindDuplicateKeystroke(this, usesControl, usesAlt, usesShift, key, out category, out label, out application, out author);
        }
        #endregion

        #region Private method(s)
        private void BuildCategories()
        {
            _dirtyBeforeRebuild = _categories != null && IsDirty;
            _categories = new ObservableCollection<CategoryViewModel>(_application.Categories.Select(c => new CategoryViewModel(this, c)));
            OnPropertyChanged("Categories");
        }
        #endregion
    }
}
