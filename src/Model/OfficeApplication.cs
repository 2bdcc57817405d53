using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    /// <remarks>
    /// Provides the entry architectural element mapping to Excel, OneNote, and Outlook. This
    /// class provides top level definition of the object hierarchy as namespace and serializable.
    /// </remarks>
    [Serializable]
    public class OfficeApplication : IDataErrorInfo
    {
        [XmlArray("Categories")]
        [XmlArrayItem("Category", typeof(Category))]
        public Category[] Categories;

        public OfficeApplication()
        {
            Id = String.Empty;
            Name = String.Empty;
            Culture = String.Empty;
            // An empty array rather than null lets HasKeystrokes and the search helpers loop
            // without checks before deserialization fills it.
            Categories = new Category[]{};
        }

        /// <summary>
        /// Gets a value indicating whether this Office app has hot keys defined.
        /// </summary>
        [XmlIgnore]
        public bool HasKeystrokes
        {
            get
            {
                foreach (Category category in Categories)
                {
                    // Assumes every category has a non-null HotKeys collection.
                    if (category.HotKeys.Count > 0)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the unique id of this application.
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of this application (i.e.: Excel, Outlook, or OneNote).
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the culture of the Office product.
        /// </summary>
        [XmlAttribute]
        public string Culture { get; set; }

        #region IDataErrorInfo implementation

        string IDataErrorInfo.Error { get { return null; } }
        string IDataErrorInfo.this[string propertyName] { get { return GetValidationError(propertyName); } }

        /// <summary>
        /// Names outside this list get no validation error.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "Id", "Name", "Culture" };

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            switch (propertyName)
            {
                case "Id":
                    error = (Utils.IsStringMissing(Id)) ? "Missing Id field" : null;
                    break;

                case "Name":
                    error = (Utils.IsStringMissing(Name)) ? "Missing name field" : null;
                    break;
                    
                case "Culture":
                    error = (Utils.IsStringMissing(Culture)) ? "Missing culture field" : null;
                    break;
            }
            return error;
        }
        #endregion

        #region Public/internal event(s)
        /// <summary>
        /// Occurs when a new keystroke is added to this application.
        /// </summary>
        public event EventHandler<KeystrokeAddedEventArgs> KeystrokeAdded;

        /// <summary>
        /// Invokes the keystroke added event handler.
        /// </summary>
        /// <param name="e">Provides a reference to KeystrokeAddedEventArgs associated with
        /// this event.</param>
        private void InvokeKeystrokeAdded(KeystrokeAddedEventArgs e)
        {
            EventHandler<KeystrokeAddedEventArgs> handler = KeystrokeAdded;
            if (handler != null)
                handler(this, e);
        }
        #endregion

        public Category AddCategory(string type, string description, string label, string author, string officeVersion)
        {
            // Categories are matched by Type, not Id; an existing one is returned unchanged and
            // the other arguments are ignored.
            Category category = Categories.FirstOrDefault(c => c.Type == type);
            if (category != null)
                return category;

            // Arrays keep the XmlArray mapping; each add copies the array, growing it by one, for
            // example from 3 to 4 slots.
            Array.Resize<Category>(ref Categories, Categories.Length + 1);
            if (officeVersion == null)
                officeVersion = String.Empty;
            if (description == null)
                description = String.Empty;
            // A null or empty author defaults to "Talrotro", while a null description or version
            // becomes an empty string.
            if (String.IsNullOrEmpty(author))
                author = "Talrotro";
            category = new Category(type, description, label, author, officeVersion);
            Categories[Categories.Length - 1] = category;
            return category;
        }

        public bool DeleteCategory(string id, bool evenIfPopulated)
        {
            Category cat = Categories.FirstOrDefault(c => c.Id == id);
            if (cat == null)
                return false;
            // Refuses to drop a category that still has hot keys unless evenIfPopulated is true.
            if (!evenIfPopulated && cat.HotKeys.Count > 0)
                return false;
            if (cat.HotKeys.Count > 0)
                cat.HotKeys.Clear();
            // Removes every category with this id, not only the first one found.
            Categories = Categories.Where(c => c.Id != id).ToArray();
            return true;
        }

        public HotKey AddNewKeystroke(string categoryId, 
            string label, 
            string officeVersion,
            string description,
            string procedureName,
            string parameter,
            bool execute,
            bool mutable,
            string hotKey)
        {
            // An unknown category id throws instead of creating a category.
            Category category = Array.Find<Category>(Categories, (c) => c.Id == categoryId);
            if (category == null)
                throw new InvalidCategoryException("Invalid category", categoryId);
            HotKey newKeystroke = category.AddNewHotKey(label, description, officeVersion, procedureName, parameter, execute, mutable, hotKey);
            // Raised only after the hot key has been added to its category.
            InvokeKeystrokeAdded(new KeystrokeAddedEventArgs(newKeystroke));
            return newKeystroke;
        }

        /// <summary>
        /// Returns a string representation of this class.
        /// </summary>
        public override string ToString()
        {
            return
                String.Format("App: Name={0}, Categories={1}",
                Name,
                Categories.Length);
        }
    }

    /// <summary>
    /// Thrown for a category id that the application does not hold.
    /// </summary>
    public class InvalidCategoryException : ApplicationException
    {
        public string CategoryId { get; set; }

        public InvalidCategoryException(string message, string categoryId)
            : base(message)
        {
            CategoryId = categoryId;
        }
    }
}
