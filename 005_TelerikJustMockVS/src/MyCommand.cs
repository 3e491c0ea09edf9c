using System;
using System.Windows.Input;

namespace Telerik.JustMock.VS
{
    /// <summary>
    /// The MyCommand class is an implementation of the ICommand interface
    /// that is used throughout the MVVM code to allow the execution of the
    /// UI to be bound in the markup so that all the plubming for the actual
    /// execution is handled here
    /// </summary>
    public class MyCommand : ICommand
    {
        private Func<object, bool> canExecute;  // Allows for the UI to determine if it is possible to execute
        private Action<object> execute;         // Performs the actual 'work' of the command

        /// <summary>
        /// Neither delegate is null-checked; CanExecute and Execute invoke them directly.
        /// </summary>
        public MyCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }

        public bool CanExecute(object parameter)
        { 
            return this.canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
