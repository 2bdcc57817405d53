// Stand-in for the suite's Talrotro.Util registry helpers, which are not available here. It opens
// the suite's keys under SOFTWARE\Talrotro L.P. with Microsoft.Win32.Registry.
using System;
using System.Security;
using Microsoft.Win32;

namespace Talrotro.Util
{
    /// <summary>
    /// An opened registry key that is closed on Dispose.
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        /// <summary>
        /// The opened key, or null when it is missing.
        /// </summary>
        RegistryKey Key { get; }
    }

    /// <summary>
    /// Names a registry hive as a type argument of TalrotroRegistryKey.
    /// </summary>
    public abstract class TalrotroRegistryHive
    {
        internal abstract RegistryKey Root { get; }
    }

    /// <summary>
    /// The HKEY_LOCAL_MACHINE hive.
    /// </summary>
    public sealed class HKeyLocalMachine : TalrotroRegistryHive
    {
        internal override RegistryKey Root
        {
            get { return Registry.LocalMachine; }
        }
    }

    /// <summary>
    /// Opens SOFTWARE\Talrotro L.P.\subKey in the hive THive names: writable where the user may
    /// write, read-only otherwise.
    /// </summary>
    public class TalrotroRegistryKey<THive> : IRegistryKey where THive : TalrotroRegistryHive, new()
    {
        private const string CompanyKey = @"SOFTWARE\Talrotro L.P.\";

        /// <summary>
        /// With create false a missing key leaves Key null.
        /// </summary>
        public TalrotroRegistryKey(string subKey, bool create)
        {
            RegistryKey root = new THive().Root;
            string path = CompanyKey + subKey;
            try
            {
                Key = create ? root.CreateSubKey(path) : root.OpenSubKey(path, true);
            }
            catch (Exception ex) when (ex is SecurityException || ex is UnauthorizedAccessException)
            {
                Key = root.OpenSubKey(path, false);
            }
        }

        /// <summary>
        /// The opened key, or null when it is missing.
        /// </summary>
        public RegistryKey Key { get; private set; }

        /// <summary>
        /// Closes the key.
        /// </summary>
        public void Dispose()
        {
            if (Key != null)
                Key.Close();
        }
    }

    /// <summary>
    /// The suite's settings read from the registry.
    /// </summary>
    public static class ApiRegistrySettings
    {
        /// <summary>
        /// True when the DWORD ConfigMigrationEnabled under Office Tools\Settings is 1.
        /// </summary>
        public static bool IsConfigMigrationEnabled
        {
            get
            {
                using (IRegistryKey settings = new TalrotroRegistryKey<HKeyLocalMachine>(@"Office Tools\Settings", false))
                {
                    return settings.Key != null && Equals(settings.Key.GetValue("ConfigMigrationEnabled"), 1);
                }
            }
        }
    }
}
