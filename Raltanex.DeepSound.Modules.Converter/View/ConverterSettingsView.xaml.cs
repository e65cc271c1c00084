/*
 * A settings tab page whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;
using Raltanex.DeepSound.Common.Helpers;
using Raltanex.DeepSound.Modules.Converter.ViewModel;

namespace Raltanex.DeepSound.Modules.Converter.View
{
    public partial class ConverterSettingsView : TabItem
    {
        public ConverterSettingsView()
        {
            InitializeComponent();
        }


    }
}
