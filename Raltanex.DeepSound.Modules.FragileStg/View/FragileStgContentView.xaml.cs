/*
 * Code-behind that passes each button click to the FragileStgContentViewModel in DataContext.
 * ViewModel is null until DataContext holds one, since it is read with "as".
 */
using System.Windows;
using System.Windows.Controls;
using Raltanex.DeepSound.Modules.FragileStg.ViewModel;

namespace Raltanex.DeepSound.Modules.FragileStg.View
{
    public partial class FragileStgContentView : UserControl
    {
        public FragileStgContentViewModel ViewModel => DataContext as FragileStgContentViewModel;

        public FragileStgContentView()
        {
            InitializeComponent();
        }

        private void BtnAddCarrierFiles_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddCarrierFiles();
        }

        private void BtnAddSecretFiles_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddSecretFiles();
        }

        private void BtnEncode_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Encode();
        }

        private void BtnExtract_Click(object sender, RoutedEventArgs e)
        {
            // The password is read from the box at click time and passed straight to Extract.
            ViewModel.Extract(PasswordBoxExtract.Password);
        }
    }
}
