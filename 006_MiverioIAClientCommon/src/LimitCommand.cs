using System;
using System.Windows.Input;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// A command that runs at most once per interval, so a double click or a repeated message
    /// does not run the action twice.
    /// </summary>
    public class LimitCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly TimeSpan _interval;
        private DateTime _lastRun = DateTime.MinValue;

        public LimitCommand(Action<object> execute, int intervalMilliseconds = 500)
        {
            _execute = execute;
            _interval = TimeSpan.FromMilliseconds(intervalMilliseconds);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            var now = DateTime.Now;
            if (now - _lastRun < _interval)
            {
                return;
            }
            _lastRun = now;
            _execute?.Invoke(parameter);
        }
    }
}
