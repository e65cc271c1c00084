/*
 * Backs the shell window. It keeps the output folder in step with the stored settings and with
 * ModuleManager, and handles minimize and maximize. It runs the Help, About and open-folder
 * actions. Close saves the settings and then clears the temp WAV folder. MaximizeIcon is computed
 * on every read, so the view must call RaiseMaximizeIconChanged whenever the window state changes.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.Common.Modules;
using Raltanex.DeepSound.Common.TempWav;
using Raltanex.DeepSound.Common.Types;
using Raltanex.DeepSound.DeepSoundShell.Properties;
using Raltanex.WPFUtils.Dialogs;

namespace Raltanex.DeepSound.DeepSoundShell.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// On the same host as the update check.
        /// </summary>
        public const string HELP_URL = "https://updates.example/DeepSound/Help.html";

        public ObservableCollection<MenuItemViewModel> MenuItemViewModels { get; } = new ObservableCollection<MenuItemViewModel>();

        public MainWindowViewModel()
        {
            // An empty path is replaced once, so a cancelled settings dialog never leaves it empty.
            if (string.IsNullOrEmpty(Settings.Default.OutputPath))
                Settings.Default.OutputPath = DSHelpers.GetDeepSoundFolder();
            // Assigned through the property rather than the field, so ModuleManager.OutputFolder
            // is already set before any module runs.
            OutputFolder = Settings.Default.OutputPath;
        }

        private string outputFolder;
        /// <summary>
        /// Also sets ModuleManager.OutputFolder, which the modules write into.
        /// </summary>
        public string OutputFolder
        {
            get { return outputFolder; }
            set
            {
                outputFolder = value;
                ModuleManager.OutputFolder = value;
                RaisePropertyChanged(nameof(OutputFolder));
            }
        }

        public string MaximizeIcon
        {
            // Read live from the main window instead of cached. A missing application or window
            // gives "[ ]".
            get { return Application.Current?.MainWindow?.WindowState == WindowState.Maximized ? "\u2750" : "[ ]"; }
        }

        public void Close()
        {
            // Settings are saved before the temp folder is cleared, so a failure while clearing
            // cannot lose the settings.
            Settings.Default.Save();
            TempWavFactory.Instance.ClearTemFolder();
        }

        public void MenuItemHelp()
        {
            Process.Start(HELP_URL);
        }

        public void MenuItemAbout(Window owner)
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            // Shows the name and version of the running assembly.
            MessageBoxWPF.ShowInfo(owner, MessageBoxButton.OK, $"{name.Name} {name.Version}");
        }

        public void MinimizeCommand(Window window)
        {
            window.WindowState = WindowState.Minimized;
        }

        public void MaximizeCommand(Window window)
        {
            // Toggles the state: Maximized becomes Normal, and any other state becomes Maximized.
            window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        public void RaiseMaximizeIconChanged()
        {
            RaisePropertyChanged(nameof(MaximizeIcon));
        }

        public void OpenOutputFolder()
        {
            // Opens the same folder the modules write into, since OutputFolder also feeds
            // ModuleManager.
            Process.Start(OutputFolder);
        }
    }
}
