namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    /// <summary>
    /// The kind of a hot key in its category, written as an XML attribute value.
    /// </summary>
    public enum HotKeyType
    {
        Unknown,
        Regular,
        Featured
    }
}
