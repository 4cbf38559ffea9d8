/*
 * Binds a NotificationViewModel's text, colours and icon onto the pop-up's named XAML elements,
 * and runs its automatic dismissal. Every binding and event subscription is made in onActivated
 * and passed to the activation callback, so each is disposed on deactivation and rebuilt on the
 * next activation. A six-second idle timer, restarted by MouseEnter, runs doFadeOut and then
 * executes the view model's RequestClose. The close button runs that same command, and any MouseUp
 * on the control executes Clicked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ReactiveUI;
using System.Reactive.Linq;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using System.Reactive;

namespace CyraRa
{
    /// <summary>
    /// Interaction logic for NotificationView.xaml
    /// </summary>
    public partial class NotificationView : UserControl, IViewFor<NotificationViewModel>
    {

        public NotificationView()
        {
            InitializeComponent();
            // onActivated runs on every activation, and whatever it hands to d is disposed when
            // the view deactivates.
            this.WhenActivated(onActivated);
        }
        static public readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(NotificationViewModel), typeof(NotificationView), new PropertyMetadata(null));
        public NotificationViewModel ViewModel  {
            get { return (NotificationViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // The cast throws InvalidCastException for any object that is not a
            // NotificationViewModel, while null passes through.
            set { ViewModel = (NotificationViewModel)value; }
        }

        private void onActivated(Action<System.IDisposable> d)
        {
            d(this.OneWayBind(ViewModel, vm => vm.Title, v => v.Title.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Message, v => v.Message.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Initials, v => v.Initials.Text));
            d(this.OneWayBind(ViewModel, vm => vm.InitialsVisibility, v => v.Initials.Visibility));
            d(this.OneWayBind(ViewModel, vm => vm.ContentBackground, v => v.Content.Background));
            d(this.OneWayBind(ViewModel, vm => vm.ContentBorder, v => v.Content.BorderBrush));
            d(this.OneWayBind(ViewModel, vm => vm.HeaderBackground, v => v.Header.Background));
            // A single Foreground brush colours the title, the message, the initials and the close
            // glyph.
            d(this.OneWayBind(ViewModel, vm => vm.Foreground, v => v.Title.Foreground));
            d(this.OneWayBind(ViewModel, vm => vm.Foreground, v => v.Message.Foreground));
            d(this.OneWayBind(ViewModel, vm => vm.Foreground, v => v.Initials.Foreground));
            d(this.OneWayBind(ViewModel, vm => vm.Foreground, v => v.RequestClose.Foreground));
            // Null IconUri values are dropped, so LoadedIcon keeps its earlier source. The
            // initials, which the view model makes visible when there is no icon, show in its
            // place.
            d(this
                .WhenAnyValue(x => x.ViewModel.IconUri)
                .Where(x => x != null)
                .Select(x => {
                    var bmpImg = new BitmapImage();
                    bmpImg.BeginInit();
                    // UriSource has to be set between BeginInit and EndInit, and EndInit starts
                    // loading the image from that URI.
                    bmpImg.UriSource = x;
                    bmpImg.EndInit();
                    return bmpImg;
                 })
                .BindTo(this, x => x.LoadedIcon.Source)
            );
            // Observable.Return opens the six-second Throttle window as soon as the view
            // activates, and each MouseEnter restarts it. The fade runs only after six seconds
            // with no new event: shown at 0 s and entered at 4 s, it fades at 10 s. A pointer
            // resting inside raises no further MouseEnter, so it does not hold the pop-up open.
            d(Observable
                .Merge(
                    Observable.Return(true),
                    Observable.FromEventPattern<System.Windows.Input.MouseEventHandler, MouseEventArgs>(x => this.MouseEnter += x, x => this.MouseEnter -= x).Select(_ => true)
                )
                .Throttle(TimeSpan.FromSeconds(6), RxApp.MainThreadScheduler)
                .SelectMany(_ => doFadeOut())
                .InvokeCommand(this, x => x.ViewModel.RequestClose));
            d(this.BindCommand(ViewModel,
                x => x.RequestClose,
                x => x.RequestClose));
            d(Observable
                .FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(x => this.MouseUp += x, x => this.MouseUp -= x)
                .InvokeCommand(this, x => x.ViewModel.Clicked));
        }
        private IObservable<Unit> doFadeOut()
        {
            // AsyncSubject keeps its single value, so a subscriber that arrives after the
            // animation has ended still receives it.
            AsyncSubject<Unit> ret = new AsyncSubject<Unit>();
            // Opacity goes from 1 to 0 over 250 ms, and HoldEnd keeps it at 0 once the animation
            // finishes.
            var fade = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(250), FillBehavior.HoldEnd);
            fade.Completed += (o, e) =>
            {
                ret.OnNext(Unit.Default);
                ret.OnCompleted();
            };
            this.BeginAnimation(UIElement.OpacityProperty, fade, HandoffBehavior.Compose);
            return ret;
        }
    }
}
