/*
 * Base class for plugin modules, which ModuleManager finds in DLLs, creates through a
 * parameterless constructor and sorts by ModuleOrder. Each module exposes its UI hooks (menu
 * items, main content, menu, settings tabs) and a Command/Data pair as settable properties.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Raltanex.DeepSound.Common.Types;

namespace Raltanex.DeepSound.Common.Modules
{
    public abstract class DeepSoundModule
    {
        public ObservableCollection<MenuItemViewModel> MenuItemViewModels { get; set; }
        public ContentControl MainContent { get; set; }
        
        public Menu MainMenu { get; set; }
        public TabControl SettingsTabControl { get; set; }
        public string Command { get; set; }
        public object Data { get; set; }

        public abstract int ModuleOrder { get; }

        public abstract void ActivateModule(object input);
        public abstract void LoadModule();
        public abstract void ShowSettings();
    }
}
