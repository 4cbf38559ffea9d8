/*
 * Keeps the list of pop-ups currently on screen, never more than five. ShowNotification pushes a
 * model and a reply subject onto the notifications subject. The constructor's pipeline then builds
 * a NotificationViewModel, completes the reply with it and appends it to VisibleNotifications. A
 * second pipeline removes each item once its Result yields, and ScreenCorner and DisplayChoice
 * follow the most recently added item.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace CyraRa
{
    public class NotificationListViewModel : ReactiveObject
    {
        public ReactiveList<NotificationViewModel> VisibleNotifications
        {
            get; protected set;
        }

        public ScreenCorner ScreenCorner => screenCorner.Value;
        private ObservableAsPropertyHelper<ScreenCorner> screenCorner;

        public DisplayChoice DisplayChoice => displayChoice.Value;
        private ObservableAsPropertyHelper<DisplayChoice> displayChoice;

        /// <summary>
        /// Yields when a removal leaves no notification visible.
        /// </summary>
        public IObservable<Unit> ShouldQuit
        {
            get; protected set;
        }

        //*** CREATION / DESTRUCTION ***
        public NotificationListViewModel()
        {
            VisibleNotifications = new ReactiveList<NotificationViewModel>();
            // If we show a new notification when we're at our max, we'll close the first one (to make room)
            notifications
                .SelectMany(x =>
                    NotificationViewModel.Create(x.Item1)
                    .Do(x.Item2)
                )
                .Subscribe(x =>
                {
                    // With five already shown, the oldest one gets RequestClose. Its Result then
                    // yields false, and the removal pipeline below takes it out, so the list stays
                    // at five.
                    if (VisibleNotifications.Count >= 5)
                        VisibleNotifications[0].RequestClose.Execute(null);
                    VisibleNotifications.Add(x);
                });

            VisibleNotifications.Changed
                .Select(_ => VisibleNotifications.Select(x => x.Result.Select(y => Tuple.Create(x, y))).Merge())
                .Switch()
                .Publish()
                .RefCount()
                .Subscribe(x =>
                {
                    VisibleNotifications.Remove(x.Item1);
                });
            ShouldQuit = VisibleNotifications.Changed
                .Where(x => x.Action == NotifyCollectionChangedAction.Remove && VisibleNotifications.Count == 0)
                .Select(_ => Unit.Default);



            screenCorner = VisibleNotifications.ItemsAdded
                .Select(vm => vm.ScreenCorner)
                .DistinctUntilChanged()
                .ToProperty(this, x => x.ScreenCorner, initialValue: ScreenCorner.BottomRight);
            displayChoice = VisibleNotifications.ItemsAdded
                .Select(vm => vm.DisplayChoice)
                .DistinctUntilChanged()
                .ToProperty(this, x => x.DisplayChoice, initialValue: DisplayChoice.SameAsApp);
        }

        //*** PUBLIC MEMBERS ***
        public IObservable<NotificationViewModel> ShowNotification(string json)
        {
            NotificationModel model = new NotificationModel(json);
            return ShowNotification(model);
        }
        public IObservable<NotificationViewModel> ShowNotification(HTML5Notification dto)
        {
            NotificationModel model = new NotificationModel(dto);
            return ShowNotification(model);
        }
        public IObservable<NotificationViewModel> ShowNotification(NotificationModel model)
        {
            // AsyncSubject lets the caller subscribe after the view model has been delivered and
            // still receive it.
            AsyncSubject<NotificationViewModel> ret = new AsyncSubject<NotificationViewModel>();
            notifications.OnNext(Tuple.Create(model, ret));
            return ret;
        }

        //*** PRIVATE MEMBERS ***
        private readonly Subject<Tuple<NotificationModel, AsyncSubject<NotificationViewModel>>> notifications = new Subject<Tuple<NotificationModel, AsyncSubject<NotificationViewModel>>>();
    }
}
