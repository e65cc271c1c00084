/*
 * Dialog that wraps a prepared Coder in an EncoderViewModel and starts encoding when Encode is
 * clicked.
 */
using System.Windows;
using Raltanex.DeepSound.Modules.FragileStg.ViewModel;
using Raltanex.DeepSound.Steganography.Fragile;

namespace Raltanex.DeepSound.Modules.FragileStg.View
{
    public partial class EncoderWindow : Window
    {
        public EncoderViewModel ViewModel => DataContext as EncoderViewModel;

        public EncoderWindow(Coder coder)
        {
            InitializeComponent();
            DataContext = new EncoderViewModel(coder);
        }

        private void BtnEncode_Click(object sender, RoutedEventArgs e)
        {
            // Both password boxes go to CanEncode. Encoding runs only if it agrees, using the
            // first box as the password.
            if (ViewModel.CanEncode(PasswordBox1.Password, PasswordBox2.Password))
                ViewModel.EncodeFiles(this, PasswordBox1.Password);
        }
    }
}
