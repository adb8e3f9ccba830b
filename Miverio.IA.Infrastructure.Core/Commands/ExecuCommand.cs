/*
 * Splits execution in two. The ICommand entry runs the subclass's Execute and then raises Executed
 * with the same parameter, so listeners run after it. Calling the public Execute directly does not
 * raise Executed.
 */
using System;
using System.Windows.Input;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 命令基类。界面经 ICommand 执行时，先执行子类的 Execute，再通知 Executed：
    /// 使用命令的一方（视图模型）在 Executed 上接上它的动作。
    /// </summary>
    public abstract class ExecuCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public event Action<object> Executed;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
            Executed?.Invoke(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
