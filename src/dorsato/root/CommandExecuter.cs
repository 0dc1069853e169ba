using System;
using System.Windows.Input;
using System.Windows.Threading;


namespace dorsato.root
{
    public class CommandExecuter : ICommand
    {
        /// <summary>
        /// Set only in the constructor; Execute and CanExecute read it without locking.
        /// </summary>
        private Action _execAction = null;
        private Func<bool> _canExecute = null;
        private Action _callBack = null;
        private Dispatcher _dispatcher = null;
        /// <summary>
        /// Executes the given Action. Always returns true for canExecute.
        /// Executes synchronously.
        /// </summary>
        /// <param name="execute"></param>
        public CommandExecuter(Action execute)
            : this(execute, null, false, Dispatcher.CurrentDispatcher, null)
        {
        }

        /// <summary>
        /// Executes the given Action when canExecute returns true. Executes synchronously.
        /// </summary>
        public CommandExecuter(Action execute, Func<bool> canExecute)
            : this(execute, canExecute, false, Dispatcher.CurrentDispatcher, null)
        {
        }

        private bool _async = false;

        /// <summary>
        /// Creates a new instance of CommandExecuter. Parameters-
        /// execute: delegate to be executed.
        /// canExecute: delegate checks if execute can be executed. 
        /// execAsync: stored in IsAsync.
        /// targetDispatcher: stored in TargetDispatcher.
        /// callBack: stored for the caller.
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>       
        /// <param name="execAsync"></param>
        /// <param name="targetDispatcher"></param>
        /// <param name="callBack"></param>
        public CommandExecuter(Action execute, Func<bool> canExecute, bool execAsync, Dispatcher targetDispatcher, Action callBack)
        {
            _execAction = execute;
            _canExecute = canExecute;
            _dispatcher = targetDispatcher;
            _async = execAsync;
            _callBack = callBack;
        }

        public Dispatcher TargetDispatcher { get => _dispatcher; set => _dispatcher = value; }
        public bool IsAsync { get => _async; set => _async = value; }

        public bool CanExecute(object parameter)
        {
            // A null check means the command is always enabled; the parameter from the binding is
            // ignored, so the check cannot depend on it.
            return _canExecute == null ? true : _canExecute();
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwarding to RequerySuggested lets WPF re-query CanExecute on focus and input
            // changes without this class raising the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // A command built with a null action stays enabled but does nothing when run.
            if (_execAction == null) return;
            // The action runs on the calling thread; IsAsync, TargetDispatcher and the callback
            // are stored but not used here.
            _execAction();           
        }
    }
}
