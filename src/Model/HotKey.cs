/*
 * Models a hot key: a Ctrl, Alt or Shift plus key combination with label, description, type and
 * target fields, persisted as XML attributes. Keystrokes travel as abbreviated text such as "^%,".
 * The HotKeyText setter parses that text with KeystrokeFromAbbreviatedKey and ParseInputKey into
 * the KeyState modifier flags and Key, and the getter rebuilds canonical text through
 * MapOutputKey. AssignKeystrokeDetails checks a combination with ValidateKey, pushes the prior
 * KeyState onto a per-instance stack and applies the new one, and DeleteKeystroke pops that stack
 * to undo. Parse errors are logged through QuickLogger and appended to the static ParsingErrors
 * list.
 */
namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows.Input;
    using System.Xml.Serialization;

    [Serializable]
    public class HotKey : KeyState, IDataErrorInfo
    {
        /// <summary>
        /// Shared by every HotKey: each parse error from KeystrokeFromAbbreviatedKey appends its
        /// logged message here. This class only adds to the list, so it accumulates across all
        /// parses.
        /// </summary>
        public static readonly List<string> ParsingErrors = new List<string>();

        private string _hotKeyText;
        /// <summary>
        /// Undo history for AssignKeystrokeDetails: each successful assignment pushes the state it
        /// replaces, and DeleteKeystroke pops one back.
        /// </summary>
        private Stack<KeyState> _states = new Stack<KeyState>();
   
        /// <summary>
        /// Single shared instance returned by Empty and by rejected parses; no modifier is set and
        /// Key is None, so its HotKeyText is an empty string.
        /// </summary>
        private static HotKey _empty = new HotKey();

        /// <summary>
        /// The parser reads these characters and the HotKeyText getter writes them, so changing one
        /// changes both the accepted input and the persisted text.
        /// </summary>
        private const char CharCtrl = '^';
        private const char CharAlt = '%';
        private const char CharShift = '+';
        private const char CharLeftCurlyBrace = '{';
        private const char CharRightCurlyBrace = '}';

        /// <summary>
        /// Words used by HotKeyForDisplay and joined with PlusSignText, e.g. "CTRL + SHIFT + =" for
        /// Ctrl+Shift+OemPlus.
        /// </summary>
        private const string KeyTextCtrl = "CTRL";
        private const string KeyTextAlt = "ALT";
        private const string KeyTextShift = "SHIFT";

        private const string PlusSignText = " + ";

        /// <summary>
        /// Passes isFeatured as false, which gives a Regular hot key.
        /// </summary>
        public static HotKey MakeRandomKeystroke(string label, string description, bool execute, 
                             bool usesControlKey, bool usesAltKey, bool usesShiftKey, Key key)
        {
            return MakeRandomKeystroke(label, description, execute, usesControlKey, usesAltKey, usesShiftKey, key, false);
        }

        public static HotKey MakeRandomKeystroke(string label, string description, bool execute, 
                            bool usesControlKey, bool usesAltKey, bool usesShiftKey, Key key, bool isFeatured)
        {
            // Builds a hot key with a new Guid as its Id. The combination is not run through
            // ValidateKey, and because HotKeyText is not set here, OriginalAbbreviatedKey stays
            // null.
            var hotKey = new HotKey
            {
                Id = Guid.NewGuid().ToString(),
                Label = label,
                Description = description,
                Execute = execute,
                UsesControlKey = usesControlKey,
                UsesAltKey = usesAltKey,
                UsesShiftKey = usesShiftKey,
                Key = key,
                HotKeyType = (isFeatured ? HotKeyType.Featured : HotKeyType.Regular)
            };
            return hotKey;
        }

        /// <summary>
        /// The outcome depends only on whether Ctrl or Alt is held, with arrow and Tab keys exempt.
        /// Traces: Ctrl+A gives Valid, Shift+A gives ShiftKeyByItself, a plain A gives
        /// MissingSystemKey, and Shift+Tab or a bare arrow key gives Valid.
        /// </summary>
        public static KeyValidity ValidateKey(bool usesControl, bool usesAlt, bool usesShift, Key key)
        {
            var keyValidity = KeyValidity.Valid;
            var isArrowOrTabKey = (key == Key.Up || key == Key.Down || key == Key.Left || key == Key.Right || key == Key.Tab);
            var anySystemKeys = (usesControl || usesAlt || usesShift);
            // The first clause is false only for Shift alone, which the (usesAlt || usesControl)
            // clause also rejects, so the whole expression reduces to Ctrl or Alt being held.
            var validCombination = ((usesShift && (usesControl || usesAlt)) || !usesShift) &&
                                    (usesAlt || usesControl) && anySystemKeys;
            var shiftKeyAlone = usesShift && !(usesControl || usesAlt);
            if (shiftKeyAlone)
                keyValidity = isArrowOrTabKey ? KeyValidity.Valid : KeyValidity.ShiftKeyByItself;
            else if (!validCombination)
                keyValidity = isArrowOrTabKey ? KeyValidity.Valid : KeyValidity.MissingSystemKey;

            return keyValidity;
        }

        public static HotKey Empty
        {
            get { return _empty; }
        }

        /// <summary>
        /// Turns OEM punctuation keys into the unshifted symbol they type, e.g. OemPlus to "=", and
        /// leaves every other key to KeyMap.GetKey.
        /// </summary>
        private static string MapOutputKeyForDisplay(Key k)
        {
            switch (k)
            {
                case Key.OemPlus:
                    return "=";
                case Key.OemMinus:
                    return "-";
                case Key.Oem4:
                    return "[";
                case Key.Oem6:
                    return "]";
                case Key.Oem7:
                    return "'";
                case Key.OemPeriod:
                    return ".";
                case Key.Oem3:
                    return "`";
                default:
                    return KeyMap.GetKey(k);
            }
        }

        /// <summary>
        /// Used for HotKeyText: the comma, backslash and semicolon keys get spelled-out names,
        /// which the getter wraps in braces because they are longer than one character.
        /// Ctrl+OemComma is therefore written "^{Comma}", and ParseInputKey reads those names back.
        /// </summary>
        private static string MapOutputKey(Key k)
        {
            switch (k)
            {
                case Key.Oem102:
                    return "Backslash";
                case Key.OemComma:
                    return "Comma";
                case Key.Oem1:
                    return "Semicolon";
                default:
                    return MapOutputKeyForDisplay(k);
            }
        }

        /// <summary>
        /// Inverse of MapOutputKey for a single key name or character. The switch matches the
        /// lower-cased text, and a shifted symbol maps to the key that types it, so "&lt;" and ","
        /// both give OemComma and "%" gives D5. Any other text goes to WPF's KeyConverter with its
        /// original casing; a null result or an exception is logged and yields Key.None rather than
        /// propagating.
        /// </summary>
        private static Key ParseInputKey(string k)
        {
            if (string.IsNullOrEmpty(k))
                return Key.None;

            string u = k.ToLower();

            switch (u)
            {
                case "comma":
                    return Key.OemComma;

                case "backslash":
                    return Key.Oem102;

                case "semicolon":
                    return Key.Oem1;

                case "!":
                    return Key.D1;

                case "@":
                    return Key.D2;

                case "#":
                    return Key.D3;

                case "$":
                    return Key.D4;

                case "%":
                    return Key.D5;

                case "^":
                    return Key.D6;

                case "&":
                    return Key.D7;

                case "*":
                    return Key.D8;

                case "(":
                    return Key.D9;

                case ")":
                    return Key.D0;

                case "?":
                case "/":
                    return Key.Oem2;

                case "_":
                case "-":
                    return Key.OemMinus;

                case "+":
                case "=":
                    return Key.OemPlus;

                case "{":
                case "[":
                    return Key.Oem4;

                case "}":
                case "]":
                    return Key.Oem6;

                case ":":
                case ";":
                    return Key.Oem1;

                case "\"":
                case "'":
                    return Key.Oem7;

                case ">":
                case ".":
                    return Key.OemPeriod;

                case "|":
                case "\\":
                    return Key.Oem102;

                case "<":
                case ",":
                    return Key.OemComma;

                case "~":
                case "`":
                    return Key.Oem3;


                default:
                    {
                        try
                        {
                            var m = new KeyConverter();
                            object key = m.ConvertFrom(k);
                            if (key == null)
                            {
                                QuickLogger.LogError(string.Format("Unable to convert {0} to a valid System.Windows.Input.Key", k), MethodBase.GetCurrentMethod().Name);
                                return Key.None;
                            }
                            return (Key) key;
                        }
                        catch (Exception ex)
                        {
                            QuickLogger.LogError(ex, MethodBase.GetCurrentMethod().Name);
                            return Key.None; // Found some invalid characters
                        }
                    }
            }
        }

        /// <summary>
        /// Works with QuickLogger.LogIf, which returns an empty string when its condition is false:
        /// only a real message is stored, and the returned 1 or 0 keeps the caller's errorCount
        /// running.
        /// </summary>
        private static int AddParsingError(string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                ParsingErrors.Add(line);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Construct a potential System.Windows.Input.Key instance from an abbreviated string
        /// representation.
        /// 
        /// Valid Keystrokes are the ctrl, alt, and shift system keys
        /// combined with at least one alphanumeric key, or always shift 
        /// combined with arrow or tab keys.
        /// 
        /// ========================================================================
        /// Summary of keystroke syntax
        /// Syntax code   Meaning Example
        /// ^ CTRL ^a, ^b, ^c
        /// % ALT %a, %b, %c
        /// + SHIFT ^+9
        /// + SHIFT + ARROW key +{DOWN}
        /// {} Encloses a named key {DOWN}, {TAB}, {Comma}
        /// 
        /// 1) a through z map directly to their respective Windows input key values
        /// 
        /// 2) 0 through 9 map directly to their respective Windows input values
        /// 
        /// 3) The following symbols and their shifted versions map to the same key:
        ///    ,  or  <
        ///    \  or  |
        ///    ;  or  :
        ///    .  or  >
        ///    /  or  ?
        ///    '  or  "
        ///    [  or  {
        ///    ]  or  }
        ///    -  or  _
        ///    =  or  +
        ///    `  or  ~
        /// 
        /// 4) Comma, Backslash and Semicolon may also be spelled out within curly braces
        /// 
        /// Prefix using the correct syntax combination
        /// Ctrl    (^)   => '^'    (this is the caret key, not the underscore)
        /// Shift   (+)   => '+'
        /// Alt     (%)   => '%'
        /// 
        /// You can specify combinations like:
        /// Ctrl+Alt + B  => '%^b'
        /// Ctrl+Shift+Alt + B => '^%+b'
        /// </summary>
        public static HotKey KeystrokeFromAbbreviatedKey(string abbreviatedKey)
        {
            var hotKey = new HotKey();
            // Lower-casing first lets the brace names match whatever case the caller used, and
            // ParseInputKey's switch then sees lower-case text.
            abbreviatedKey = abbreviatedKey.ToLower();
  
            bool closingCurlyBraceNeeded = false;
            char[] chars = abbreviatedKey.ToCharArray();
            int errorCount = 0;

            // Computed once, up front: when an {up}, {down}, {left}, {right} or {tab} name appears
            // anywhere in the text, the system-key checks below are skipped, because ValidateKey
            // accepts Shift alone or no modifier with those keys.
            bool hasArrowOrTabName =
                    abbreviatedKey.Contains("{up}") || abbreviatedKey.Contains("{down}") ||
                        abbreviatedKey.Contains("{left}") || abbreviatedKey.Contains("{right}") || abbreviatedKey.Contains("{tab}");

            // Modifier characters set flags and the loop continues. The first other character
            // decides the key and ends the loop with break, so characters after a single key are
            // ignored; e.g. "^ab" parses the same as "^a".
            for (int i = 0; i < chars.Length; ++i)
            {
                char c = chars[i];

                // First, check for known system keys
                if (c == CharAlt)
                {                      
                    // A trailing modifier character that follows Ctrl or Alt becomes the key
                    // itself: "^%" gives Ctrl with ParseInputKey("%"), which is D5, not Ctrl+Alt
                    // with no key.
                    if (i + 1 == chars.Length)
                    {
                        if (hotKey.UsesAltKey || hotKey.UsesControlKey)
                        {
                            hotKey.Key = ParseInputKey(new string(new[] {CharAlt}));
                            return hotKey;
                        }
                    }
                    hotKey.UsesAltKey = true;
                }
                else if (c == CharShift)
                {
                    if (i + 1 == chars.Length)
                    {
                        // The same rule applies to a trailing plus, which is also allowed after an
                        // arrow or Tab name: "^+" yields Ctrl with OemPlus, not Ctrl+Shift.
                        if ((hotKey.UsesAltKey || hotKey.UsesControlKey) || hasArrowOrTabName)
                        {
                            hotKey.Key = ParseInputKey(new string(new[] {CharShift}));
                            return hotKey;
                        }
                    }
                    hotKey.UsesShiftKey = true;
                }
                else if (c == CharCtrl)
                {
                    if (i + 1 == chars.Length)
                    {
                        // A trailing caret becomes D6 through ParseInputKey, e.g. "%^" is Alt+D6.
                        if ((hotKey.UsesAltKey || hotKey.UsesControlKey) || hasArrowOrTabName)
                        {
                            hotKey.Key = ParseInputKey(new string(new[] {CharCtrl}));
                            return hotKey;
                        }
                    }
                                     
                    hotKey.UsesControlKey = true;
                }
                else if (c == CharLeftCurlyBrace)
                {
                    // Without an arrow or Tab name, a brace counts as an error only at position 0.
                    // After a modifier, as in "^{comma}", the brace opens a named key.
                    if (!hasArrowOrTabName)
                    {
                        errorCount += AddParsingError(QuickLogger.LogIf(i == 0,
                            string.Format("Unexpected opening curly brace found in keystroke {0}", abbreviatedKey), MethodBase.GetCurrentMethod().Name));
                        if (i == 0)
                            return Empty;
                    }
                    closingCurlyBraceNeeded = true;
                }
                else if (c == CharRightCurlyBrace)
                {
                    // Reached only when a closing brace comes before any key character, because
                    // the key branch breaks out of the loop. If no opening brace came first, as in
                    // "^}", the error is logged and Empty is returned.
                    errorCount += AddParsingError(QuickLogger.LogIf(closingCurlyBraceNeeded == false,
                        string.Format("Unexpected closing curly brace found in keystroke {0}", abbreviatedKey), MethodBase.GetCurrentMethod().Name));
                    if (closingCurlyBraceNeeded == false)
                        return Empty;
                }
                else
                {
                    // KeyMap.GetNumericKey may substitute another character for c, and
                    // char.MinValue means no substitution. The substitute is written back into
                    // chars so that the extraction of the remaining text below sees it.
                    var keyIdentifier = KeyMap.GetNumericKey(c);
                    if (keyIdentifier != char.MinValue)
                        chars[i] = c = keyIdentifier;

                    // Both checks log and count an error without returning. The return after them
                    // rejects only the case with neither Ctrl nor Alt, so Shift alone, as in "+a",
                    // logs both messages and then yields Empty.
                    if (!hasArrowOrTabName)
                        errorCount += AddParsingError(QuickLogger.LogIf(hotKey.UsesShiftKey && !hotKey.UsesAltKey && !hotKey.UsesControlKey,
                             string.Format("Unable to combine character '{0}' with Shift key only; must specify Alt and/or Ctrl also", c),
                             MethodBase.GetCurrentMethod().Name));

                    if (!hasArrowOrTabName)
                        errorCount += AddParsingError(QuickLogger.LogIf(!hotKey.UsesAltKey && !hotKey.UsesControlKey,
                        string.Format("Must have at least one system key combined with character '{0}'", c), MethodBase.GetCurrentMethod().Name));

                    if (!hotKey.UsesAltKey && !hotKey.UsesControlKey && !hasArrowOrTabName)
                        return Empty;

                    // We have some characters left over that should constitute our input key
                    string inputKeyString = Utils.Substring(chars, i);

                    try
                    {
                        // After an opening brace, the key name runs up to the next closing brace.
                        // For "^{comma}" the text from 'c' is "comma}", the brace sits at offset
                        // 5, and "comma" parses to OemComma. An offset below 1 covers both a
                        // missing brace (-1) and an empty name (0).
                        if (closingCurlyBraceNeeded)
                        {        
                            int curlyBraceOffset = inputKeyString.IndexOf(CharRightCurlyBrace);   
                            errorCount += AddParsingError(QuickLogger.LogIf(curlyBraceOffset < 1, 
                               string.Format("Closing curly brace not found following character '{0}' in keystroke {1}", c, abbreviatedKey), 
                               MethodBase.GetCurrentMethod().Name));
                                if (curlyBraceOffset < 1)
                                {
                                    // Close and assume we've got a bad keystroke...
                                    return Empty;
                                }

                            string potentiallyValidKeyString = inputKeyString.Substring(0, curlyBraceOffset);
                            hotKey.Key = ParseInputKey(potentiallyValidKeyString);
                        }
                        else
                        {
                            // Without braces, only the current character is the key, e.g. "^%,"
                            // gives Ctrl+Alt+OemComma.
                            string inputKey = new string(new[] {c});
                            // Single key code
                            hotKey.Key = ParseInputKey(inputKey);
                          }  
                    }
                    catch (Exception e)
                    {
                        // Failures here are logged and recorded like the checks above, and the
                        // caller gets the shared Empty instance.
                        errorCount += AddParsingError(QuickLogger.LogError(string.Format("Unable to convert {0} to a valid keystroke, {1}",
                            abbreviatedKey, e.Message), MethodBase.GetCurrentMethod().Name));
                        return Empty;
                    }

                    break;
                }
            }

            // A successful parse returns a new HotKey, while a rejected keystroke returns the
            // shared Empty instance. Some inputs give a partial result: "^" on its own sets Ctrl
            // and leaves Key as None.
            return hotKey;
        }

        /// <summary>
        /// Strings start empty rather than null, and Mutable starts true. The KeyState base
        /// constructor sets no modifier and Key.None, so HotKeyText reads as empty.
        /// </summary>
        public HotKey()
        {
            HotKeyType = HotKeyType.Regular;
            Id = string.Empty;
            Label = string.Empty;
            OfficeVersion = string.Empty;
            Description = string.Empty;
            ProcedureName = string.Empty;
            Parameter = string.Empty;
            Execute = false;
            Mutable = true;
        }

        /// <summary>
        /// HotKeyText is assigned last so that it parses hotKey into the modifier flags and Key.
        /// Execute is set before it, and the setter does not change Execute.
        /// </summary>
        public HotKey(HotKeyType type, string id, string version, string label, string description, string procedureName,
                        string parameter, bool execute, bool mutable, string hotKey)
        {
            HotKeyType = type;
            Id = id;
            Label = label;
            OfficeVersion = version;
            Description = description;
            ProcedureName = procedureName;
            Parameter = parameter;
            Execute = execute;
            Mutable = mutable;
            HotKeyText = hotKey;
        }

        [XmlAttribute]
        public HotKeyType HotKeyType { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Label { get; set; }

        [XmlAttribute]
        public string OfficeVersion { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public string ProcedureName { get; set; }

        [XmlAttribute]
        public string Parameter { get; set; }

        [XmlAttribute]
        public bool Mutable { get; set; }

        /// <summary>
        /// The exact text last passed to the HotKeyText setter. The getter rebuilds canonical text,
        /// which can differ in modifier order and key naming: "%^=" reads back as "^%=", and "^,"
        /// reads back as "^{Comma}".
        /// </summary>
        [XmlIgnore]
        public string OriginalAbbreviatedKey { get; private set; }

        /// <summary>
        /// This string is how the combination is persisted: KeyState marks the modifier flags and
        /// Key as XmlIgnore, so serialization round-trips the combination through this text.
        /// </summary>
        [XmlAttribute]
        public string HotKeyText 
        { 
            get
            {                   
                if (Key == Key.None)
                    return string.Empty;
                
                 // Built on first read and then cached. The setter, AssignKeystrokeDetails and
                 // DeleteKeystroke clear the cache.
                 if (string.IsNullOrEmpty(_hotKeyText))
                 {
                     // Modifiers are written in the fixed order Ctrl, Alt, Shift. A one-character
                     // key is lower-cased and a longer name is wrapped in braces, so
                     // Ctrl+Shift+OemComma becomes "^+{Comma}".
                     string destinationKey = MapOutputKey(Key);
                     bool specialKeyMapped = false;
                     if (destinationKey.Length == 1)
                         destinationKey = destinationKey.ToLower();
                     else
                         specialKeyMapped = true;

                     var stringBuilder = new StringBuilder();
                     if (UsesControlKey) stringBuilder.Append(CharCtrl);
                     if (UsesAltKey) stringBuilder.Append(CharAlt);
                     if (UsesShiftKey) stringBuilder.Append(CharShift);
                     if (specialKeyMapped) stringBuilder.Append(CharLeftCurlyBrace);
                     stringBuilder.Append(destinationKey);
                     if (specialKeyMapped) stringBuilder.Append(CharRightCurlyBrace);
                     _hotKeyText = stringBuilder.ToString();
                 }

                return _hotKeyText;
            }
            set
            {
                // Parses into a temporary HotKey and copies back only the three modifiers and Key,
                // so Label, Execute and the undo stack are untouched. Clearing the cache first
                // makes the next read rebuild the text from the parsed values; a value the parser
                // rejects yields Empty's Key.None, and the getter then returns an empty string.
                OriginalAbbreviatedKey = value;
                _hotKeyText = string.Empty;
                HotKey keystroke = KeystrokeFromAbbreviatedKey(value);
                UsesAltKey = keystroke.UsesAltKey;
                UsesControlKey = keystroke.UsesControlKey;
                UsesShiftKey = keystroke.UsesShiftKey;
                Key = keystroke.Key;
            }
        }

        /// <summary>
        /// Human-readable form, rebuilt on every read and not cached: Ctrl+Alt+OemMinus gives "CTRL
        /// + ALT + -", and with no modifiers the result is only the key's text.
        /// </summary>
        public string HotKeyForDisplay
        {
            get
            {
                var b = new StringBuilder();
                if (UsesControlKey) b.Append(KeyTextCtrl);
                if (UsesAltKey)
                {
                    if (b.Length > 0) b.Append(PlusSignText);
                    b.Append(KeyTextAlt);
                }
                if (UsesShiftKey)
                {
                    if (b.Length > 0) b.Append(PlusSignText);
                    b.Append(KeyTextShift);
                }

                if (b.Length > 0) b.Append(PlusSignText);
                b.Append(MapOutputKeyForDisplay(Key));
                return b.ToString();
            }

        }

        [XmlIgnore]
        public bool IsValid {
            get
            {
                // Computed from ValidateKey on each read, not stored.
                var invalidKeyCode = ValidateKey(UsesControlKey, UsesAltKey, UsesShiftKey, Key);
                return (invalidKeyCode == KeyValidity.Valid);
            }
            // Setting false clears the modifiers, Key and Execute through Invalidate; setting true
            // does nothing.
            set
            {
                if (!value) 
                    Invalidate();
            }
        }

        /// <summary>
        /// AllowedKeys hands out this array itself, not a copy.
        /// </summary>
        [XmlIgnore]
        private static readonly string[] _keyNames = new[]
                                           {
                                               "A","B", "C", "D","E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R",
                                               "S", "T", "U", "V", "W", "X", "Y","Z", 
                                               "D0", "D1", "D2", "D3", "D4", "D5", "D6", "D7", "D8", "D9"                                        
                                           };

        [XmlIgnore]
        public static string[] AllowedKeys
        {
            get { return _keyNames; }
        }

        /// <summary>
        /// Snapshot of the current combination with an Execute flag chosen by the caller; the
        /// parameterless overload uses this hot key's own Execute.
        /// </summary>
        public KeyState GetKeyState(bool execute)
        {
            return new KeyState(UsesControlKey, UsesAltKey, UsesShiftKey, Key, execute);
        }

        public KeyState GetKeyState()
        {
            return new KeyState(UsesControlKey, UsesAltKey, UsesShiftKey, Key, Execute);
        }

        public bool IsSameAs(string keystroke)
        {
            // Compares only the modifiers and Key, ignoring Execute. Text the parser rejects
            // becomes Empty, which matches only a hot key with no modifiers and Key.None.
            HotKey k = KeystrokeFromAbbreviatedKey(keystroke);
            return (k.UsesAltKey == UsesAltKey && k.UsesControlKey == UsesControlKey && k.UsesShiftKey == UsesShiftKey
                    && k.Key == Key);
        }

        /// <summary>
        /// See if a selected KeystrokeType matches some filter condition 
        /// (for exact matching, the keystroke portion must match exactly; other fields are matched with the case ignored).
        /// </summary>
        public bool Matches(string filter, SearchOptions searchOptions)
        {
            // Description, display text, Label and Execute (as "True" or "False") are always
            // tried. HotKeyText and Id are added only for exact searches, so Contains, Starts and
            // Ends never look at the abbreviated text.
            bool match = (Match(Description, filter, searchOptions) || 
                            Match(HotKeyForDisplay, filter, searchOptions)  || 
                                Match(Label, filter, searchOptions)  || 
                                    Match(Execute.ToString(), filter, searchOptions));
                     
            if (!match && searchOptions == SearchOptions.Exact)
            {
                match = (Match(HotKeyText, filter, searchOptions) || Match(Id, filter, searchOptions));
            }

            return match;
        }

        private static bool Match(string target, string filter, SearchOptions searchOptions)
        {
            // An empty filter matches everything, and it is checked before the target so that hot
            // keys with empty fields still pass; an empty target with a non-empty filter never
            // matches.
            if (string.IsNullOrEmpty(filter))
                return true;

            if (string.IsNullOrEmpty(target))
                return false;
            
            // The target is lower-cased here and Contains lowers the filter too, so every option
            // ignores case.
            target = target.ToLower();

            switch (searchOptions)
            {
                case SearchOptions.Exact:
                    // Case-insensitive whole-string comparison, so an Exact search for "true"
                    // matches a hot key whose Execute is set.
                    if (string.Compare(target, filter, true) == 0) 
                        return true;
                    break;

                case SearchOptions.Contains:
                    if (target.Contains(filter.ToLower())) 
                        return true;
                    break;

                case SearchOptions.Ends:
                    if (target.EndsWith(filter, StringComparison.CurrentCultureIgnoreCase)) 
                        return true;
                    break;

                case SearchOptions.Starts:
                    if (target.StartsWith(filter, StringComparison.CurrentCultureIgnoreCase)) 
                        return true;
                    break;

                // Any other option value matches nothing.
                default:
                   return false;
            }

            return false;
        }

        public bool Matches(bool usesControlKey, bool usesAltKey, bool usesShiftKey, Key key)
        {
            // Compares the combination only; unlike KeyState equality, Execute plays no part.
            return (UsesControlKey == usesControlKey && UsesAltKey == usesAltKey && UsesShiftKey == usesShiftKey && Key == key);
        }
        /// <summary>
        /// Reset the stack of previous hotKeys
        /// </summary>
        public void ResetState()
        {
            // Only the undo history is dropped; the current combination stays.
            _states.Clear();
        }

        public void InvalidateKeystroke()
        {
            // Unlike ResetState, this also clears the current combination, leaving nothing to undo
            // back to.
            _states.Clear();
            Invalidate();
        }

        public bool DeleteKeystroke()
        {
            // Undo step. With no history, the hot key is cleared and false is returned. Otherwise
            // the previous state, Execute included, is restored and the cached text is cleared.
            // The result is false when the restored state equals InvalidState, e.g. after the
            // first assignment on a new HotKey, because that first push recorded the blank state.
            bool found = false;

            if (_states.Count() == 0)
                Invalidate();
            else
            {
                var state = _states.Pop();
                UsesControlKey = state.UsesControlKey;
                UsesAltKey = state.UsesAltKey;
                UsesShiftKey = state.UsesShiftKey;
                Key = state.Key;
                Execute = state.Execute;
                _hotKeyText = string.Empty;
                found = (state != KeyState.InvalidState);
            }
            
            return (found);
        }

        public void AssignKeystrokeDetails(string keystroke)
        {
            // A string the parser rejects becomes Empty, which ValidateKey reports as
            // MissingSystemKey, so the overload below throws.
            HotKey k = KeystrokeFromAbbreviatedKey(keystroke);
            AssignKeystrokeDetails(k.UsesControlKey, k.UsesAltKey, k.UsesShiftKey, k.Key);
        }
     
        public void AssignKeystrokeDetails(bool usesControl, bool usesAlt, bool usesShift, Key key)
        {
                // On success, the replaced state goes onto the undo stack before any field
                // changes, Execute is forced to true and the cached text is cleared. A combination
                // that ValidateKey rejects throws InvalidKeyException with the validity code and
                // leaves both the hot key and its stack unchanged.
                KeyValidity keyValidity = ValidateKey(usesControl, usesAlt, usesShift, key);

                if (keyValidity == KeyValidity.Valid)
                {
                    _states.Push(new KeyState(UsesControlKey, UsesAltKey, UsesShiftKey, Key, Execute));
                    UsesControlKey = usesControl;
                    UsesAltKey = usesAlt;
                    UsesShiftKey = usesShift;
                    Key = key;
                    Execute = true;
                    _hotKeyText = string.Empty;    // need to force rebuild of displayable text
                }
                else
                {
                    switch (keyValidity)
                    {
                        case KeyValidity.InvalidKey:
                            throw new InvalidKeyException("Allowed keystrokes are A-Z and 0-9 combined with one or more system keys", KeyValidity.InvalidKey);

                        case KeyValidity.MissingSystemKey:
                            throw new InvalidKeyException("You must specify at least one system key other than the Shift key", KeyValidity.MissingSystemKey);

                        case KeyValidity.ShiftKeyByItself:
                            throw new InvalidKeyException("The Shift key must be combined with the Ctrl key, the Alt key, or both keys, but cannot be specified by itself",
                                                          KeyValidity.ShiftKeyByItself);
                    }
                }              
        }

        string IDataErrorInfo.Error
        {
            // Null reports no object-level error; the indexer below answers per property.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Only these names get a message; "KeystrokeType" checks the HotKeyType property.
        /// </summary>
        private readonly static string[] ValidatedProperties =
                                    {
                                     "Label",
                                     "Description",
                                     "KeystrokeType",
                                     "Id"
                                    };

        string GetValidationError(string propertyName)
        {
            // Any other property name is treated as valid.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "Label":
                    error = Utils.IsStringMissing(Label) ? 
                        "Missing label field" : null;                     
                    break;

                case "Description":
                    error = Utils.IsStringMissing(Description) ? 
                          "Missing description field" : null; 
                    break;

                case "KeystrokeType":
                    error = (HotKeyType == HotKeyType.Unknown) ? 
                          "Unknown keystroke type" : null; 
                    break;

                case "Id":
                    error = Utils.IsStringMissing(Id) ? 
                          "Missing Id field" : null; 
                    break;
            }
            
            return error;
        }

        public override string ToString()
        {
            // Reading HotKeyText here can build and cache it.
            return string.Format("HotKey: Label={0}, Desc={1}, Mutable={2}, Key={3}, Display={4}", Label, Description, Mutable, HotKeyText, HotKeyForDisplay);      
        }
    }

    /// <summary>
    /// Lets callers tell why AssignKeystrokeDetails refused a combination through KeyValidity as
    /// well as through the message.
    /// </summary>
    public class InvalidKeyException : ApplicationException
    {
        public KeyValidity KeyValidity { get; set; }

        public InvalidKeyException(string message, KeyValidity keyValidity)
            : base(message)
        {
            KeyValidity = keyValidity;
        }
    }

}
