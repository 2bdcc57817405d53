using System;
using System.IO;
using Talrotro.OfficeTools.HotKeyManager.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.OfficeTools.HotKeyManager.Tests
{
    /// <summary>
    /// Copies the sample configuration from the output folder to a temporary folder of its own.
    /// </summary>
    public abstract class SampleFolder : IDisposable
    {
        protected SampleFolder()
        {
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
            SamplePath = Path.Combine(Folder, HotKeyManagerModel.ConfigurationFileName);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HotKeyManagerModel.ConfigurationFileName), SamplePath);
        }

        protected string Folder { get; }

        protected string SamplePath { get; }

        /// <summary>
        /// Writes a copy of the sample with find replaced, and returns its path.
        /// </summary>
        protected string WriteSample(string fileName, string find, string replace)
        {
            string path = Path.Combine(Folder, fileName);
            File.WriteAllText(path, File.ReadAllText(SamplePath).Replace(find, replace));
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
