/*
 * Drives HotKeyManagerViewModel over the sample file, loading it on the thread pool and waiting
 * for LoadCompleted. The tests check which applications appear, how duplicate keystrokes are
 * refused or overwritten, and filtering that keeps unsaved edits dirty until a reload drops them.
 * They also cover export and import of the file, where import checks the candidate before
 * replacing the sample.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;
using Xunit;

namespace Talrotro.OfficeTools.HotKeyManager.Tests
{
    public class HotKeyManagerViewModelTests : SampleFolder
    {
        [Fact]
        public void LoadHoldsOnlyApplicationsWithKeystrokes()
        {
            HotKeyManagerModel model = HotKeyManagerModel.LoadFromXml(SamplePath);
            // Emptying Word's only populated category and saving it to SamplePath makes Word an
            // application without keystrokes, so the view model leaves it out.
            model.Applications[1].Categories[0].HotKeys.Clear();
            model.Save();
            HotKeyManagerViewModel viewModel = Load(SamplePath);

            ApplicationViewModel excel = Assert.Single(viewModel.Applications);
            Assert.Equal("Microsoft Excel", excel.Name);
            CategoryViewModel editing = excel.Categories[0];
            Assert.Equal("Paste values", editing.FeaturedKeystroke.Label);
            Assert.Equal(new[] { "Office 2007+", "Office 2010+", "Office 2003" }, editing.HotKeys.Select(h => h.OfficeVersion));
        }

        [Fact]
        public void DuplicateKeystrokeOfAnEnabledHotKeyIsRefusedUnlessOverwritten()
        {
            ApplicationViewModel excel = Load(SamplePath).Applications[0];
            // The first hot key of Excel's second category starts as Ctrl+Alt+P, as the check
            // after the refused assignment shows.
            HotKeyViewModel percent = excel.Categories[1].HotKeys[0];

            // Arguments are Ctrl, Alt, Shift and the key. Ctrl+Shift+C belongs to another enabled
            // hot key, so the call throws and the old keystroke stays.
            Assert.Throws<DuplicateKeyException>(() => percent.AssignKeystrokeDetails(true, false, true, Key.C));
            Assert.True(percent.Matches(true, true, false, Key.P));

            // Free combinations are accepted without an exception. The final call passes true as a
            // fifth argument and takes over Ctrl+Shift+C despite the conflict.
            percent.AssignKeystrokeDetails(true, false, false, Key.OemComma);
            percent.AssignKeystrokeDetails(true, true, false, Key.C);
            percent.AssignKeystrokeDetails(true, false, true, Key.C, true);
            Assert.True(percent.Matches(true, false, true, Key.C));
            Assert.True(excel.IsDirty);
        }

        [Fact]
        public void FilterNarrowsTheHotKeysInAnyLetterCaseAndKeepsEditsDirtyUntilAReload()
        {
            HotKeyManagerViewModel viewModel = Load(SamplePath);
            ApplicationViewModel excel = viewModel.Applications[0];
            excel.Categories[1].HotKeys[0].AssignKeystrokeDetails(true, true, false, Key.Q);

            // The filter matches "Copy cells" regardless of letter case. The edit made above
            // survives because BuildCategories stores IsDirty in _dirtyBeforeRebuild before
            // replacing the CategoryViewModels.
            excel.Filter = "COPY";
            Assert.Equal(new[] { "Copy cells" }, excel.Categories.SelectMany(c => c.HotKeys).Select(h => h.Label));
            Assert.True(excel.Parent.IsDirty);

            excel.Filter = string.Empty;
            // An empty filter brings back all four of Excel's hot keys.
            Assert.Equal(4, excel.Categories.SelectMany(c => c.HotKeys).Count());

            var reloaded = new ManualResetEventSlim();
            viewModel.LoadCompleted += (sender, e) => reloaded.Set();
            // Reload is run twice in a row, and a single LoadCompleted is enough to continue.
            // Afterwards the unsaved Ctrl+Alt+Q edit is gone and nothing is dirty.
            viewModel.ReloadCommand.Execute(null);
            viewModel.ReloadCommand.Execute(null);
            Assert.True(reloaded.Wait(30000));
            Assert.False(viewModel.IsDirty);
            Assert.True(viewModel.Applications[0].Categories[1].HotKeys[0].Matches(true, true, false, Key.P));
        }

        [Fact]
        public void ExportCopiesTheFileAndImportTakesOnlyAGoodOne()
        {
            HotKeyManagerViewModel viewModel = Load(SamplePath);
            string exported = Path.Combine(Folder, "exported.xml");
            Assert.Equal("Success", viewModel.ExportHotkeys(exported));
            Assert.Equal(File.ReadAllText(SamplePath), File.ReadAllText(exported));

            // Import of a file with a duplicated id returns text starting with "ERROR" and leaves
            // the sample file untouched. A good file is written over SamplePath and shown at once.
            string duplicated = WriteSample("duplicated.xml", "D615A068-EFC0-45D3-A88F-17A4989EC5CA", "58E47AE2-F952-4C9F-8C64-D9F800A76B92");
            string renamed = WriteSample("renamed.xml", "Label=\"Copy cells\"", "Label=\"Copy selection\"");

            Assert.StartsWith("ERROR", viewModel.ImportHotkeys(duplicated));
            Assert.DoesNotContain("Copy selection", File.ReadAllText(SamplePath));
            Assert.Equal("Success", viewModel.ImportHotkeys(renamed));
            Assert.Contains("Copy selection", File.ReadAllText(SamplePath));
            Assert.Equal(SamplePath, viewModel.FilePath);
            Assert.Equal("Copy selection", viewModel.Applications[0].Categories[0].HotKeys[0].Label);
        }

        /// <summary>
        /// Loads on the thread pool, as no dispatcher runs here, and waits for LoadCompleted.
        /// </summary>
        private static HotKeyManagerViewModel Load(string path)
        {
            // Without a SynchronizationContext, LoadCompleted is raised on a pool thread instead
            // of being posted to a dispatcher that never runs.
            SynchronizationContext.SetSynchronizationContext(null);
            HotKeyManagerViewModel viewModel = HotKeyManagerViewModel.LoadFromXml(null, path);
            var loadCompleted = new ManualResetEventSlim();
            viewModel.LoadCompleted += (sender, e) => loadCompleted.Set();
            // The handler is attached only after loading has started, so Loaded is checked first
            // in case the load finished before the subscription. Otherwise the test waits up to 30
            // seconds.
            Assert.True(viewModel.Loaded || loadCompleted.Wait(30000));
            return viewModel;
        }
    }
}
