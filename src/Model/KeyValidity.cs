namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    /// <summary>
    /// The outcome of HotKey.ValidateKey.
    /// </summary>
    public enum KeyValidity
    {
        Valid,
        InvalidKey,
        MissingSystemKey,
        ShiftKeyByItself
    }
}
