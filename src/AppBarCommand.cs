/*
 * Wraps a delegate that takes a BindableApplicationBarMenuItem as an ICommand, so an application
 * bar menu item can run it. Execute falls back to the public item field when no parameter is
 * passed. CanExecute defers to an optional predicate and is true when there is none.
 * RaiseCanExecuteChanged lets callers tell bound controls to query it again.
 */
namespace AppMarket
{
    using System;
    using System.Windows.Input;
    using BindableApplicationBar;
    public class AppBarCommand : ICommand {
        private Func<Object, Boolean> canExecute;
        private Action<BindableApplicationBarMenuItem> executeAction;
        public BindableApplicationBarMenuItem item;
        public AppBarCommand(Action<BindableApplicationBarMenuItem> executeAction)
            : this(executeAction, null) {
        }
        public AppBarCommand(Action<BindableApplicationBarMenuItem> executeAction, Func<Object, Boolean> canExecute) {
            if (executeAction == null) {
                throw new ArgumentNullException("executeAction");
            }
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }
        public bool CanExecute(object parameter) {
            Boolean result = true;
            Func<object, bool> canExecuteHandler = this.canExecute;
            if (canExecuteHandler != null) {
                result =  canExecuteHandler(parameter);
            }
            return result;
        }
        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged() {
            EventHandler handler = this.CanExecuteChanged;
            if (handler != null) {
                handler(this, new EventArgs());
            }
        }
        public void Execute(Object parameter) {
            if (parameter == null) {
                parameter = item;
            }
            // A parameter that is not a BindableApplicationBarMenuItem reaches the action as null.
            this.executeAction(parameter as BindableApplicationBarMenuItem);
        }
    }
}
