/*
 * Wraps a parameterless delegate as a WPF ICommand, with an optional predicate that decides
 * whether it may run; WPF re-asks that predicate whenever CommandManager raises RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace SolriTor.Command
{
    public class RelayCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action _execute;

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF re-checks CanExecute on
        /// its own input and focus changes; this class has no way to raise the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public RelayCommand(Action execute) : this(execute, null)
        {
            this._execute = execute;
        }

        public RelayCommand(Action execute, Predicate<object> canExecute)
        {
            this._execute = execute ?? throw new ArgumentNullException("execute");
            this._canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return this._canExecute == null || this._canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
