using System;
using System.Windows.Input;

namespace Prinotix.Public
{
    /// <summary>
    /// Command that runs the given action with the command parameter; it is always executable.
    /// </summary>
    class BaseCommand : ICommand
    {
        private readonly Action<object> execute;

        public BaseCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }
}
