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
            // If DoCanExcute is unset, the command reports that it cannot run, and bound controls
            // stay disabled.
            return DoCanExcute != null ? DoCanExcute(parameter) : false;
        }

        public void Execute(object parameter)
        {
            // Execute does nothing when DoExcute is unset.
            DoExcute?.Invoke(parameter);
        }

        public Action<object> DoExcute { get; set; }         //执行方法
        public Func<object, bool> DoCanExcute { get; set; }  //能否执行
    }
}
