/*
 * Wraps an action and an optional predicate as an ICommand. CanExecuteChanged handlers are
 * attached to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own input
 * events and the command never raises the event itself.
 */
using System;
using System.Windows.Input;
using LibCommon.Utils;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Command
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// With no predicate the command can always execute.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }
}
