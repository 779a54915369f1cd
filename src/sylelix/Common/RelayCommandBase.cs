/*
 * Turns two assignable delegates into a WPF ICommand; with no DoCanExecute set, CanExecute returns
 * false, so the command stays disabled.
 */
using System;
using System.Windows.Input;

namespace sylelix.Common
{
    public class RelayCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => DoCanExecute?.Invoke(parameter) ?? false;


        public void Execute(object parameter)
        {
            DoExecute?.Invoke(parameter);
        }
        public Action<object> DoExecute { get; set; }

        public Func<object, bool> DoCanExecute { get; set; }
    }
}
