/*
 * Stand-in for ReactiveUI 6's RxApp: the scheduler of the WPF UI thread. The dispatcher is looked
 * up at each read, so that a pool thread gets the running application's dispatcher, and a UI
 * thread whose Application does not exist yet gets its own.
 */
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Threading;

namespace ReactiveUI
{
    public static class RxApp
    {
        public static IScheduler MainThreadScheduler => new DispatcherScheduler(
            Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher);
    }
}
