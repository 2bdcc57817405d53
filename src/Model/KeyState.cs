/*
 * Holds one keystroke combination, made of Ctrl, Alt and Shift flags, a Key and an Execute flag,
 * with value equality over all five fields. HotKey extends this class and keeps earlier KeyState
 * snapshots for undo.
 */
namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System;
    using System.Windows.Input;
    using System.Xml.Serialization;

    [Serializable]
    public class KeyState
    {
        /// <summary>
        /// Compared by value, not identity: HotKey.DeleteKeystroke returns false when the state it
        /// restores equals this one.
        /// </summary>
        public static readonly KeyState InvalidState = new KeyState(false, false, false, Key.None, false);

        public KeyState()
        {
            UsesControlKey = false;
            UsesAltKey = false;
            UsesShiftKey = false;
            Key = Key.None;
            Execute = false;
        }

        public KeyState(bool usesControlKey, bool usesAltKey, bool usesShiftKey, Key key, bool execute)
        {
            UsesControlKey = usesControlKey;
            UsesAltKey = usesAltKey;
            UsesShiftKey = usesShiftKey;
            Key = key;
            Execute = execute;
        }

        /// <summary>
        /// The flags and Key are not written as XML attributes; HotKey persists them through its
        /// HotKeyText string, while Execute is written directly.
        /// </summary>
        [XmlIgnore]
        public bool UsesControlKey { get; set; }

        [XmlIgnore]
        public bool UsesAltKey { get; set; }

        [XmlIgnore]
        public bool UsesShiftKey { get; set; }

        [XmlIgnore]
        public Key Key { get; set; }

        [XmlAttribute]
        public bool Execute { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var s = obj as KeyState;
            if (s == null) return false;

            return ((s.Key == Key) && s.UsesAltKey == UsesAltKey &&
                    s.UsesControlKey == UsesControlKey && s.UsesShiftKey == UsesShiftKey &&
                    s.Execute == Execute);
        }

        public bool Equals(KeyState keyState)
        {
            if (keyState == null) return false;
            return ((keyState.Key == Key) && keyState.UsesAltKey == UsesAltKey &&
                    keyState.UsesControlKey == UsesControlKey && keyState.UsesShiftKey == UsesShiftKey &&
                    keyState.Execute == Execute);
        }
        /// <summary>
        /// Value comparison, so two separate snapshots of the same combination are equal. Execute
        /// counts, so Ctrl+A with Execute set differs from Ctrl+A without it.
        /// </summary>
        public static bool operator ==(KeyState a, KeyState b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return ((a.Key == b.Key) && a.UsesAltKey == b.UsesAltKey &&
                    a.UsesControlKey == b.UsesControlKey && a.UsesShiftKey == b.UsesShiftKey &&
                    a.Execute == b.Execute);
        }

        public static bool operator !=(KeyState a, KeyState b)
        {
            return !(a == b);
        }

       public override int GetHashCode()
       {
           // Concatenates the field texts, e.g. Ctrl+A with Execute set gives
           // "TrueFalseFalseATrue", so states that are equal by Equals hash alike.
           var key = UsesControlKey.ToString() + UsesAltKey.ToString() + UsesShiftKey.ToString() + Key.ToString()+ Execute;
           return key.GetHashCode();
       }

       /// <summary>
       /// Sets the same values as InvalidState, so the result compares equal to it.
       /// </summary>
       public void Invalidate()
       {
           UsesControlKey = false;
           UsesAltKey = false;
           UsesShiftKey = false;
           Key = Key.None;
           Execute = false;
       }
      
    }
}
