using System;
using System.Windows.Input;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// ICommand over a delegate, with an optional CanExecute; WPF re-queries it through CommandManager.
    /// </summary>
    public class HCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public HCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public HCommand(Action execute) : this(o => execute())
        {
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute?.Invoke(parameter);
    }
}
