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

        /// <summary>
        /// Publishes the tracking record (ByryingPoint) each time before the action runs. The
        /// trailing optional parameter only keeps new HCommand(execute, null) on the constructor above.
        /// </summary>
        public HCommand(Action<object> execute, HCommandTracking tracking, bool publishTracking = true)
            : this(o =>
            {
                if (publishTracking && tracking != null)
                {
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = tracking });
                }
                execute?.Invoke(o);
            })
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
