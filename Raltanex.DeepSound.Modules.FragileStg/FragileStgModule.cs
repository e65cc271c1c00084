/*
 * Provides a module with one content view, which it places in the shared main content area, and a
 * menu entry whose command reactivates that view. LoadModule builds the view and the menu item and
 * must run before ActivateModule, which reuses both. Activation puts the view back in place and
 * makes this module's menu entry the only bold one.
 */
using Raltanex.DeepSound.Common.Modules;
using Raltanex.WPFUtils;
using System.Linq;
using System.Windows;

namespace Raltanex.DeepSound.Modules.FragileStg
{
    public class FragileStgModule : DeepSoundModule
    {
        public override int ModuleOrder => 100;

        /// <summary>
        /// Static, so every instance of the module shares whichever view LoadModule created last.
        /// </summary>
        public static View.FragileStgContentView ContentView { get; protected set; }

        private Common.Types.MenuItemViewModel menuItemViewModel;

        public override void LoadModule()
        {
            ContentView = new View.FragileStgContentView();
            MainContent.Content = ContentView;

            menuItemViewModel = new Common.Types.MenuItemViewModel()
            {
                Header = Properties.Resources.T069,
                Command = new Common.Types.RelayCommand(ActivateModule),
                Image = Properties.Resources.DeepSound.ImageToBitmapImage()
            };

            MenuItemViewModels.Add(menuItemViewModel);
        }

        public override void ActivateModule(object input)
        {
            MainContent.Content = ContentView;

            // Resets every entry first, so the entry bolded by an earlier activation does not stay
            // bold.
            foreach (var menuItem in MenuItemViewModels)
                menuItem.CurrentFontWeight = FontWeights.Normal;

            // First throws if this module's item is not in MenuItemViewModels, so LoadModule must
            // have added it beforehand.
            MenuItemViewModels
                .Where(mi => mi == menuItemViewModel)
                .First()
                .CurrentFontWeight = FontWeights.Bold;
        }

        public override void ShowSettings()
        {
        }
    }
}
