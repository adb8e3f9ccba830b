/*
 * Runs Function on a thread-pool thread and raises Completed with its result. IsExecuting covers
 * the run, and CanExecuteChanged is raised both on entry and on exit.
 */
using System;
using System.Threading.Tasks;

namespace Miverio.IA.Infrastructure.Core.Commands
{
    /// <summary>
    /// 在后台执行 Function(参数) 的命令；执行中不可再执行，结果经 Completed 交回（await 之后的上下文）。
    /// </summary>
    public class ExecuObjectAsynCommand<TParam, TResult> : ExecuCommand
    {
        public Func<TParam, TResult> Function { get; set; }

        public event Action<TResult> Completed;

        public bool IsExecuting { get; private set; }

        public override bool CanExecute(object parameter)
        {
            return !IsExecuting && Function != null;
        }

        public override async void Execute(object parameter)
        {
            // A parameter of another type runs Function with default(TParam). Because this method
            // is async void, it returns at the await, so Executed fires once the work has started
            // and before Completed.
            await ExecuteAsync(parameter is TParam value ? value : default(TParam));
        }

        public async Task<TResult> ExecuteAsync(TParam parameter)
        {
            IsExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                TResult result = await Task.Run(() => Function(parameter));
                Completed?.Invoke(result);
                return result;
            }
            finally
            {
                IsExecuting = false;
                RaiseCanExecuteChanged();
            }
        }
    }
}
