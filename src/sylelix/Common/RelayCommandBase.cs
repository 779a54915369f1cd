/*
 * Turns two assignable delegates into a WPF ICommand; with no DoCanExcute set, CanExecute returns
 * false, so the command stays disabled.
 */
using System;
using System.Windows.Input;

namespace sylelix.Common
{
    public class RelayCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => DoCanExcute?.Invoke(parameter) ?? false;


        public void Execute(object parameter)
        {
            DoExcute?.Invoke(parameter);
        }
        public Action<object> DoExcute { get; set; }

        public Func<object, bool> DoCanExcute { get; set; }
    }
}
