/*
 * Stand-in for ReactiveUI 6's ReactiveList: an ObservableCollection, so that WPF shows it and
 * follows its changes, that also yields every change on Changed and every added item on
 * ItemsAdded. Both yield after the collection's own event, outside its reentrancy block, so a
 * subscriber may change the list again.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    public class ReactiveList<T> : ObservableCollection<T>
    {
        readonly Subject<NotifyCollectionChangedEventArgs> changed = new Subject<NotifyCollectionChangedEventArgs>();
        readonly Subject<T> itemsAdded = new Subject<T>();

        public IObservable<NotifyCollectionChangedEventArgs> Changed => changed;
        public IObservable<T> ItemsAdded => itemsAdded;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (e.NewItems != null) {
                foreach (T item in e.NewItems) itemsAdded.OnNext(item);
            }
            changed.OnNext(e);
        }
    }
}
