/*
 * Code-behind for a borderless main window that loads plug-in modules, runs a periodic update
 * check and draws its own move and resize behaviour. Window_Loaded sets ModuleManager.MainWindow,
 * then loads the modules and hands each one the shared menu models, content area and menu.
 * Window_MouseDown, SizeableBorder_PreviewMouseLeftButtonDown and DisplayResizeCursor all measure
 * the pointer against a band resizeRect wide along SizeableBorder. Presses inside the band become
 * native resize requests sent through the handle captured in SourceInitialized, and presses
 * elsewhere drag the window. Most menu and control-box clicks are forwarded to
 * MainWindowViewModel.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Raltanex.DeepSound.Common.Modules;
using Raltanex.DeepSound.DeepSoundShell.Properties;
using Raltanex.DeepSound.DeepSoundShell.ViewModel;
using Raltanex.WPFUtils;
using Raltanex.WPFUtils.Dialogs;
using System.Windows.Controls;
using System.Reflection;

namespace Raltanex.DeepSound.DeepSoundShell.View
{
    public partial class MainWindow : Window
    {
        private const int WM_SYSCOMMAND = 0x112;

        private HwndSource hwndSource;

        /// <summary>
        /// SendMessage is synchronous, so ResizeWindow returns only after Windows has processed the
        /// WM_SYSCOMMAND request.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Casts DataContext on each access, so it is null before a DataContext is set and throws
        /// if the DataContext is of another type.
        /// </summary>
        public MainWindowViewModel ViewModel { get => (MainWindowViewModel)DataContext; }

        /// <summary>
        /// DeepSoundShell update checker
        /// </summary>
        private WPFUtils.Deployment.Updater updater = new WPFUtils.Deployment.Updater("https://updates.example/DeepSound/DeepSoundProductInfo.xml", "CAE64B26-52CC-4604-AB1E-BD6EA7DA7ECF");

        public MainWindow()
        {
            // Subscribed before InitializeComponent so the handler is attached before the window
            // handle exists; ResizeWindow depends on the hwndSource it stores.
            SourceInitialized += Window_SourceInitialized;

            InitializeComponent();

            // Code related to Windows XP
            if (Environment.OSVersion.Version.Major <= 5)
            {
                // AllowsTransparency can only be changed before the window is shown, which is why
                // it is set here in the constructor.
                AllowsTransparency = false;
            }
        }

        /// <summary>
        /// Run when the window has finished loading
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before LoadModules so it is already assigned when each module's LoadModule runs.
            ModuleManager.MainWindow = this;

            LoadModules();

            // Check for updates
            if (Settings.Default.AutoCheckUpdate)
            {
                // Checks at most once per 15 days: with a last check on the 1st, loading on the
                // 10th skips it and loading on the 17th runs it.
                if (Settings.Default.LastUpdateCheck.AddDays(15) < DateTime.Now)
                {
                    // The timestamp is updated before the asynchronous check starts, so it moves
                    // forward even if that check later fails.
                    Settings.Default.LastUpdateCheck = DateTime.Now;
                    updater.CheckForNewVersionWithGUIAsync(GetType().Assembly.GetName().Version);
                }
            }
        }

        private void LoadModules()
        {
            ModuleManager.LoadModules("Modules");

            // Transfer the controls to the modules
            foreach (DeepSoundModule module in ModuleManager.Modules)
            {
                // Every module gets the same MenuItemViewModels collection and the same
                // MainContent and MainMenu controls.
                module.MenuItemViewModels = ViewModel.MenuItemViewModels;
                module.MainContent = MainContent;
                module.MainMenu = MainMenu;
                // No settings window exists yet; ShowSettings supplies a tab control each time the
                // dialog opens.
                module.SettingsTabControl = null;

                module.LoadModule();
            }

            // First() throws if the folder yields no modules; otherwise the first loaded module is
            // activated with a null argument.
            ModuleManager.Modules.First().ActivateModule(null);
        }

        /// <summary>
        /// Show SettingsWindow
        /// </summary>
        private void ShowSettings()
        {
            // A new dialog is created on every call, so each module's ShowSettings adds its
            // content to a fresh tab control.
            SettingsWindow settingsWindow = new SettingsWindow(owner: this);

            // Transfer the provide for the settings to the modules
            foreach (DeepSoundModule module in ModuleManager.Modules)
            {
                module.SettingsTabControl = settingsWindow.tcSettings;
                module.ShowSettings();
            }

            settingsWindow.ShowDialog();
            // Runs after the modal dialog closes, so an output path saved in the dialog is shown
            // in the main window.
            ViewModel.OutputFolder = Settings.Default.OutputPath;
        }

        private void SettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ShowSettings();
        }

        /// <summary>
        /// Event called by closing window
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ViewModel.Close();
        }

        /// <summary>
        /// Called by F1 or from the menu item
        /// </summary>
        private void MenuItemHelp_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.MenuItemHelp();
        }

        /// <summary>
        /// Called from the menu item
        /// </summary>
        private void MenuItemCheckNewVersion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Synchronous check, unlike the automatic one in Window_Loaded; a null result
                // leads to the T033 information message.
                if (updater.CheckForNewVersionWithGUI(GetType().Assembly.GetName().Version) == null)
                {
                    MessageBoxWPF.ShowInfo(this, MessageBoxButton.OK, Properties.Resources.T033);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the check is shown to the user, with its message appended to
                // the T034 text.
                MessageBoxWPF.ShowError(this, MessageBoxButton.OK, Properties.Resources.T034 + ex.Message);
            }
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.MenuItemAbout(this);
        }

        #region Window event

        // Window Key Down
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown fires before the focused child sees the key; the event is not marked
            // handled, so F1 and F12 still reach that child.
            if (e.Key == Key.F1)
            {
                ViewModel.MenuItemHelp();
            }

            if (e.Key == Key.F12)
            {
                ShowSettings();
            }
        }

        /// <summary>
        /// Width in device-independent pixels of the resize band along each edge of SizeableBorder;
        /// the drag, resize and cursor code all use it.
        /// </summary>
        private int resizeRect = 6;

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var mousePosition = e.GetPosition(SizeableBorder);

                // Drags only when the press is strictly inside the band, e.g. with ActualWidth
                // 800, X must be between 6 and 794; presses in the band are left to the resize
                // handler.
                if (mousePosition.X > resizeRect && mousePosition.Y > resizeRect
                    && mousePosition.X < SizeableBorder.ActualWidth - resizeRect && mousePosition.Y < SizeableBorder.ActualHeight - resizeRect)
                {
                    try
                    {
                        // DragMove throws if the left button is no longer down when it runs; any
                        // exception is swallowed so a click can never crash the window.
                        this.DragMove();
                    }
                    catch { }
                }
            }
        }

        #endregion

        #region Control box

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.MinimizeCommand(this);
        }

        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.MaximizeCommand(this);
        }

        private void BorderControlBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the control-box border does the same as the maximize button.
            if (e.ClickCount == 2)
            {
                ViewModel.MaximizeCommand(this);
            }
        }

        #endregion

        #region Output folder

        private void HyperLinkOutputFolder_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenOutputFolder();
        }

        #endregion

        #region Resize

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // The HwndSource, and so the native handle, only exists once SourceInitialized has
            // fired.
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // The direction value goes in wParam of WM_SYSCOMMAND, and Windows then carries out
            // the resize for that edge or corner while the button is held.
            _ = SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(int)direction, IntPtr.Zero);
        }

        protected void SizeableBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // No resizing while maximized; the press then goes on to Window_MouseDown unchanged.
            if (this.WindowState != WindowState.Maximized)
            {
                var mousePosition = e.GetPosition(SizeableBorder);

                // Corners are tested before edges so a press in a corner band resizes both sides.
                if (mousePosition.X < resizeRect && mousePosition.Y < resizeRect)
                {
                    this.Cursor = Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.TopLeft);
                }
                else if (mousePosition.X > SizeableBorder.ActualWidth - resizeRect && mousePosition.Y < resizeRect)
                {
                    this.Cursor = Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.TopRight);
                }
                else if (mousePosition.X < resizeRect && mousePosition.Y < SizeableBorder.ActualHeight
                         && mousePosition.Y > SizeableBorder.ActualHeight - resizeRect)
                {
                    this.Cursor = Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.BottomLeft);
                }
                else if (mousePosition.X > SizeableBorder.ActualWidth - resizeRect && mousePosition.Y > SizeableBorder.ActualHeight - resizeRect)
                {
                    this.Cursor = Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.BottomRight);
                }
                else if (mousePosition.X < resizeRect)
                {
                    this.Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Left);
                }
                else if (mousePosition.X > SizeableBorder.ActualWidth - resizeRect)
                {
                    this.Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Right);
                }
                else if (mousePosition.Y < resizeRect)
                {
                    this.Cursor = Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Top);
                }
                else if (mousePosition.Y > SizeableBorder.ActualHeight - resizeRect)
                {
                    this.Cursor = Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Bottom);
                }
            }
        }

        protected void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            // Skipped while the button is pressed, so the cursor chosen when a resize began is not
            // replaced during the drag; when maximized the cursor is left as it is.
            if (e.LeftButton != MouseButtonState.Pressed && this.WindowState != WindowState.Maximized)
            {
                var mousePosition = e.GetPosition(SizeableBorder);

                // Uses the same zones as the press handler, so the cursor shown matches the
                // direction a press would resize.
                if ((mousePosition.X < resizeRect && mousePosition.Y < resizeRect) ||
                    (mousePosition.X > SizeableBorder.ActualWidth - resizeRect && mousePosition.Y > SizeableBorder.ActualHeight - resizeRect))
                {
                    this.Cursor = Cursors.SizeNWSE;
                }
                else if ((mousePosition.X < resizeRect && mousePosition.Y > SizeableBorder.ActualHeight - resizeRect) ||
                         (mousePosition.X > SizeableBorder.ActualWidth - resizeRect && mousePosition.Y < resizeRect))
                {
                    this.Cursor = Cursors.SizeNESW;
                }
                else if (mousePosition.X < resizeRect || mousePosition.X > SizeableBorder.ActualWidth - resizeRect)
                {
                    this.Cursor = Cursors.SizeWE;
                }
                else if (mousePosition.Y < resizeRect || mousePosition.Y > SizeableBorder.ActualHeight - resizeRect)
                {
                    this.Cursor = Cursors.SizeNS;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Each value is sent as the WM_SYSCOMMAND wParam in ResizeWindow, so the numbers must stay
        /// as they are.
        /// </summary>
        private enum ResizeDirection
        {
            Left = 0xF001,
            Right = 0xF002,
            Top = 0xF003,
            TopLeft = 0xF004,
            TopRight = 0xF005,
            Bottom = 0xF006,
            BottomLeft = 0xF007,
            BottomRight = 0xF008,
        }

        #endregion

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                // A 7-pixel border is applied only while maximized, and removed again in every
                // other state.
                this.BorderThickness = new Thickness(7);
            }
            else
            {
                this.BorderThickness = new Thickness(0);
            }
            // Called after the border change, so the view model is notified of every state change,
            // including minimize and restore.
            ViewModel.RaiseMaximizeIconChanged();
        }
    }
}
