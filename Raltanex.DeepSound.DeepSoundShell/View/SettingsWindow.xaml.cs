/*
 * Code-behind for the modal settings dialog that forwards OK, Cancel and folder browsing to the
 * SettingsWindowsViewModel taken from DataContext, passing itself where the view model needs the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Raltanex.DeepSound.DeepSoundShell.ViewModel;

namespace Raltanex.DeepSound.DeepSoundShell.View
{
    public partial class SettingsWindow : Window
    {
        public SettingsWindowsViewModel ViewModel { get => (SettingsWindowsViewModel)DataContext; }

        public SettingsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before Owner is set.
        /// </summary>
        public SettingsWindow(Window owner)
            : this()
        {
            Owner = owner;
        }

        private void SettingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Turn the focus off the window controls
            ComboBoxLanguage.Focus();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Any left press that reaches the window starts a drag, since this window has no
                // resize band.
                this.DragMove();
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings(this);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CancelSettings(this);
        }

        private void BtnOutputFolder_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.FolderBrowse();
        }
    }
}
