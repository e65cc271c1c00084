// Stand-in for the maker's WPF message boxes, which are not here: plain MessageBox.Show.
using System.Windows;

namespace Raltanex.WPFUtils.Dialogs
{
    public static class MessageBoxWPF
    {
        /// <summary>
        /// True for Yes or OK, false when cancelled or refused.
        /// </summary>
        public static bool? ShowQuestion(Window owner, MessageBoxButton buttons, string text)
        {
            MessageBoxResult result = Show(owner, buttons, text, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes || result == MessageBoxResult.OK;
        }

        public static MessageBoxResult ShowInfo(Window owner, MessageBoxButton buttons, string text)
        {
            return Show(owner, buttons, text, MessageBoxImage.Information);
        }

        public static MessageBoxResult ShowInfoFormat(Window owner, MessageBoxButton buttons, string format, params object[] args)
        {
            return ShowInfo(owner, buttons, string.Format(format, args));
        }

        public static MessageBoxResult ShowWarning(Window owner, MessageBoxButton buttons, string text)
        {
            return Show(owner, buttons, text, MessageBoxImage.Warning);
        }

        public static MessageBoxResult ShowError(Window owner, MessageBoxButton buttons, string text)
        {
            return Show(owner, buttons, text, MessageBoxImage.Error);
        }

        private static MessageBoxResult Show(Window owner, MessageBoxButton buttons, string text, MessageBoxImage image)
        {
            string caption = owner?.Title ?? string.Empty;
            return owner == null
                ? MessageBox.Show(text, caption, buttons, image)
                : MessageBox.Show(owner, text, caption, buttons, image);
        }
    }
}
