/*
 * Base for bindable view models: setters call onPropertyChanged, which raises PropertyChanged,
 * with the name defaulting to the calling member's.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace sylelix.Common
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void onPropertyChanged([CallerMemberName] string propName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
