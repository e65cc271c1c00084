/*
 * Holds the data for one menu entry bound by the WPF menu: a header, an image, a command and a
 * font weight.
 */
using Raltanex.DeepSound.Common.Helpers;
using System.Windows;

namespace Raltanex.DeepSound.Common.Types
{
    public class MenuItemViewModel : ViewModelBase
    {        
        public MenuItemViewModel()
        {
            
        }

        public string Header { get; set; }
        
        public System.Windows.Media.ImageSource Image { get; set; }

        private FontWeight currentFontWeight = FontWeights.Normal;
        /// <summary>
        /// Only this property raises PropertyChanged, so only a font-weight change reaches an
        /// existing binding; Header, Image and Command are picked up when the binding first reads
        /// them.
        /// </summary>
        public FontWeight CurrentFontWeight
        {
            get { return currentFontWeight; }
            set
            {
                currentFontWeight = value;
                RaisePropertyChanged("CurrentFontWeight");
            }
        }
        
        private System.Windows.Input.ICommand command;
        public System.Windows.Input.ICommand Command
        {
            get
            {
                return this.command;
            }

            set
            {
                this.command = value;
            }
        }
    }
}
