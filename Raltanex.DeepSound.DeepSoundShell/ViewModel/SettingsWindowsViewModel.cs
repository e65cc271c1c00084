/*
 * Edits a private copy of the output folder. FolderBrowse changes only that copy, SaveSettings
 * stores and saves it before closing the window, and CancelSettings closes the window and drops
 * the copy.
 */
using System.Windows;
using System.Windows.Forms;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.DeepSoundShell.Properties;

namespace Raltanex.DeepSound.DeepSoundShell.ViewModel
{
    public class SettingsWindowsViewModel : ViewModelBase
    {
        /// <summary>
        /// The chosen folder, stored in the settings only by SaveSettings.
        /// </summary>
        private string outputPath = Settings.Default.OutputPath;

        public void FolderBrowse()
        {
            // The dialog opens at the current choice. A cancelled dialog keeps the previous value.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = outputPath })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    outputPath = dialog.SelectedPath;
            }
        }

        public void SaveSettings(Window window)
        {
            // Only the stored setting changes here. ModuleManager.OutputFolder changes only
            // through MainWindowViewModel.OutputFolder.
            Settings.Default.OutputPath = outputPath;
            Settings.Default.Save();
            window.Close();
        }

        public void CancelSettings(Window window)
        {
            window.Close();
        }
    }
}
