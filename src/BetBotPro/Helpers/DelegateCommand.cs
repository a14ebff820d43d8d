/*
 * Wraps an action and an optional predicate as an ICommand. The class never raises
 * CanExecuteChanged itself: handlers attach to CommandManager.RequerySuggested, so WPF re-queries
 * CanExecute whenever its command manager suggests a change.
 */
using System;
using System.Windows.Input;

namespace BetBotPro.Helpers
{
    /// <summary>
    /// ICommand that runs the given action; with no predicate it can always execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            // A null execute is accepted here and only fails when Execute runs.
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }
}
