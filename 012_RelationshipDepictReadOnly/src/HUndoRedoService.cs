using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 撤销重做
    /// </summary>
    public class HUndoRedoService : IUndoRedoService
    {
        /// <summary>
        /// Transactions begun with this name run their commands without recording them for undo.
        /// </summary>
        internal static string IgnoreName = "Ignore";
        /// <summary>
        /// Only UndoableDelegateCommand names in this set are recorded; shared by all instances
        /// because it is static.
        /// </summary>
        private static HashSet<string> allowOperater;
        private readonly ObservableCollection<ICommand> redoStackInternal = new ObservableCollection<ICommand>();
        private readonly ObservableCollection<ICommand> undoStackInternal = new ObservableCollection<ICommand>();
        private int redoBufferSize = int.MaxValue;
        private int undoBufferSize = int.MaxValue;

        /// <summary>
        /// 构造
        /// </summary>
        public HUndoRedoService()
        {
        }

        /// <summary>
        /// 操作执行
        /// </summary>
        public event System.EventHandler<CommandEventArgs> ActionExecuted;

        #region IUndoRedoService

        /// <summary>
        /// Gets an enumerable collection of the commands that can be undone.
        /// </summary>
        public IEnumerable<ICommand> UndoStack
        {
            get
            {
                return this.undoStackInternal;
            }
        }

        /// <summary>
        /// Gets an enumerable collection of the commands that can be redone.
        /// </summary>
        public IEnumerable<ICommand> RedoStack
        {
            get
            {
                return this.redoStackInternal;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the service is active.
        /// </summary>
        /// <value>
        ///   True if it is active. Otherwise, false.
        /// </value>
        public bool IsActive
        {
            get; private set;
        }

        /// <summary>
        /// Gets or sets the redo buffer size.
        /// </summary>
        /// <value>
        /// The redo buffer size.
        /// </value>
        public int RedoBufferSize
        {
            get
            {
                return this.redoBufferSize;
            }
            set
            {
                this.redoBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the undo buffer size.
        /// </summary>
        /// <value>
        /// The undo buffer size.
        /// </value>
        public int UndoBufferSize
        {
            get
            {
                return this.undoBufferSize;
            }

            set
            {
                this.undoBufferSize = value;
            }
        }

        /// <summary>
        /// Returns <a href="http://msdn.microsoft.com/library/system.boolean.aspx">Boolean</a> indicating wheter there are any commands
        ///             in the Redo stack.
        /// </summary>
        /// <returns>
        /// True if the redo stack contains commands. Otherwise - false.
        /// </returns>
        public bool CanRedo()
        {
            return this.redoStackInternal.Count > 0;
        }

        /// <summary>
        /// Returns <a href="http://msdn.microsoft.com/library/system.boolean.aspx">Boolean</a> indicating wheter there are any commands
        ///             in the undo stack.
        /// </summary>
        /// <returns>
        /// True if the undo stack contains commands. Otherwise - false.
        /// </returns>
        public bool CanUndo()
        {
            return this.undoStackInternal.Count > 0;
        }

        /// <summary>
        /// Calls Redo method of the the first command in the redo stack if such exists.
        /// </summary>
        public virtual void Redo()
        {
            if (this.CanRedo())
            {
                this.RedoInternal();
            }
        }

        /// <summary>
        /// Calls Undo method of the the first command in the undo stack if such exists.
        /// </summary>
        /// <param name="state">The state.</param>
        public virtual void Undo(object state = null)
        {
            if (this.CanUndo())
            {
                this.UndoInternal(state);
            }
        }

        /// <summary>
        /// Clear the collenction of executed commands.
        /// </summary>
        public virtual void Clear()
        {
            this.undoStackInternal.Clear();
            this.redoStackInternal.Clear();
        }

        /// <summary>
        /// Add command to the undostack
        /// </summary>
        /// <param name="command">Command instance</param>
        public void AddCommand(ICommand command)
        {
            this.InsertCommand(command);
        }

        /// <summary>
        /// Remove the command from the history of the commands.
        /// </summary>
        /// <param name="command">The command which has to be removed.</param>
        public void RemoveCommand(ICommand command)
        {
            this.redoStackInternal.Remove(command);
            this.undoStackInternal.Remove(command);
        }

        /// <summary>
        /// Executes all subscribers of the <see cref="ActionExecuted" /> event.
        /// </summary>
        /// <param name="args">The <see cref="Telerik.Windows.Diagrams.Core.CommandEventArgs" /> instance containing the event data.</param>
        protected virtual void OnActionExecuted(CommandEventArgs args)
        {
            if (this.ActionExecuted != null)
            {
                this.ActionExecuted(this, args);
            }
        }

        /// <summary>
        /// Redo the last operation.
        /// </summary>
        private void RedoInternal()
        {
            this.IsActive = true;
            // The command is removed from redo and reinserted at the top of the undo stack without
            // clearing the rest of redo, unlike a fresh execution.
            ICommand command = this.redoStackInternal[0];
            CommandEventArgs args = new CommandEventArgs(command, ExecuteAction.Redo);
            this.redoStackInternal.RemoveAt(0);
            command.Redo();
            this.InsertCommand(command);
            this.OnActionExecuted(args);
            this.IsActive = false;
            // IsActive is set during the command's Redo so any command it executes through
            // ExecuteCommand is not recorded again.
            IsUndoRedoChanged = true;
        }

        /// <summary>
        /// Undo the last Operation.
        /// </summary>
        /// <param name="state">The state.</param>
        private void UndoInternal(object state)
        {
            this.IsActive = true;
            ICommand command = this.undoStackInternal[0];
            CommandEventArgs args = new CommandEventArgs(command, ExecuteAction.Undo);
            this.undoStackInternal.RemoveAt(0);
            command.Undo(state);
            this.redoStackInternal.Insert(0, command);
            // Trimming removes at most one entry per call, which holds because exactly one command
            // is inserted before each check.
            this.EnsureRedoCapacity();
            this.OnActionExecuted(args);
            this.IsActive = false;
            IsUndoRedoChanged = true;
        }

        /// <summary>
        /// 限制撤销缓冲容量
        /// </summary>
        private void EnsureUndoCapacity()
        {
            if (this.UndoBufferSize < this.undoStackInternal.Count)
            {
                this.undoStackInternal.RemoveAt(this.undoStackInternal.Count - 1);
            }
        }
        /// <summary>
        /// 限制重做缓冲容量
        /// </summary>
        private void EnsureRedoCapacity()
        {
            if (this.RedoBufferSize < this.redoStackInternal.Count)
            {
                this.redoStackInternal.RemoveAt(this.redoStackInternal.Count - 1);
            }
        }

        /// <summary>
        /// 记录已执行的命令
        /// </summary>
        /// <param name="command">操作的命令</param>
        private void ProcessCommand(ICommand command)
        {
            CommandEventArgs args = new CommandEventArgs(command, ExecuteAction.Do);
            this.InsertCommand(command);
            // A newly recorded action invalidates every redoable command.
            this.redoStackInternal.Clear();
            this.OnActionExecuted(args);
        }

        /// <summary>
        /// Raises the <see cref="E:AsyncStateCommandCommited" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnAsyncStateCommandCompleted(object sender, System.EventArgs e)
        {
            IAsyncStateCommand command = sender as IAsyncStateCommand;
            if (command == null)
            {
                return;
            }
            command.Completed -= this.OnAsyncStateCommandCompleted;
            if (command.IsCommited)
            {
                this.ProcessCommand(command);
            }
        }

        /// <summary>
        /// 操作顺序
        /// </summary>
        /// <param name="command"></param>
        private void InsertCommand(ICommand command)
        {
            this.undoStackInternal.Insert(0, command);
            this.EnsureUndoCapacity();
        }

        #endregion IUndoRedoService

        #region UndoRedoService

        /// <summary>
        /// Gets or sets the transaction scope.
        /// </summary>
        /// <value>
        /// The transaction scope.
        /// </value>
        public UndoRedoTransactionScope TransactionScope
        {
            get; set;
        }

        /// <summary>
        /// 重做状态是否发生变化
        /// Gets or sets a value indicating whether the "undo redo" status was changed
        /// </summary>
        public bool IsUndoRedoChanged { get; set; }

        /// <summary>
        /// Gets the allowed operater name.
        /// </summary>
        /// <value>
        /// The allow operater list.
        /// </value>
        public static HashSet<string> AllowOperater
        {
            get
            {
                // The set is created lazily, so the getter never returns null unless null is
                // assigned through the setter.
                if (allowOperater == null)
                {
                    allowOperater = new HashSet<string>();
                }
                return allowOperater;
            }
            set
            {
                allowOperater = value;
            }
        }

        /// <summary>
        /// 执行命令
        /// Executes the specified command with a supplied state.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="state">The state that is required to execute the command.</param>
        public virtual void ExecuteCommand(ICommand command, object state = null)
        {
            // Commands that are not UndoableDelegateCommand are never executed here.
            UndoableDelegateCommand delegateCommand = command as UndoableDelegateCommand;
            if (delegateCommand != null)
            {
                //operator was not enable or cancel enable.
                if (!AllowOperater.Contains(delegateCommand.Name) || (this.TransactionScope != null && this.TransactionScope.Name == HUndoRedoService.IgnoreName))
                {
                    delegateCommand.Execute(state);
                }
                else
                {
                    // Inside an open scope the command is gathered into the composite and recorded
                    // once when the outermost scope commits.
                    if (this.TransactionScope != null && this.TransactionScope.CanAddCommand)
                    {
                        this.TransactionScope.AddCommand(delegateCommand);
                        delegateCommand.Execute(state);
                    }
                    else
                    {
                        command.Execute(state);
                        // Commands executed during an undo or redo, or while an open scope has
                        // collecting disabled, are not recorded.
                        if (!((IUndoRedoService)this).IsActive && this.TransactionScope == null)
                        {
                            this.ProcessCommand(command);
                        }
                    }
                    IsUndoRedoChanged = true;
                }
            }
        }

        /// <summary>
        ///  开启一段事务
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public UndoRedoTransactionScope BeginTransaction(string name = "")
        {
            // Nested calls reuse the open scope and raise its depth counter; each Dispose or
            // Commit lowers it and only the last one records.
            if (this.TransactionScope != null)
            {
                this.TransactionScope.TransactionScopeCount++;
                return this.TransactionScope;
            }
            this.TransactionScope = new UndoRedoTransactionScope(name);
            this.TransactionScope.CommitEvent = () =>
            {
                // The callback always reads the service's current scope rather than capturing the
                // one created here.
                if (this.TransactionScope == null)
                {
                    return;
                }
                if (this.TransactionScope.TransactionScopeCount > 0)
                {
                    this.TransactionScope.TransactionScopeCount--;
                }
                if (this.TransactionScope.TransactionScopeCount == 0)
                {
                    CompositeCommand composite = this.TransactionScope.GetCommand();
                    // The scope is cleared before recording so commands executed afterwards are
                    // not added to a finished composite.
                    this.TransactionScope = null;
                    // Empty transactions leave the undo stack and redo stack untouched.
                    if (composite.Commands.Any())
                    {
                        this.ProcessCommand(composite);
                    }
                }

            }; 
            return this.TransactionScope;
        }

        /// <summary>
        /// 提交事物
        /// </summary>
        public void Commit()
        {
            // Commit closes one nesting level; it does not force the whole transaction to finish.
            if (this.TransactionScope != null)
            {
                this.TransactionScope.Dispose();
            }
        }

        /// <summary>
        /// 开启不记录撤销的事务
        /// </summary>
        /// <returns></returns>
        public UndoRedoTransactionIgnore Ignore()
        {
            // An Ignore opened inside a running transaction shares that scope, so its name stays
            // the outer one and its commands are recorded only if listed in AllowOperater and
            // added while CanAddCommand is true.
            return new UndoRedoTransactionIgnore(this.BeginTransaction(IgnoreName));
        }
        #endregion UndoRedoService
    }

    /// <summary>
    /// 重做状态事务
    /// </summary>
    public class UndoRedoTransactionScope : System.IDisposable
    {
        public System.Action CommitEvent;

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        private Telerik.Windows.Diagrams.Core.CompositeCommand Command
        {
            get; set;
        } = new Telerik.Windows.Diagrams.Core.CompositeCommand("TransactionScope");

        /// <summary>
        /// If the flat true - can add command；
        /// Command to add to command buffer；
        /// </summary>
        public bool CanAddCommand = true;
        /// <summary>
        /// Starts at 1 for the creating call; the composite is handed out when it returns to 0.
        /// </summary>
        internal int TransactionScopeCount = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoTransactionScope" /> class.
        /// </summary>
        public UndoRedoTransactionScope()
        {
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return this.Command.Name;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoTransactionScope" /> class.
        /// </summary>
        /// <param name="name">The name of transaction scope.</param>
        public UndoRedoTransactionScope(string name) 
        {
            if (!string.IsNullOrEmpty(name))
            {
                this.Command.Name =  name;
            }
        }
        /// <summary>
        /// 增加事务
        /// </summary>
        /// <param name="command"></param>
        public void AddCommand(ICommand command)
        {
            this.Command.AddCommand(command);
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <returns></returns>
        public CompositeCommand GetCommand()
        {
            return this.Command;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Commit();
        }

        /// <summary>
        /// Commits this instance.
        /// </summary>
        public void Commit()
        {
            CommitEvent?.Invoke();
        }
    }
    /// <summary>
    /// 忽略记录的事务
    /// </summary>
    public class UndoRedoTransactionIgnore:System.IDisposable
    {
        UndoRedoTransactionScope TransactionScope
        {
            get;
            set;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoTransactionIgnore" /> class.
        /// </summary>
        public UndoRedoTransactionIgnore(UndoRedoTransactionScope tscope)
        {
            if (tscope!=null)
            {
                // Disabling CanAddCommand keeps commands executed under this scope out of the
                // composite.
                tscope.CanAddCommand = false;
            }
            this.TransactionScope = tscope;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose re-enables collecting and then closes one nesting level of the shared scope.
            this.TransactionScope.CanAddCommand = true;
            this.TransactionScope.Dispose();
        }
    }
}
