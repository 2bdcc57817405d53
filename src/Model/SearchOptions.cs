namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    /// <summary>
    /// How a filter is matched against a hot key's text.
    /// </summary>
    public enum SearchOptions
    {
        Exact,
        Contains,
        Starts,
        Ends
    }
}
