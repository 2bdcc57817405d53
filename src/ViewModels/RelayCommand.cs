using System;
using System.Windows.Input;

namespace Talrotro.OfficeTools.HotKeyManager.ViewModels
{
    /// <remarks>
    /// Provides the basic command implementation used for event handling purposes. In this
    /// class, there is no distinction being made for handlers that return a single value versus
    /// those that do not. In this application, we treat them both the same.
    /// </remarks>
    public class RelayCommand : ICommand 
    {
        #region Private fields

        /// <summary>
        /// A reference to the target code block.
        /// </summary>
        private readonly Action<object> _execute;

        /// <summary>
        /// A reference to a predicate (used to make check).
        /// </summary>
        private readonly Predicate<object> _canExecute;
        #endregion

        #region Public ctors
        /// <summary>
        /// Initializes a new instance of the RelayCommand(ViewModel) class.
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        { }

        /// <summary>
        /// Initializes a new instance of the RelayCommand class.
        /// </summary>     
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        } 
        #endregion

        #region ICommand Members
        /// <summary>
        /// Indicates whether the view model can (or cannot) invoke the command.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Notified when command execution state has been changed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Forwarding to RequerySuggested means WPF requeries CanExecute on input events;
            // RequerySuggested holds weak references, so handlers need to be kept alive elsewhere.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">
        /// When null, command was invoked from code; otherwise it was invoked as
        /// an event handler from the UI.
        /// </param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion
    }
}
