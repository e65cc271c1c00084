using System.Windows;
using System.Windows.Threading;
using Raltanex.Utils.Exceptions;
using Raltanex.WPFUtils.Dialogs;

namespace Raltanex.DeepSound.DeepSoundShell
{
    public partial class App : Application
    {
        /// <summary>
        /// Failures that the modules rethrow on the UI thread: a NoticeException is shown as a
        /// warning, anything else as an error.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is NoticeException)
                MessageBoxWPF.ShowWarning(MainWindow, MessageBoxButton.OK, e.Exception.Message);
            else
                MessageBoxWPF.ShowError(MainWindow, MessageBoxButton.OK, e.Exception.Message);
            e.Handled = true;
        }
    }
}
