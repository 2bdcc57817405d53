using System;
using System.Windows.Input;
using System.Linq;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.OfficeTools.HotKeyManager.Model;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// This view model maps to a derivative of the office application category and
    /// provides the infrastructure to hook up to the UI.
    /// </remarks>
    public class HotKeyViewModel : ViewModelBase
    {
        #region Public ctor(s)
        /// <summary>
        /// Initializes a new instance of the HotKeyViewModel class.
        /// </summary>
        /// <param name="usesControl">true if the Ctrl key was pressed; false otherwise.</param>
        /// <param name="usesAlt">true if the Alt key was pressed; false otherwise.</param>
        /// <param name="usesShift">true if the Shift key was pressed; false otherwise.</param>
        /// <param name="key">The key that was pressed.</param>
        public HotKeyViewModel(bool usesControl, bool usesAlt, bool usesShift, Key key)
        {
            _hotKey = new HotKey()
            {
                UsesControlKey = usesControl,
                UsesAltKey = usesAlt,
                UsesShiftKey = usesShift,
                Key = key
            };
        }

        /// <summary>
        /// Initializes a new instance of the HotKeyViewModel class.
        /// </summary>
        public HotKeyViewModel(CategoryViewModel parent, string keystroke)
        {
            _parent = parent;

            if (keystroke == null)
                throw new ArgumentNullException("HotKeyViewModel ctor");
            // The keystroke text is parsed into a new HotKey; parse problems go to the shared
            // HotKey.ParsingErrors list.
            _hotKey = Model.HotKey.KeystrokeFromAbbreviatedKey(keystroke);
        }

        /// <summary>
        /// Initializes a new instance of the HotKeyViewModel class.
        /// </summary>
        public HotKeyViewModel(CategoryViewModel parent, HotKey hotKey)
        {
            _parent = parent;

            if (hotKey == null)
                throw new ArgumentNullException("HotKeyViewModel ctor");
            _hotKey = hotKey;
        }
        #endregion

        #region Private member(s)
        /// <summary>
        /// Reference to the parent (i.e.: category) view model.
        /// </summary>
        private CategoryViewModel _parent;

        /// <summary>
        /// Reference to the model object wrapped by this class.
        /// </summary>
        private HotKey _hotKey;

        /// <summary>
        /// Indicates whether this item is selected in the list view.
        /// </summary>
        /// <remarks>
        /// Helper and clean up this user control wide, by removing binding to
        /// the underlying listview selected items collection.
        /// </remarks>
        private bool _selected;

        /// <summary>
        /// Determines whether data has been modified in this object.
        /// </summary>
        private bool _isDirty;
        #endregion

        #region Public propert(ies)
        /// <summary>
        /// Gets or sets a value indicating whether the hot key is selected.
        /// </summary>
        /// <remarks>
        /// This is the listview item as its bound to a listview control.
        /// </remarks>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        /// <summary>
        /// Gets the hot key's parent category.
        /// </summary>
        public CategoryViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Gets the unique identifier for this hot key.
        /// </summary>
        public string Id
        {
            get
            {
                return _hotKey.Id;
            }
        }

        /// <summary>
        /// Gets or sets the label associated with this hot key.
        /// </summary>
        /// <remarks>
        /// This label is what shows up in the hot key manager labels list column.
        /// </remarks>
        public string Label
        {
            get
            {
                return _hotKey.Label;
            }
            set
            {
                _hotKey.Label = value;
                OnPropertyChanged("Label");
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets the Office version that this hot key applies to.
        /// </summary>
        /// <remarks>
        /// This property allows hot keys within the namespace to apply to specific versions of office.
        /// When this property is "All" it follows that the hot key will apply to all supported versions of
        /// office; otherwise an explicit version can be used (e.g.: Office 2010).
        /// </remarks>
        public string OfficeVersion
        {
            get
            {
                // Walks category, application and manager; any missing link falls back to the raw
                // version text.
                if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null)
                {
                    foreach (SupportedVersionViewModel sv in Parent.Parent.Parent.SupportedVersions)
                    {
                        // Maps the stored version number to its display text; with no match the
                        // raw number is shown.
                        if (sv.Number == _hotKey.OfficeVersion)
                            return sv.Display;
                    }
                }
                return _hotKey.OfficeVersion;
            }
        }

        /// <summary>
        /// Gets or sets a friendly description of this hot key.
        /// </summary>
        /// <remarks>
        /// This description is used to describe the function of the hot key. The hot key manager
        /// currently uses the description for tooltip over info.
        /// </remarks>
        public string Description
        {
            get
            {
                return _hotKey.Description;
            }
            set
            {
                _hotKey.Description = value;
                OnPropertyChanged("Description");
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this hot key is valid and parsed okay.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _hotKey.IsValid;
            }
            // The value is ignored; the setter only asks bound views to read the model's IsValid
            // again.
            set
            {
                OnPropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this hot key can be reassigned.
        /// </summary>
        public bool Mutable
        {
            get
            {
                return _hotKey.Mutable;
            }
            set
            {
                _hotKey.Mutable = value;
                OnPropertyChanged("Mutable");
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this hot is to be executed.
        /// </summary>
        /// <returns>
        /// true if the hot key is to be invoked; false otherwise.
        /// </returns>
        public bool Execute
        {
            get
            {
                return _hotKey.Execute;
            }
            set
            {
                _hotKey.Execute = value;
                OnPropertyChanged("Execute");
                IsDirty = true;
            }
        }

        /// <summary>
        /// Gets the type of hot key in the spectrum (e.g.: featured or regular).
        /// </summary>
        public HotKeyType HotKeyType
        {
            get { return _hotKey.HotKeyType; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data has changed within this hot key.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            // Any dirty change also refreshes the display, abbreviation, Execute and IsValid
            // bindings, since those depend on the keystroke.
            set
            {
                _isDirty = value;
                // Update binding to hot key display
                OnPropertyChanged("HotKeyForDisplay");
                OnPropertyChanged("AbbreviatedHotKey");
                OnPropertyChanged("Execute");
                OnPropertyChanged("IsValid");
                OnPropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Ctrl key is used in this hot key.
        /// </summary>
        public bool UsesControlKey
        {
            get
            {
                return _hotKey.UsesControlKey;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Alt key is used in this hot key.
        /// </summary>
        public bool UsesAltKey
        {
            get
            {
                return _hotKey.UsesAltKey;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Shift key is used in this hot key.
        /// </summary>
        public bool UsesShiftKey
        {
            get
            {
                return _hotKey.UsesShiftKey;
            }
        }

        /// <summary>
        /// Gets the main character in this hot key.
        /// </summary>
        /// <remarks>
        /// Currently, the main character is any conceivable character that can be assigned
        /// to a hot key in addition to (and or not withstanding) any of the three modifying
        /// keys (i.e.: control, alt, and shift).
        /// </remarks>
        public Key Key
        {
            get
            {
                return _hotKey.Key;
            }
        }

        /// <summary>
        /// Gets the hot key combination suitable for display.
        /// </summary>
        /// <remarks>
        /// This is not the abbreviated hot key (that is not used for presentation purposes) but rather
        /// that hot key configuration text that is to be presented on some user interface component.
        /// </remarks>
        public string HotKeyForDisplay
        {
            get
            {
                return _hotKey.HotKeyForDisplay;
            }
        }

        /// <summary>
        /// Gets the abbreviated hot key associated with this hot key.
        /// </summary>
        public string AbbreviatedHotKey
        {
            get
            {
                return _hotKey.HotKeyText;
            }
        }
        #endregion

        #region Public method(s)
        /// <summary>
        /// Marks this object for deletion by clearing out hot key data.
        /// </summary>
        public void Invalidate()
        {
            // The model keystroke is cleared but IsDirty is left unchanged; only the bindings are
            // refreshed.
            _hotKey.InvalidateKeystroke();

            // Refresh UI bound to object
            OnPropertyChanged("HotKeyForDisplay");
            OnPropertyChanged("AbbreviatedHotKey");
            OnPropertyChanged("Execute");
            OnPropertyChanged("IsValid");
            OnPropertyChanged("IsDirty");
        }
        #endregion

        public bool Matches(bool usesControl, bool usesAlt, bool usesShift, Key key)
        {
            return _hotKey.Matches(usesControl, usesAlt, usesShift, key);
        }

        /// <summary>
        /// Resets the dirty state of this object.
        /// </summary>
        public void ResetState()
        {
            // Clears the model's state too, so the next save does not see this key as changed.
            _hotKey.ResetState();
            IsDirty = false;
        }

        /// <summary>
        /// Associates the supplied key stroke with this hot key (defaulting overwrite to false).
        /// </summary>
        /// <param name="usesControl">
        /// true to indicate that the associate hot key uses the control key.
        /// </param>
        /// <param name="usesAlt">
        /// true to indicate that the associate hot key uses the alt key.
        /// </param>
        /// <param name="usesShift">
        /// true to indicate that the associate hot key uses the shift key.
        /// </param>
        /// <param name="key">
        /// Key to be tied to the associated hot key.
        /// </param>
        public void AssignKeystrokeDetails(bool usesControl, bool usesAlt, bool usesShift, Key key)
        {
            AssignKeystrokeDetails(usesControl, usesAlt, usesShift, key, false);
        }
        /// <summary>
        /// Associates the supplied key stroke with this hot key.
        /// </summary>
        /// <param name="usesControl">
        /// true to indicate that the associate hot key uses the control key.
        /// </param>
        /// <param name="usesAlt">
        /// true to indicate that the associate hot key uses the alt key.
        /// </param>
        /// <param name="usesShift">
        /// true to indicate that the associate hot key uses the shift key.
        /// </param>
        /// <param name="key">
        /// Key to be tied to the associated hot key.
        /// </param>
        /// <param name="overwrite">
        /// When false, an enabled hot key that already uses the same
        /// keystroke causes an exception.
        /// </param>
        /// <exception cref="DuplicateKeyException">
        /// Thrown when an enabled duplicate hot key is found and overwrite is false.
        /// </exception>
        public void AssignKeystrokeDetails(bool usesControl, bool usesAlt, bool usesShift, Key key, bool overwrite)
        {
            // The duplicate check runs only when the key belongs to a category inside an
            // application; a standalone key is assigned without it.
            if (Parent != null && _parent.Parent != null)
            {
                string category, label, application, author;
                // Searches only within this key's own application.
                HotKeyViewModel matchingHotKey = _parent.Parent.FindDuplicateKeystroke(usesControl, usesAlt, usesShift, key, out category, out label, out application, out author);
                if (matchingHotKey != null)
                {
                    // Only if it is enabled does it matter.
                    if (matchingHotKey.Execute)
                    {
                        if (!overwrite)
                        {
                            // Throws before the model changes, so a refused assignment leaves the
                            // key as it was.
                            throw new DuplicateKeyException("", usesControl, usesAlt, usesShift, key);
                        }
                    }
                }
            }
            _hotKey.AssignKeystrokeDetails(usesControl, usesAlt, usesShift, key);

            // Update UI with the settings
            IsDirty = true;
            OnPropertyChanged("UsesControlKey");
            OnPropertyChanged("UsesAltKey");
            OnPropertyChanged("UsesShiftKey");
            OnPropertyChanged("Key");
        }

        /// <summary>
        /// Deletes the keystroke associated with this view model.
        /// </summary>
        /// <remarks>
        /// Deletion causes the hot key to be removed from the containing category upon a save action.
        /// </remarks>
        public void DeleteKeystroke()
        {
            // Restoring an earlier keystroke or clearing it is a change either way.
            _hotKey.DeleteKeystroke();
            IsDirty = true;
        }
    }
}
