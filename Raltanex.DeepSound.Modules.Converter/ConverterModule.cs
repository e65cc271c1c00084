/*
 * Registers the converter screen with the host. LoadModule builds one shared ConverterContentView,
 * shows it as the module's main content and adds a menu entry whose command calls ActivateModule.
 * ActivateModule puts that same view back on screen and marks this module's menu entry as the
 * active one.
 */
using System;
using System.Linq;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.Common.Modules;
using Raltanex.DeepSound.Common.Types;
using Raltanex.DeepSound.Modules.Converter.Properties;
using Raltanex.DeepSound.Modules.Converter.View;
using Raltanex.WPFUtils;

namespace Raltanex.DeepSound.Modules.Converter
{
    public class ConverterModule : DeepSoundModule
    {
        public override int ModuleOrder => 200;
        public static ConverterContentView ContentView { get; protected set; }
        private MenuItemViewModel menuItemViewModel;

        public override void LoadModule()
        {
            ContentView = new ConverterContentView();
            MainContent.Content = ContentView;

            menuItemViewModel = new MenuItemViewModel()
            {
                Header = Resources.T010,
                Command = new RelayCommand(ActivateModule),
                Image = WPFHelpers.ImageToBitmapImage(Resources.Convert)
            };
            MenuItemViewModels.Add(menuItemViewModel);
        }

        public override void ActivateModule(object input)
        {
            MainContent.Content = ContentView;

            // Set bold font only for current active ContentView.
            foreach (var m in MenuItemViewModels)
                m.CurrentFontWeight = System.Windows.FontWeights.Normal;

            // Every entry is first reset to normal weight, then this module's own entry, found by
            // reference, is made bold, so after this call only it stands out.
            MenuItemViewModels
                .Where(mi => mi == menuItemViewModel).First().CurrentFontWeight = System.Windows.FontWeights.Bold;
        }

        public override void ShowSettings()
        {
        }
    }
}
