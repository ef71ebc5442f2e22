/*
 * Wraps caller-supplied delegates as a WPF ICommand so a view can bind to them. Execute forwards
 * to ExecuteCommand, CanExecute asks CanExecuteCommand, and a null CanExecuteCommand counts as
 * always executable.
 */
using System;
using System.Windows.Input;

namespace QueuingSystemSDK
{
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// Assigned by the constructor; when it is null, Execute does nothing.
        /// </summary>
        public Action<object> ExecuteCommand;
        /// <summary>
        /// Optional, and set after construction because the constructor takes no predicate.
        /// </summary>
        public Func<object, bool> CanExecuteCommand;

        public RelayCommand(Action<object> action)
        {
            this.ExecuteCommand = action;
        }

        #region ICommand 成员

        /// <summary>
        /// Raised only when RaiseCanExecuteChanged is called; nothing here connects it to
        /// CommandManager, so bound controls refresh their enabled state only on that call.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (this.CanExecuteCommand == null)
            {
                return true;
            }
            else
            {
                return this.CanExecuteCommand(parameter);
            }
        }

        public void Execute(object parameter)
        {
            if (this.ExecuteCommand != null)
            {
                this.ExecuteCommand(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged!= null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
