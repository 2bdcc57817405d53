/*
 * Exercises HotKeyManagerModel against the sample file that SampleFolder provides, with no view
 * models involved. The tests cover a load, save and reload round trip, files that load with
 * errors, and edits through OfficeApplication. The edit test checks category and keystroke
 * arguments field by field, and the KeystrokeAdded event, before deleting the category again.
 */
using System.IO;
using System.Linq;
using System.Windows.Input;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Xunit;

namespace Talrotro.OfficeTools.HotKeyManager.Tests
{
    public class HotKeyManagerModelTests : SampleFolder
    {
        [Fact]
        public void LoadsTheSampleAndSavesItBack()
        {
            HotKeyManagerModel model = HotKeyManagerModel.LoadFromXml(SamplePath);

            Assert.False(model.HasLoadingErrors);
            Assert.Empty(model.LoadingErrors);
            Assert.Empty(HotKey.ParsingErrors);
            // The sample holds Excel and then Word, and later tests index them by position: 0 is
            // Excel and 1 is Word.
            Assert.Equal(new[] { "Microsoft Excel", "Microsoft Word" }, model.Applications.Select(a => a.Name));
            Category[] excel = model.Applications[0].Categories;
            Assert.Equal("Paste values", excel[0].FeaturedHotKey.Label);
            Assert.Equal("Number Formatting", excel[1].Label);
            // The category's label and description are both the spaced form that Decamelize
            // produces.
            Assert.Equal("Number Formatting", excel[1].Description);

            string savedPath = Path.Combine(Folder, "saved.xml");
            model.Save(savedPath);
            HotKeyManagerModel saved = HotKeyManagerModel.LoadFromXml(savedPath);

            Assert.Empty(saved.LoadingErrors);
            // Describe flattens every hot key into a string, so the saved copy is compared by
            // value and in order, not by object identity.
            Assert.Equal(Describe(model), Describe(saved));
        }

        [Fact]
        public void DuplicatedIdAndMissingFileAreLoadingErrors()
        {
            // WriteSample is given a file name and two id strings. The assertion below expects two
            // loading errors naming the second id, so the resulting file carries that id twice.
            string duplicated = WriteSample("duplicated.xml", "D615A068-EFC0-45D3-A88F-17A4989EC5CA", "58E47AE2-F952-4C9F-8C64-D9F800A76B92");
            HotKeyManagerModel model = HotKeyManagerModel.LoadFromXml(duplicated);
            Assert.True(model.HasLoadingErrors);
            Assert.Equal(2, model.LoadingErrors.Count(e => e.Contains("58E47AE2-F952-4C9F-8C64-D9F800A76B92")));

            string missingPath = Path.Combine(Folder, "missing.xml");
            // A missing file still yields a model rather than an exception: it has exactly one
            // loading error and keeps the requested path.
            HotKeyManagerModel missing = HotKeyManagerModel.LoadFromXml(missingPath);
            Assert.True(missing.HasLoadingErrors);
            Assert.Single(missing.LoadingErrors);
            Assert.Equal(missingPath, missing.FilePath);

            string broken = WriteSample("broken.xml", "</HotKeyManagerModel>", string.Empty);
            // An unparseable file likewise gives back a model with errors, and FilePath still
            // points at the broken file.
            HotKeyManagerModel fallback = HotKeyManagerModel.LoadFromXml(broken);
            Assert.True(fallback.HasLoadingErrors);
            Assert.Equal(broken, fallback.FilePath);
        }

        [Fact]
        public void AddsAndDeletesCategoriesAndKeystrokes()
        {
            HotKeyManagerModel model = HotKeyManagerModel.LoadFromXml(SamplePath);
            HotKey added = null;
            model.KeystrokeAdded += (sender, e) => added = e.NewHotKey;
            OfficeApplication word = model.Applications[1];

            // The arguments land in Type, Description, Label, Author and OfficeVersion in that
            // order. A null author is replaced by the default author string asserted on the next
            // line.
            Category tables = word.AddCategory("tables", "Table tools", "Tables", null, "14");
            Assert.Equal(new[] { "tables", "Table tools", "Tables", "Talrotro", "14" },
                new[] { tables.Type, tables.Description, tables.Label, tables.Author, tables.OfficeVersion });
            // A second AddCategory with the same type returns the existing category and ignores
            // the new values.
            Assert.Same(tables, word.AddCategory("tables", "Other", "Other", "Other", "11"));

            // "^%r" is read as Ctrl+Alt+R, as the Matches check below confirms. The two bools
            // become Execute (true) and Mutable (false).
            HotKey hotKey = word.AddNewKeystroke(tables.Id, "Insert row", "12", "Inserts a row", "InsertRow", "Above", true, false, "^%r");
            Assert.Same(hotKey, added);
            Assert.Contains(hotKey, tables.HotKeys);
            Assert.Equal(new[] { "Insert row", "12", "Inserts a row", "InsertRow", "Above" },
                new[] { hotKey.Label, hotKey.OfficeVersion, hotKey.Description, hotKey.ProcedureName, hotKey.Parameter });
            Assert.True(hotKey.Execute);
            Assert.False(hotKey.Mutable);
            Assert.True(hotKey.Matches(true, true, false, Key.R));
            // An unknown category id raises InvalidCategoryException instead of creating a
            // category.
            Assert.Throws<InvalidCategoryException>(() => word.AddNewKeystroke("unknown", "Label", "12", "Description", "Procedure", "", true, true, "^%u"));

            // With false, DeleteCategory declines and returns false. With true, it removes the
            // category, which still holds the keystroke added above.
            Assert.False(word.DeleteCategory(tables.Id, false));
            Assert.True(word.DeleteCategory(tables.Id, true));
            Assert.DoesNotContain(tables, word.Categories);
        }

        private static string[] Describe(HotKeyManagerModel model)
        {
            return model.Applications.SelectMany(a => a.Categories).SelectMany(c => c.HotKeys.Select(h => string.Join("|",
                c.Label, h.Id, h.HotKeyType, h.Label, h.OfficeVersion, h.ProcedureName, h.Execute, h.Mutable, h.HotKeyText))).ToArray();
        }
    }
}
