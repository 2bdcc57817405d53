/*
 * Event data that carries a newly added HotKey; it is set at construction and read-only to
 * handlers.
 */
namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System;

    public class KeystrokeAddedEventArgs: EventArgs
    {
        public KeystrokeAddedEventArgs(HotKey newHotKey)
        {
            NewHotKey = newHotKey;
        }

        public HotKey NewHotKey { get; private set; }
    }
}
