/*
 * Stand-in for ReactiveUI 6's ReactiveCommand: a command that can always execute and yields each
 * Execute's parameter to its subscribers.
 */
using System;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace ReactiveUI
{
    public class ReactiveCommand<T> : ICommand, IObservable<T>
    {
        readonly Subject<T> executed = new Subject<T>();

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            executed.OnNext((T)parameter);
        }

        public IDisposable Subscribe(IObserver<T> observer) => executed.Subscribe(observer);
    }

    public static class ReactiveCommand
    {
        public static ReactiveCommand<object> Create() => new ReactiveCommand<object>();
    }
}
