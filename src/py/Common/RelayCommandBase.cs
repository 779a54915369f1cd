using System;
using System.Windows.Input;

namespace py.Common
{
    /// <summary>
    /// An ICommand whose behaviour comes from the two delegates below.
    /// </summary>
    public class RelayCommandBase : ICommand
    {
        /// <summary>
        /// This class never raises the event, so CanExecute is re-queried only when WPF asks on its
        /// own.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // If DoCanExecute is unset, the command reports that it cannot run, and bound controls
            // stay disabled.
            return DoCanExecute != null ? DoCanExecute(parameter) : false;
        }

        public void Execute(object parameter)
        {
            // Execute does nothing when DoExecute is unset.
            DoExecute?.Invoke(parameter);
        }

        public Action<object> DoExecute { get; set; }         //执行方法
        public Func<object, bool> DoCanExecute { get; set; }  //能否执行
    }
}
