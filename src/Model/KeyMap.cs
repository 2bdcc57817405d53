namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Maps keys to the text that HotKey shows and parses back.
    /// </summary>
    public static class KeyMap
    {
        /// <summary>
        /// The digit keys in the order of the shifted symbols typed on them, from ')' on 0.
        /// </summary>
        private const string ShiftedDigits = ")!@#$%^&*(";

        /// <summary>
        /// Digits and letters as typed, the keys that ParseInputKey reads as a symbol as that
        /// symbol, Key.None as an empty string and any other key by its name.
        /// </summary>
        public static string GetKey(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
                return ((char)('0' + (key - Key.D0))).ToString();

            switch (key)
            {
                case Key.None:
                    return String.Empty;
                case Key.OemComma:
                    return ",";
                case Key.Oem1:
                    return ";";
                case Key.Oem2:
                    return "/";
                case Key.Oem102:
                    return "\\";
                default:
                    return key.ToString();
            }
        }

        /// <summary>
        /// The digit that a shifted digit symbol is typed on, so '!' gives '1'; char.MinValue for
        /// any other character.
        /// </summary>
        public static char GetNumericKey(char c)
        {
            int digit = ShiftedDigits.IndexOf(c);
            return digit < 0 ? char.MinValue : (char)('0' + digit);
        }
    }
}
