using System;
using System.Collections.ObjectModel;
using Talrotro.OfficeTools.HotKeyManager.Model;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// This view model pertains to an office application category.
    /// </remarks>
    public class CategoryViewModel : ViewModelBase
    {
        private ApplicationViewModel _parent;

        private Category _category;

        private bool _featuredMatchedSearch;
        private bool _isExpanded = false;
        private bool _isDirty;

        private ObservableCollection<HotKeyViewModel> _hotKeys = new ObservableCollection<HotKeyViewModel>();
        private HotKeyViewModel _currentHotKey;
        private HotKeyViewModel _featuredKeystroke;

        /// <summary>
        /// A null parent is accepted and disables filtering, so every hot key is kept; a null
        /// category throws.
        /// </summary>
        public CategoryViewModel(ApplicationViewModel parent, Category category)
        {
            _parent = parent;

            if (category == null)
                throw new ArgumentNullException("CategoryViewModel ctor");
            _category = category;

            _hotKeys = new ObservableCollection<HotKeyViewModel>();
            // Only regular hot keys become list items; featured ones only set the match flag and
            // are built lazily by FeaturedKeystroke.
            foreach (HotKey hk in category.HotKeys)
            {
                if (hk.HotKeyType == HotKeyType.Regular)
                {
                    // Filtering happens once, here; changing the parent's filter later does not
                    // rebuild this collection.
                    if (Match(hk))
                        _hotKeys.Add(new HotKeyViewModel(this, hk));
                }
                else if (hk.HotKeyType == HotKeyType.Featured)
                {
                    // Set only when the featured key matches, so it stays false for categories
                    // without one.
                    if (Match(hk))
                        _featuredMatchedSearch = true;
                }
            }
        }

        /// <summary>
        /// An empty filter, or no parent, matches everything.
        /// </summary>
        private bool Match(HotKey k)
        {
            if (_parent == null || String.IsNullOrEmpty(_parent.Filter))
                return true;
            return k.Matches(_parent.Filter, _parent.SearchOptions);
        }

        /// <summary>
        /// The target is lowered but the filter is not, so Contains finds "copy" in "Copy cells"
        /// only when the filter is lower case too; the other options ignore case.
        /// </summary>
        private bool Match(string target)
        {
            if (_parent == null || String.IsNullOrEmpty(_parent.Filter))
                return true;
            if (String.IsNullOrEmpty(target))
                return false;
            target = target.ToLower();
            switch (_parent.SearchOptions)
            {
                case SearchOptions.Exact:
                    if (String.Compare(target, _parent.Filter, true) == 0)
                        return true;
                    break;

                case SearchOptions.Contains:
                    if (target.Contains(_parent.Filter))
                        return true;
                    break;

                case SearchOptions.Ends:
                    if (target.EndsWith(_parent.Filter, StringComparison.CurrentCultureIgnoreCase))
                        return true;
                    break;

                case SearchOptions.Starts:
                    if (target.StartsWith(_parent.Filter, StringComparison.CurrentCultureIgnoreCase))
                        return true;
                    break;

                // An unrecognised search option never matches.
                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the featured keystroke when last found, matched the filtering
        /// criteria.
        /// </summary>
        /// <remarks>
        /// This property can be used to find out if there was a match with the featured keystroke only,
        /// and this can be used to display HotKeys with no matches.
        /// </remarks>
        public bool FeaturedMatchedSearch
        {
            get { return _featuredMatchedSearch; }
        }

        /// <summary>
        /// Gets the number of keystrokes associated with this category.
        /// </summary>
        public int NumberOfKeystrokes
        {
            get { return _hotKeys.Count; }
        }

        /// <summary>
        /// Gets the parent associated with this entity.
        /// </summary>
        public ApplicationViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tree node for this category is expanded or not.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data has changed within this category.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; OnPropertyChanged("IsDirty"); }
        }

        /// <summary>
        /// Gets or sets the unique identifier for this category.
        /// </summary>
        public string Id
        {
            get { return _category.Id; }
            // Editing any descriptive field marks the category dirty, which feeds the manager's
            // IsDirty and the reload command.
            set { _category.Id = value; OnPropertyChanged("Id"); IsDirty = true; }
        }

        /// <summary>
        /// Gets or sets the label for this category.
        /// </summary>
        /// <remarks>
        /// The label normally represents text that shows up in the tab header, if viewing in HotKeyManager.
        /// </remarks>
        public string Label
        {
            get { return _category.Label; }
            set { _category.Label = value; OnPropertyChanged("Label"); IsDirty = true; }
        }

        /// <summary>
        /// Gets or sets the category description.
        /// </summary>
        public string Description
        {
            get { return _category.Description; }
            set { _category.Description = value; OnPropertyChanged("Description"); IsDirty = true; }
        }

        /// <summary>
        /// Gets or sets the category's author.
        /// </summary>
        public string Author
        {
            get { return _category.Author; }
            set { _category.Author = value; OnPropertyChanged("Author"); IsDirty = true; }
        }

        /// <summary>
        /// Gets or sets the category's type.
        /// </summary>
        /// <remarks>This is used to facilitate writing of macros and should not be changed unless
        /// there is a need to update hotkey definitions.</remarks>
        public string Type
        {
            get { return _category.Type; }
            set { _category.Type = value; OnPropertyChanged("Type"); IsDirty = true; }
        }

        /// <summary>
        /// Gets or sets the current hot key for this category.
        /// </summary>
        /// <remarks>
        /// The current hot key pertains to a hot key that is highlighted in the
        /// hot key manager.
        /// </remarks>
        public HotKeyViewModel CurrentHotKey
        {
            get { return _currentHotKey; }
            set { _currentHotKey = value; OnPropertyChanged("CurrentHotKey"); }
        }

        /// <summary>
        /// Gets a value indicating whether the current category has a featured keystroke.
        /// </summary>
        public bool HasFeaturedKeystroke
        {
            get { return _category.FeaturedHotKey != null; }
        }

        /// <summary>
        /// Gets the featured hot key as it's associated with the current category.
        /// </summary>
        public HotKeyViewModel FeaturedKeystroke
        {
            // Built once on first read and cached; a later change to the model's featured hot key
            // is not picked up.
            get 
            {
                if (_featuredKeystroke == null)
                {
                    if (_category.FeaturedHotKey != null)
                        _featuredKeystroke = new HotKeyViewModel(this, _category.FeaturedHotKey);
                }
                return _featuredKeystroke;
            }
        }

        /// <summary>
        /// Gets all hot keys associate with this category.
        /// </summary>
        /// <remarks>
        /// A hot key can have the features text or abbreviated text.
        /// </remarks>
        public ObservableCollection<HotKeyViewModel> HotKeys
        {
            get { return _hotKeys; }
            // Replacing the whole collection counts as a change and marks the category dirty.
            set { _hotKeys = value; OnPropertyChanged("HotKeys"); IsDirty = true; }
        }
    }
}
