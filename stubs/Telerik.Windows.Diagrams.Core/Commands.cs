// Stand-in for Telerik UI for WPF (Telerik.Windows.Diagrams.Core): undoable commands and the undo/redo service contract.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Diagrams.Core
{
    /// <summary>An undoable diagram command.</summary>
    public interface ICommand
    {
        void Execute(object state = null);
        void Undo(object state = null);
        void Redo();
    }

    public interface IAsyncStateCommand : ICommand
    {
        bool IsCommited { get; }
        event EventHandler Completed;
    }

    public enum ExecuteAction
    {
        Do,
        Undo,
        Redo
    }

    public class CommandEventArgs : EventArgs
    {
        /// <summary>
        /// Both arguments are dropped here and the stub exposes nothing, whereas Telerik's
        /// CommandEventArgs carries the command and its ExecuteAction for ActionExecuted handlers.
        /// </summary>
        public CommandEventArgs(ICommand command, ExecuteAction action)
        {
        }
    }

    /// <summary>Runs a delegate on Execute/Redo and another on Undo.</summary>
    public class UndoableDelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Action<object> undo;

        public UndoableDelegateCommand(string name, Action<object> execute, Action<object> undo)
        {
            Name = name;
            this.execute = execute;
            this.undo = undo;
        }

        public string Name { get; set; }
        private object State { get; set; }

        public void Execute(object state = null)
        {
            State = state;
            execute?.Invoke(state);
        }

        public void Undo(object state = null)
        {
            undo?.Invoke(state ?? State);
        }

        public void Redo()
        {
            execute?.Invoke(State);
        }
    }

    /// <summary>Several commands run as one: undone in reverse order.</summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> commands = new List<ICommand>();

        public CompositeCommand(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public IEnumerable<ICommand> Commands => commands;

        public void AddCommand(ICommand command)
        {
            commands.Add(command);
        }

        public void Execute(object state = null)
        {
            foreach (var command in commands)
                command.Execute(state);
        }

        public void Undo(object state = null)
        {
            foreach (var command in Enumerable.Reverse(commands))
                command.Undo(state);
        }

        public void Redo()
        {
            foreach (var command in commands)
                command.Redo();
        }
    }

    /// <summary>Undo/redo stacks of a diagram.</summary>
    public interface IUndoRedoService
    {
        event EventHandler<CommandEventArgs> ActionExecuted;
        bool IsActive { get; }
        int RedoBufferSize { get; set; }
        int UndoBufferSize { get; set; }
        bool CanRedo();
        bool CanUndo();
        void Redo();
        void Undo(object state = null);
        void Clear();
        void ExecuteCommand(ICommand command, object state = null);
    }
}
