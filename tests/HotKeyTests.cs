/*
 * Tests the hotkey model's parsing of abbreviated keystroke text, its validity rules, and the view
 * model's editing and undoing of a keystroke. Each parsed keystroke is read back as abbreviated
 * text and display text, and IsSameAs must accept its own text. The validation test clears
 * ParsingErrors first because the list is static and shared between calls.
 */
using System.Windows.Input;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;
using Xunit;

namespace Talrotro.OfficeTools.HotKeyManager.Tests
{
    public class HotKeyTests
    {
        [Fact]
        public void KeystrokeTextReadsBackTheSameKeystroke()
        {
            // Matches takes Ctrl, Alt, Shift, then the key, so "^" maps to Ctrl and "+" to Shift;
            // the letter reads back in lower case.
            HotKey letter = HotKey.KeystrokeFromAbbreviatedKey("^+C");
            Assert.True(letter.Matches(true, false, true, Key.C));
            Assert.Equal("^+c", letter.HotKeyText);
            Assert.Equal("CTRL + SHIFT + C", letter.HotKeyForDisplay);

            // Braced key names parse without regard to case, so "{DOWN}" reads back as "{Down}".
            HotKey named = HotKey.KeystrokeFromAbbreviatedKey("%{DOWN}");
            Assert.True(named.Matches(false, true, false, Key.Down));
            Assert.Equal("%{Down}", named.HotKeyText);
            Assert.Equal("ALT + Down", named.HotKeyForDisplay);

            // "{Comma}" maps to Key.OemComma and displays as ",".
            HotKey comma = HotKey.KeystrokeFromAbbreviatedKey("^{Comma}");
            Assert.True(comma.Matches(true, false, false, Key.OemComma));
            Assert.Equal("^{Comma}", comma.HotKeyText);
            Assert.Equal("CTRL + ,", comma.HotKeyForDisplay);

            foreach (HotKey hotKey in new[] { letter, named, comma })
                Assert.True(hotKey.IsSameAs(hotKey.HotKeyText));

            letter.HotKeyText = "^%x";
            Assert.Equal("^%x", letter.HotKeyText);
        }

        [Fact]
        public void KeystrokeNeedsCtrlOrAltExceptForArrowsAndTab()
        {
            HotKey.ParsingErrors.Clear();
            // An invalid keystroke yields the shared Empty instance and records exactly one
            // parsing error.
            Assert.Same(HotKey.Empty, HotKey.KeystrokeFromAbbreviatedKey("a"));
            Assert.Single(HotKey.ParsingErrors);

            Assert.Equal(KeyValidity.Valid, HotKey.ValidateKey(true, false, true, Key.A));
            Assert.Equal(KeyValidity.Valid, HotKey.ValidateKey(false, false, true, Key.Tab));
            Assert.Equal(KeyValidity.MissingSystemKey, HotKey.ValidateKey(false, false, false, Key.A));
            // Shift with a letter reports ShiftKeyByItself, not MissingSystemKey.
            Assert.Equal(KeyValidity.ShiftKeyByItself, HotKey.ValidateKey(false, false, true, Key.A));
        }

        [Fact]
        public void DeleteKeystrokeRestoresTheEarlierKeystrokeOrClearsIt()
        {
            var hotKey = new HotKeyViewModel(null, new HotKey { HotKeyText = "^a" });

            hotKey.AssignKeystrokeDetails(true, true, false, Key.B);
            Assert.Equal("^%b", hotKey.AbbreviatedHotKey);
            Assert.True(hotKey.Execute && hotKey.IsDirty);

            // A rejected assignment throws and leaves CTRL + ALT + B in place.
            Assert.Throws<InvalidKeyException>(() => hotKey.AssignKeystrokeDetails(false, false, true, Key.C));
            Assert.Equal("CTRL + ALT + B", hotKey.HotKeyForDisplay);

            // Deleting an edited keystroke brings back the earlier "^a" and clears Execute.
            hotKey.DeleteKeystroke();
            Assert.Equal("^a", hotKey.AbbreviatedHotKey);
            Assert.False(hotKey.Execute);

            hotKey.Selected = true;
            Assert.True(hotKey.Selected);

            var unedited = new HotKeyViewModel(null, new HotKey { HotKeyText = "^d" });
            // Without an earlier edit, deleting clears the text and still marks the hotkey dirty.
            unedited.DeleteKeystroke();
            Assert.Empty(unedited.AbbreviatedHotKey);
            Assert.True(unedited.IsDirty);
        }
    }
}
