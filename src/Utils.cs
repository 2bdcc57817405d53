/*
 * Holds shared helpers: string extensions that split camel case text and copy the tail of a char
 * array, exception text built over the whole inner chain, a named global mutex that marks a
 * running manager, and registry storage of the window size and location under the current user.
 * The mutex methods share the static _globalMutex, which ManagerStarting sets while it owns the
 * mutex and ManagerStopping releases. The registry methods swallow every error and fall back to an
 * empty Size or Point.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using Talrotro.OfficeTools.HotKeyManager.ViewModels;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Microsoft.Win32;

namespace Talrotro.OfficeTools.HotKeyManager
{
    public static class Utils
    {
        #region Private Member Variables
        private static Mutex _globalMutex = null;
        /// <summary>
        /// The Global prefix makes the mutex visible across all sessions on the machine, not only
        /// the current one.
        /// </summary>
        private static String _globalMutexName = @"Global\HotKeyManager";
        #endregion Private Member Variables

        #region Helper Methods

        /// <summary>
        /// Splits text before each capital letter: "HotKeyName" becomes "Hot Key Name". Strings
        /// shorter than four characters, and text with no capital after the first character such as
        /// "hotkey", come back unchanged, so the first-letter uppercasing only shows when a split
        /// happens.
        /// </summary>
        public static string Decamelize(this string s)
        {
            if (String.IsNullOrEmpty(s))
                return string.Empty;

            if (s.Length < 4)
                return s;

            List<string> words = new List<string>();
            StringBuilder stringBuilder = new StringBuilder();
            
            // skip the first character
            stringBuilder.Append(Char.ToUpper(s[0]));
            for (int i = 1; i < s.Length; i++)
            {
                if (Char.IsUpper(s[i]))
                {
                    words.Add(stringBuilder.ToString());
                    stringBuilder = new StringBuilder();
                    stringBuilder.Append(s[i]);
                }
                else
                    stringBuilder.Append(s[i]);
            }

            // add the remaining characters
            if (stringBuilder.Length > 0)
                words.Add(stringBuilder.ToString());

            // A single word means no split happened, so the original string is returned rather
            // than the uppercased copy.
            if (words.Count > 1)
                return String.Join(" ", words.ToArray());

            return s;
        }

        /// <summary>
        /// Copies arr from position to its end; a null array or a position at or past the end gives
        /// an empty string.
        /// </summary>
        public static string Substring(this char[] arr, int position)
        {
            var sb = new StringBuilder();
            if (arr != null && arr.Length > position)
            {
                while (position < arr.Length)
                    sb.Append(arr[position++]);
            }

            return sb.ToString();
        }

        public static bool IsStringMissing(string value)
        {
            // Trim removes all white space, so a string of only spaces or tabs counts as missing.
            return (String.IsNullOrEmpty(value) || value.Trim() == string.Empty);
        }

        public static string GetExceptionText(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            // Recurses into InnerException, giving one line per exception from the outermost to
            // the innermost.
            sb.Append(String.Format("Exception: {0}\r\n", ex.Message));

            if (ex.InnerException != null)
                sb.Append(GetExceptionText(ex.InnerException));

            return sb.ToString();
        }

        #endregion Helper Methods

        #region Public Methods and Properties
        public static bool IsManagerRunning
        {
            get
            {
                Boolean result;
                
                // createdNew comes back false when the named mutex already exists, in another
                // process or through _globalMutex held here, which is what marks the manager as
                // running. The probe handle is disposed at once.
                using (Mutex mutex = new Mutex(true, _globalMutexName, out result))
                { /* Required code block - empty on purpose */ }

                return !result;
            }
        }

        internal static bool ManagerStarting()
        {
            if (IsManagerRunning)
                return false;
            
            bool result;
            // Ownership is taken on creation; if another instance creates the mutex after the
            // check above, result is false and the handle is dropped so nothing is held.
            _globalMutex = new Mutex(true, _globalMutexName, out result);
            
            if (!result)
            {
                _globalMutex.Close();
                _globalMutex = null;
            }

            return result;
        }

        internal static void ManagerStopping()
        {
            // True also while this process holds _globalMutex, since the probe then finds the name
            // in use.
            if (Utils.IsManagerRunning)
            {
                // The mutex is released before closing so the name becomes free for the next
                // ManagerStarting.
                _globalMutex.ReleaseMutex();
                _globalMutex.Close();
                _globalMutex = null;
            }
        }
        #endregion Public Methods and Properties

        #region Hot Key Manager Description Size and Location

        /// <summary>
        /// Per-user registry path for window size and location.
        /// </summary>
        private const string HkmSettingsPath = @"Software\Talrotro L.P.\HotKeyMgr";
        private const string LocationKey = "Location";
        private const string SizeKey = "Size";

        public static void SetHkmSize(Size sz)
        {
            RegistryKey key = null;
            try
            {
                // CreateSubKey opens the key, creating it when missing; Size is stored as its
                // ToString text and read back with Size.Parse.
                key = Registry.CurrentUser.CreateSubKey (HkmSettingsPath);
                if (key != null)
                    key.SetValue(SizeKey, sz.ToString());
            }
            catch (Exception)
            {
            }
            finally
            {
                if (key != null)
                    key.Close();
            }
        }

        public static Size GetHkmSize()
        {
            RegistryKey key = null;
            try
            {
                // Reading also creates the key when it is missing, so a first run leaves an empty
                // key behind.
                key = Registry.CurrentUser.CreateSubKey(HkmSettingsPath);
                if (key != null)
                {
                    var val = key.GetValue(SizeKey) as string;
                    if (!String.IsNullOrEmpty(val))
                        return Size.Parse(val);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (key != null)
                    key.Close();
            }

            // Missing values, parse failures and registry errors all yield an empty Size of 0 by
            // 0.
            return new Size();
        }

        public static void SetHkmLocation(Point pt)
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.CreateSubKey(HkmSettingsPath);
                if (key != null)
                    key.SetValue(LocationKey, pt.ToString());
            }
            catch (Exception)
            {
            }
            finally
            {
                if (key != null)
                    key.Close();
            }
        }

        public static Point GetHkmLocation()
        {
            RegistryKey key = null;
            try
            {
                // Unlike GetHkmSize this only opens the key, so a missing key gives null and the
                // default Point at 0,0.
                key = Registry.CurrentUser.OpenSubKey(HkmSettingsPath);
                if (key != null)
                {
                    var val = key.GetValue(LocationKey) as string;
                    if (!String.IsNullOrEmpty(val))
                        return Point.Parse(val);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (key != null)
                    key.Close();
            }
           
            return new Point();
        }

        #endregion

    }
}
