/*
 * Adapts an Action<T> to WPF's ICommand, so a view can bind to it and pass its CommandParameter to
 * the action.
 */
using System;
using System.Windows.Input;

namespace SolriTor.Command
{
    /// <summary>
    /// A command that hands its parameter to the action; it can always execute.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Subscribers are forwarded to WPF's own requery event; no handler list is kept
                // here.
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public RelayCommand(Action<T> execute)
        {
            this._execute = execute ?? throw new ArgumentNullException("execute");
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter not of type T throws InvalidCastException; null with a value-type T
            // throws too.
            _execute((T)parameter);
        }
    }
}
