/*
 * Converts one NotificationModel into display strings and brushes at construction. It also exposes
 * two commands, and whichever runs first decides the notification's outcome. The properties have
 * protected setters and raise no change notifications, so views only ever see the values set here.
 * Result yields false when RequestClose runs first and true when Clicked runs first, then
 * completes.
 */
using System;
using System.Linq;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Media;

namespace CyraRa
{
    public class NotificationViewModel : ReactiveObject
    {
        public string Title
        {
            get;
            protected set;
        }
        public string Message
        {
            get;
            protected set;
        }
        public string Initials
        {
            get;
            protected set;
        }
        public System.Windows.Visibility InitialsVisibility
        {
            get;
            protected set;
        }
        public System.Uri IconUri
        {
            get;
            protected set;
        }
        public System.Windows.Media.Brush ContentBackground
        {
            get;
            protected set;
        }
        public System.Windows.Media.Brush ContentBorder
        {
            get;
            protected set;
        }
        public System.Windows.Media.Brush HeaderBackground
        {
            get;
            protected set;
        }
        public System.Windows.Media.Brush Foreground
        {
            get;
            protected set;
        }
        public ScreenCorner ScreenCorner
        {
            get;
            protected set;
        }
        public DisplayChoice DisplayChoice
        {
            get;
            protected set;
        }
        public ReactiveCommand<object> RequestClose
        {
            get;
            protected set;
        }
        public ReactiveCommand<object> Clicked
        {
            get;
            protected set;
        }
        public IObservable<bool> Result
        {
            get;
            protected set;
        }

        public NotificationViewModel(NotificationModel model)
        {
            Title = model.Title;
            Message = model.Body;
            Initials = model.Initials;
            // Initials are shown only when there is no icon URI; otherwise the image loaded by the
            // view covers that space.
            InitialsVisibility = (model.IconUri == null) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            IconUri = model.IconUri;
            // Each colour string is parsed by BrushConverter, and a string it cannot parse throws
            // here, so the view model is never built.
            ContentBackground = (Brush)new BrushConverter().ConvertFrom(model.ColumnBackground);
            HeaderBackground = (Brush)new BrushConverter().ConvertFrom(model.MenuBackground);
            Foreground = (Brush)new BrushConverter().ConvertFrom(model.TextColor);
            System.Windows.Media.Color columnColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(model.ColumnBackground);
            // The border is not read from the model: it is the column background colour passed
            // through HsvColorUtility.Lighten with 0.33.
            ContentBorder = new System.Windows.Media.SolidColorBrush(HsvColorUtility.Lighten(columnColor, 0.33));
            ScreenCorner = model.ScreenCorner;
            DisplayChoice = model.DisplayChoice;
            RequestClose = ReactiveCommand.Create();
            Clicked = ReactiveCommand.Create();

            // Take(1) keeps only the first execution, so a click followed by a close still gives
            // true. PublishLast, connected at once, records that outcome before anyone subscribes
            // and replays it to every later subscriber. NotificationListViewModel relies on this
            // replay when it resubscribes after each list change.
            var result = Observable
                .Merge(
                    RequestClose.Select(_ => false),
                    Clicked.Select(_ => true)
                )
                .Take(1)
                .PublishLast();
            result.Connect();
            Result = result;
        }

        public static IObservable<NotificationViewModel> Create(NotificationModel model)
        {
            // The view model is built when Create is called, not on subscription, and the
            // observable simply replays it.
            return Observable.Return(new NotificationViewModel(model));
        }
    }
}
