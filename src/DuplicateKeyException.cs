/*
 * An exception that carries a hot key combination, as three modifier flags and a key, alongside
 * its message.
 */
using System;
using System.Windows.Input;

namespace Talrotro.OfficeTools.HotKeyManager
{
    public class DuplicateKeyException : ApplicationException
    {
        public Boolean UsesControl { get; set; }
        public Boolean UsesAlt     { get; set; }
        public Boolean UsesShift   { get; set; }
        public Key Key        { get; set; }

        /// <summary>
        /// With only a message, all three flags stay false and Key keeps its default, Key.None.
        /// </summary>
        public DuplicateKeyException(string message) : base(message) {}

        public DuplicateKeyException(string message, Boolean usesControl,  Boolean usesAlt, Boolean usesShift, Key key) :
            base(message)
        {
            UsesControl = usesControl;
            UsesAlt = usesAlt;
            UsesShift = usesShift;
            Key = key;
        }
    }
}
