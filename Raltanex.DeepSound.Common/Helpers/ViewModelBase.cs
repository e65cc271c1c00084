/*
 * Base for view models: RaisePropertyChanged tells bound views that the property with the given
 * name has changed.
 */
using System.ComponentModel;

namespace Raltanex.DeepSound.Common.Helpers
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
