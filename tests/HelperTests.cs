/*
 * Checks small helpers without any loaded sample: text utilities, two visibility converters and
 * whether AnimatedLabel accepts IsAnimating changes before it has a template. Each test works on
 * its own, and only the AnimatedLabel test needs a thread of its own.
 */
using System;
using System.Threading;
using System.Windows;
using Talrotro.OfficeTools.HotKeyManager.Converter;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Xunit;

namespace Talrotro.OfficeTools.HotKeyManager.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DecamelizeSplitsCamelCaseIntoWords()
        {
            // Decamelize capitalizes the first letter and starts a new word before an inner
            // capital, but a single final capital stays attached, as "abC" shows. Null gives an
            // empty string rather than throwing.
            Assert.Equal("Number Formatting", Utils.Decamelize("numberFormatting"));
            Assert.Equal("hello", Utils.Decamelize("hello"));
            Assert.Equal("abC", Utils.Decamelize("abC"));
            Assert.Equal(string.Empty, Utils.Decamelize(null));
        }

        [Fact]
        public void IsTextAffirmativeIgnoresCase()
        {
            Assert.True(QuickLogger.IsTextAffirmative("YES"));
            Assert.False(QuickLogger.IsTextAffirmative("no"));
            Assert.False(QuickLogger.IsTextAffirmative(null));
        }

        [Fact]
        public void ConvertersMapBooleansAndVisibility()
        {
            // Only a real bool false collapses. Null and the string "false" are not bools, so they
            // fall back to Visible.
            var collapsed = new BooleanToCollapsedConverter();
            Assert.Equal(Visibility.Visible, collapsed.Convert(true, null, null, null));
            Assert.Equal(Visibility.Collapsed, collapsed.Convert(false, null, null, null));
            Assert.Equal(Visibility.Visible, collapsed.Convert(null, null, null, null));
            Assert.Equal(Visibility.Visible, collapsed.Convert("false", null, null, null));

            // The reverse direction treats Hidden like Collapsed: anything but Visible is false.
            var visible = new VisibilityToBooleanConverter();
            Assert.Equal(true, visible.Convert(Visibility.Visible, null, null, null));
            Assert.Equal(false, visible.Convert(Visibility.Hidden, null, null, null));
            Assert.Equal(false, visible.Convert(Visibility.Collapsed, null, null, null));
        }

        [Fact]
        public void AnimatedLabelTakesIsAnimatingBeforeItsTemplateIsApplied()
        {
            Exception error = null;
            // Any exception is caught into error and checked after Join, because a throw on this
            // thread would not fail the test by itself.
            var thread = new Thread(() =>
            {
                try
                {
                    var label = new AnimatedLabel { IsAnimating = true };
                    label.IsAnimating = false;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // WPF elements must be created on an STA thread, and the xUnit runner thread is not
            // guaranteed to be one.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.Null(error);
        }
    }
}
