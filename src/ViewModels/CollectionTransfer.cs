/*
 * Bundles a loaded model with the application and supported-version view models built from it, so
 * one background worker result can return all three together.
 */
using System.Collections.ObjectModel;
using Talrotro.OfficeTools.HotKeyManager.Model;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    internal class CollectionTransfer
    {
        public HotKeyManagerModel Model { get; set; }

        public ObservableCollection<ApplicationViewModel> Applications { get; set; }

        public ObservableCollection<SupportedVersionViewModel> SupportedVersions { get; set; }
    }
}
