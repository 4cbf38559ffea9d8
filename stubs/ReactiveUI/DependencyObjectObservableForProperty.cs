/*
 * Stand-in for ReactiveUI 6's property observation services. A service registered in Splat's
 * Locator as ICreatesObservableForProperty says how well it can observe a property of a type, and
 * yields each time that property changes. DependencyObjectObservableForProperty observes a
 * DependencyProperty, found through the type's static field named after it.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;

namespace ReactiveUI
{
    public interface ICreatesObservableForProperty
    {
        /// <summary>
        /// 0 when the property can't be observed; the service with the highest number is used.
        /// </summary>
        int GetAffinityForObject(Type type, string propertyName);
        IObservable<Unit> GetNotificationForProperty(object sender, string propertyName);
    }

    public class DependencyObjectObservableForProperty : ICreatesObservableForProperty
    {
        public int GetAffinityForObject(Type type, string propertyName)
        {
            return typeof(DependencyObject).IsAssignableFrom(type) && dependencyProperty(type, propertyName) != null ? 4 : 0;
        }

        public IObservable<Unit> GetNotificationForProperty(object sender, string propertyName)
        {
            var type = sender.GetType();
            var descriptor = DependencyPropertyDescriptor.FromProperty(dependencyProperty(type, propertyName), type);
            return Observable.Create<Unit>(observer => {
                EventHandler handler = (o, e) => observer.OnNext(Unit.Default);
                descriptor.AddValueChanged(sender, handler);
                return () => descriptor.RemoveValueChanged(sender, handler);
            });
        }

        static DependencyProperty dependencyProperty(Type type, string propertyName)
        {
            var field = type.GetField(propertyName + "Property",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field?.GetValue(null) as DependencyProperty;
        }
    }
}
