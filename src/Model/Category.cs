using System.Xml.Serialization;
using System;

namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// Category is represented in Office Tools Configurator as 3 levels ParentCategory, Category and Keystroke
    /// ParentCategory in HK are grouping all keystrokes defined by user in same place. 
    /// Users can define how these keystrokes are grouped
    /// </summary>
    /// <remarks>
    /// Class implements IDataErrorInfo which impacts how XAML for HkmEditor user control is authored.
    /// Whenever you modify the class, you need to modify the XAML for user control HkmEditor and verify nothing was broken.
    /// </remarks>
    [Serializable]
    public class Category : IDataErrorInfo
    {
        [XmlAttribute]
        public string Label;

        [XmlAttribute]
        public string Author;

        /// <summary>
        /// Sample-data overload that always appends a featured keystroke, so the category ends up
        /// with nKeystrokes + 1 hot keys.
        /// </summary>
        public static Category MakeRandomCategory(string author, string name, int nKeystrokes)
        {
            return MakeRandomCategory(author, name, nKeystrokes, true);
        }

        /// <summary>
        /// Builds a sample category with a new GUID Id, and uses name for both Label and
        /// Description. Each of the four flags passed per keystroke is drawn separately, since
        /// _random.Next(0, 2) returns 0 or 1 with equal chance.
        /// </summary>
        public static Category MakeRandomCategory(string author, string name, int nKeystrokes, bool hasFeaturedKeystroke)
        {
            Category category = new Category
            {
                Id = Guid.NewGuid().ToString(),
                Author = author,
                Label = name,
                Description = name,
            };

            List<HotKey> hotKeys = new List<HotKey>();

            // i is declared outside the loop so the featured keystroke continues the numbering.
            // With nKeystrokes = 3 this gives "Key 1" to "Key 3" and then the featured "Key 4".
            // With 0 the list holds only the featured "Key 1".
            int i = 0;
            for (; i < nKeystrokes; ++i)
            {
                hotKeys.Add(HotKey.MakeRandomKeystroke("Key " + (i + 1), "Key " + (i + 1) + " description", _random.Next(0, 2) != 0, _random.Next(0, 2) != 0, _random.Next(0, 2) != 0, _random.Next(0, 2) != 0, GetRandomKey()));
            }

            if (hasFeaturedKeystroke)
            {
                hotKeys.Add(HotKey.MakeRandomKeystroke("Key " + (i + 1), "Key " + (i + 1) + " description, featured", _random.Next(0, 2) != 0, _random.Next(0, 2) != 0, _random.Next(0, 2) != 0, _random.Next(0, 2) != 0, GetRandomKey(), true));
            }

            category.HotKeys = hotKeys;
            return category;
        }

        /// <summary>
        /// Picks a name from HotKey.AllowedKeys and parses it into the Key enum. The upper bound of
        /// Next is exclusive, so the index stays in range. Enum.Parse throws ArgumentException for
        /// a name that is not a Key member, so every entry must be a Key name.
        /// </summary>
        private static Key GetRandomKey()
        {
            return (Key)Enum.Parse(typeof(Key), HotKey.AllowedKeys[_random.Next(0, HotKey.AllowedKeys.Length)]);
        }

        /// <summary>
        /// Parameterless constructor used by XmlSerializer. Id and Type stay null here. The string
        /// fields start empty, so validation reports them as missing instead of meeting null.
        /// </summary>
        public Category()
        {
            Author = string.Empty;
            Label = string.Empty;
            Description = string.Empty;
            OfficeVersion = string.Empty;
            HotKeys = new List<HotKey>();
        }

        /// <summary>
        /// Every instance gets a new GUID Id. The type argument is stored in Type.
        /// </summary>
        public Category(
            string type,
            string description,
            string label,
            string author,
            string officeVersion)
        {
            HotKeys = new List<HotKey>();
            Id = Guid.NewGuid().ToString();
            Author = author;
            Description = description;
            Label = label;
            OfficeVersion = officeVersion;
            Type = type;
        }

        [XmlIgnore]
        public bool HasFeaturedKeystroke
        {
            // True when at least one keystroke has HotKeyType.Featured.
            get { return FeaturedHotKey != null; }
        }

        [XmlIgnore]
        public HotKey FeaturedHotKey
        {
            // Returns the first Featured keystroke in list order, or null when there is none.
            get
            {
                if (HotKeys != null)
                {
                    foreach (var hk in HotKeys)
                    {
                        if (hk.HotKeyType == HotKeyType.Featured)
                            return hk;
                    }
                }

                return null;
            }
        }

        [XmlAttribute]
        public string Id
        {
            get;
            set;
        }

        [XmlAttribute]
        public string OfficeVersion
        {
            get;
            set;
        }

        /// <summary>
        /// The description of this category
        /// </summary>
        [XmlAttribute]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Type of the HK exactly as in HK.XML
        /// </summary>
        [XmlAttribute]
        public string Type
        {
            get;
            set;
        }

        [XmlArray("HotKeys")]
        [XmlArrayItem("HotKey", typeof(HotKey))]
        private List<HotKey> _hotKeys;

        public List<HotKey> HotKeys
        {
            get
            {
                // Created on demand so the getter never returns null, even after the setter was
                // given null.
                if (_hotKeys == null)
                    _hotKeys = new List<HotKey>();
                return _hotKeys;
            }
            set { _hotKeys = value; }
        }

        #region IDataErrorInfo implementation

        /// <summary>
        /// This implementation of IDataErrorInfo does not provide custom string. It relies on data binding providing same string as string.empty.
        /// We could implement Error, but what value is there in reporting error for entire class if there is an error, e.g. missing category name
        /// user needs to be able to initially enter some random text and then delete it - pretty common scenario especially in multiline text controls
        /// </summary>
        string IDataErrorInfo.Error => null;

        /// <summary>
        /// WPF binding asks for each property by name; a null result means the property is valid.
        /// </summary>
        string IDataErrorInfo.this[string propertyName] => GetValidationError(propertyName);
        #endregion

        #region Validation

        /// <summary>
        /// Returns error message for each property which is to be validated.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            // Names not listed in ValidatedProperties never produce an error.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "Label": error = IsStringMissing(Label) ? "Missing label field" : null; break;
                case "Description": error = IsStringMissing(Description) ? "Missing description field" : null; break;
                case "Author": error = IsStringMissing(Author) ? "Missing author field" : null; break;
            }

            return error;
        }

        private static bool IsStringMissing(string value)
        {
            // Whitespace-only text such as "  " counts as missing.
            return (string.IsNullOrEmpty(value) || value.Trim() == string.Empty);
        }

        #endregion
        /// <summary>
        /// Removes the keystroke but keeps the data structure as parentCategory
        /// </summary>
        public void DeleteKeystroke(string keystrokeId)
        {
            // Ids are compared case-insensitively. The search runs over a copy, and only the first
            // match is removed. A null keystrokeId, or a hot key with a null Id, throws
            // NullReferenceException.
            HotKey keyToRemove = Array.Find<HotKey>(this.HotKeys.ToArray(), (k) => k.Id.ToLower() == keystrokeId.ToLower());
            if (keyToRemove != null)
            {
                // The keystroke is invalidated while it is still in the list, and removed
                // afterwards.
                keyToRemove.InvalidateKeystroke();
                this.HotKeys.Remove(keyToRemove);
            }
        }

        /// <summary>
        /// Add new hot key to the category
        /// </summary>
        public HotKey AddNewHotKey(string label, string description, string officeVersion, string procedureName, string parameter, bool execute, bool mutable, string hotKey)
        {
            // Adds a regular (non-featured) hot key.
            return AddNewHotKey(label, description, officeVersion, procedureName, parameter, execute, mutable, false, hotKey);
        }

        /// <summary>
        /// Add new hot key to the category
        /// </summary>
        public HotKey AddNewHotKey(string label, string description, string officeVersion, string procedureName, string parameter, bool execute, bool mutable, bool featured, string hotKey)
        {
            HotKey hk = new HotKey
            {
                Id = Guid.NewGuid().ToString(),
                Label = label,
                Description = description,
                OfficeVersion = officeVersion,
                ProcedureName = procedureName,
                Parameter = parameter,
                Execute = execute,
                Mutable = mutable,
                HotKeyText = hotKey,
                HotKeyType = featured ? HotKeyType.Featured : HotKeyType.Regular
            };

            // Existing keys are demoted before the new one is added, so a featured addition
            // becomes the only Featured key. A regular addition leaves any current featured key as
            // it is.
            if (featured)
                foreach (var k in this.HotKeys)
                    k.HotKeyType = HotKeyType.Regular;

            this.HotKeys.Add(hk);
            return hk;
        }

        public override string ToString()
        {
            return string.Format("Category: Label={0}, Desc={1}, Office={2}, HasFeatured={3}, Keys={4}", this.Label, this.Description, this.OfficeVersion, this.HasFeaturedKeystroke, this.HotKeys.Count);
        }

        /// <summary>
        /// Seeded from DateTime ticks truncated to int. System.Random is not thread-safe, and this
        /// instance is shared by all sample-data calls.
        /// </summary>
        private static Random _random = new Random((int)DateTime.Now.Ticks);

        private static readonly string[] ValidatedProperties = { "Label", "Description", "Author" };
    }
}
