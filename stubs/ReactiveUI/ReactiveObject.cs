/*
 * Stand-in for ReactiveUI 6's ReactiveObject and ObservableAsPropertyHelper: a view model base
 * that raises PropertyChanged, and a helper that keeps a property at the newest value of an
 * observable and raises PropertyChanged for it on the view model.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ReactiveUI
{
    public class ReactiveObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ObservableAsPropertyHelper<T>
    {
        public T Value { get; private set; }

        internal ObservableAsPropertyHelper(IObservable<T> source, T initialValue, Action onChanged)
        {
            Value = initialValue;
            source.Subscribe(x => {
                Value = x;
                onChanged();
            });
        }
    }

    public static class ObservableAsPropertyMixin
    {
        public static ObservableAsPropertyHelper<TRet> ToProperty<TObj, TRet>(this IObservable<TRet> This,
            TObj source, Expression<Func<TObj, TRet>> property, TRet initialValue = default(TRet))
            where TObj : ReactiveObject
        {
            var propertyName = ((MemberExpression)property.Body).Member.Name;
            return new ObservableAsPropertyHelper<TRet>(This, initialValue,
                () => source.RaisePropertyChanged(propertyName));
        }
    }
}
