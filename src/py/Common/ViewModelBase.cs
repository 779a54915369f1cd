/*
 * Base for bindable view models. Setters call onPropertyChanged, which fills in the caller's
 * member name and raises PropertyChanged when anyone is subscribed.
 */
using System.Runtime.CompilerServices;

namespace py.Common
{
    public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void onPropertyChanged([CallerMemberName] string propName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
    }

}
