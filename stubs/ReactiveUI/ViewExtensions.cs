/*
 * Stand-in for the view extensions of ReactiveUI 6 that the views call: activation, one-way
 * binding of view model properties, property observation, BindTo, InvokeCommand and BindCommand.
 * A property chain such as x => x.ViewModel.IconUri is followed step by step: a step on an
 * INotifyPropertyChanged object is observed through PropertyChanged, a step on another object
 * through the best ICreatesObservableForProperty registered in Splat's Locator, and otherwise its
 * value is read once. While a step is null, the chain yields nothing. Values are set as they are.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Splat;

namespace ReactiveUI
{
    public static class ViewExtensions
    {
        static readonly MemberInfo viewModelMember = typeof(IViewFor).GetProperty("ViewModel");

        /// <summary>
        /// Runs block each time the view is loaded, and disposes what it handed over when the view
        /// is unloaded.
        /// </summary>
        public static void WhenActivated(this FrameworkElement view, Action<Action<IDisposable>> block)
        {
            var active = new SerialDisposable();
            view.Loaded += (o, e) => {
                var handedOver = new CompositeDisposable();
                active.Disposable = handedOver;
                block(handedOver.Add);
            };
            view.Unloaded += (o, e) => active.Disposable = Disposable.Empty;
        }

        /// <summary>
        /// Keeps the view's property at the value of vmProperty on the view's current ViewModel.
        /// </summary>
        public static IDisposable OneWayBind<TViewModel, TView, TVMProp, TVProp>(this TView view, TViewModel viewModel,
            Expression<Func<TViewModel, TVMProp>> vmProperty, Expression<Func<TView, TVProp>> viewProperty)
            where TView : IViewFor
        {
            var target = chainOf(viewProperty);
            return observe(view, onViewModel(vmProperty)).Subscribe(x => write(view, target, x));
        }

        public static IObservable<TRet> WhenAnyValue<TSender, TRet>(this TSender This,
            Expression<Func<TSender, TRet>> property)
        {
            return observe(This, chainOf(property)).Select(x => (TRet)x);
        }

        public static IDisposable BindTo<TValue, TTarget, TTValue>(this IObservable<TValue> This, TTarget target,
            Expression<Func<TTarget, TTValue>> property)
        {
            var chain = chainOf(property);
            return This.Subscribe(x => write(target, chain, x));
        }

        /// <summary>
        /// Executes, with each value as its parameter, the command that the chain gives at that
        /// moment, when it can execute.
        /// </summary>
        public static IDisposable InvokeCommand<T, TTarget>(this IObservable<T> This, TTarget target,
            Expression<Func<TTarget, ICommand>> commandProperty)
        {
            var chain = chainOf(commandProperty);
            return This.Subscribe(x => {
                var command = read(target, chain, chain.Length) as ICommand;
                if (command != null && command.CanExecute(x)) command.Execute(x);
            });
        }

        /// <summary>
        /// Sets the control's Command to the command on the view's current ViewModel.
        /// </summary>
        public static IDisposable BindCommand<TView, TViewModel, TProp, TControl>(this TView view, TViewModel viewModel,
            Expression<Func<TViewModel, TProp>> vmProperty, Expression<Func<TView, TControl>> controlProperty)
            where TView : IViewFor
            where TProp : ICommand
        {
            var target = chainOf(controlProperty).Concat(new MemberInfo[] { typeof(TControl).GetProperty("Command") }).ToArray();
            return observe(view, onViewModel(vmProperty)).Subscribe(x => write(view, target, x));
        }

        static MemberInfo[] onViewModel(LambdaExpression vmProperty)
        {
            return new[] { viewModelMember }.Concat(chainOf(vmProperty)).ToArray();
        }

        static MemberInfo[] chainOf(LambdaExpression expression)
        {
            var body = expression.Body;
            // A conversion to the parameter's type, such as a command read as ICommand.
            if (body is UnaryExpression conversion) body = conversion.Operand;

            var chain = Enumerable.Empty<MemberInfo>();
            for (var step = body as MemberExpression; step != null; step = step.Expression as MemberExpression) {
                chain = new[] { step.Member }.Concat(chain);
            }
            return chain.ToArray();
        }

        static IObservable<object> observe(object source, MemberInfo[] chain, int from = 0)
        {
            if (from == chain.Length) return Observable.Return(source);
            if (source == null) return Observable.Empty<object>();

            return changesOf(source, chain[from].Name)
                .StartWith(Unit.Default)
                .Select(_ => observe(read(source, chain[from]), chain, from + 1))
                .Switch();
        }

        static IObservable<Unit> changesOf(object source, string propertyName)
        {
            var notifying = source as INotifyPropertyChanged;
            if (notifying != null) {
                return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                        h => notifying.PropertyChanged += h, h => notifying.PropertyChanged -= h)
                    .Where(x => x.EventArgs.PropertyName == propertyName)
                    .Select(_ => Unit.Default);
            }

            var type = source.GetType();
            var service = Locator.Current.GetServices<ICreatesObservableForProperty>()
                .Where(x => x.GetAffinityForObject(type, propertyName) > 0)
                .OrderByDescending(x => x.GetAffinityForObject(type, propertyName))
                .FirstOrDefault();
            return service != null ? service.GetNotificationForProperty(source, propertyName) : Observable.Never<Unit>();
        }

        static object read(object source, MemberInfo member)
        {
            var property = member as PropertyInfo;
            return property != null ? property.GetValue(source) : ((FieldInfo)member).GetValue(source);
        }

        static object read(object source, MemberInfo[] chain, int count)
        {
            for (var i = 0; i < count && source != null; i++) source = read(source, chain[i]);
            return source;
        }

        static void write(object root, MemberInfo[] chain, object value)
        {
            var target = read(root, chain, chain.Length - 1);
            if (target == null) return;

            var member = chain[chain.Length - 1];
            var property = member as PropertyInfo;
            if (property != null) property.SetValue(target, value);
            else ((FieldInfo)member).SetValue(target, value);
        }
    }
}
