using System;
using System.Windows.Input;

namespace ActivityCalendarRibbonSolutions
{
    /// <summary>
    /// Command that runs an action with the command parameter. With no can-execute check it can
    /// always execute.
    /// </summary>
    public class BaseCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
