/*
 * Shows notifications in a WPF window that runs on a dedicated STA thread, and brings another
 * process's main window forward when a notification is clicked. The first instance starts that
 * thread and one Application that all instances share, which keeps running when their windows
 * close, while later instances create their windows on its dispatcher once it exists. The
 * initialized task completes once this instance's window is shown, and ShowNotification and
 * Dispose wait for it before touching the window. Dispose closes only this instance's window.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace CyraRa
{
    public class Win7Notifier : IDisposable, INotifier
    {
        private NotificationListView window;
        /// <summary>
        /// Shared by all instances; the first constructor, the one that sets started, starts the UI
        /// thread that creates it.
        /// </summary>
        private static System.Windows.Application app = null;
        private static Thread mainThread;
        private static int started;
        /// <summary>
        /// Completes once app is assigned, so later constructors wait for it instead of reading null.
        /// </summary>
        private static readonly TaskCompletionSource<bool> appCreated = new TaskCompletionSource<bool>();
        /// <summary>
        /// Completes after window is assigned, so calls that arrive before the dispatcher has run
        /// the setup wait instead of using a null window.
        /// </summary>
        private Task initialized;

        private IDisposable disp = Disposable.Empty;

        public Win7Notifier()
        {
            var tcs = new TaskCompletionSource<bool>();
            initialized = tcs.Task;
            // The first time, we need to run the main window
            if (Interlocked.Exchange(ref started, 1) == 0)
            {
                mainThread = new Thread(() =>
                {
                    window = new NotificationListView();
                    app = new System.Windows.Application();
                    // Closing every window must not end the application, as it cannot be created
                    // again for the notifiers that follow.
                    app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    app.MainWindow = window;
                    appCreated.SetResult(true);

                    disp = Disposable.Create(() => app.Dispatcher.Invoke(() => window.Close()));

                    // Show is queued instead of called directly, because the dispatcher only
                    // processes it once app.Run below starts the message loop, which blocks until
                    // the application shuts down.
                    app.Dispatcher.InvokeAsync(() => { window.Show(); tcs.SetResult(true); });
                    app.Run();

                });
                // WPF windows require a single-threaded apartment thread.
                mainThread.SetApartmentState(ApartmentState.STA);
                mainThread.Start();

            }
            else
            {
                appCreated.Task.ContinueWith(_ => app.Dispatcher.InvokeAsync(() =>
                {
                    window = new NotificationListView();
                    disp = Disposable.Create(() => app.Dispatcher.Invoke(() => window.Close()));
                    window.Show();
                    tcs.SetResult(true);
                }));
            }
        }

        public async Task<bool> ShowNotification(string json)
        {
            await initialized;

            // The view model is called on the UI thread because the window and its view model
            // belong to that thread.
            var obs = await app.Dispatcher.InvokeAsync(() => {

                return window.ViewModel.ShowNotification(json);
            });

            // Flattens each emitted item's Result into one stream of boolean click outcomes.
            var clickResults = obs.SelectMany(x => x.Result);

            // Each outcome passes through ActivateWindowIfNecessary, and ToTask completes with the
            // last value once the stream ends.
            return await clickResults.Do(wasClicked => ActivateWindowIfNecessary(wasClicked)).ToTask();
        }

        /// <summary>
        /// Both clearing calls do nothing and report completion immediately.
        /// </summary>
        public Task ClearNotificationsForTeam(string team) => Task.FromResult<bool>(true);
        public Task ClearNotificationsForChannel(string channel) => Task.FromResult<bool>(true);

        /// <summary>
        /// Cleans up any notification windows which may still be active.
        /// </summary>
        public void Dispose()
        {
            initialized.ContinueWith(_ => disp.Dispose(), TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Optionally sends the application to the foreground, if the notification has
        /// been clicked.
        /// </summary>
        /// <param name="wasClicked">If true, the notification was clicked, and the main application
        /// window should be brought to the foreground.</param>
        private void ActivateWindowIfNecessary(bool wasClicked)
        {
            if (!wasClicked) return;
            // Uses the id returned by NativeMethods.GetParentProcessId, and nothing further
            // happens if that process has no main window.
            WindowHelpers.ActivateWindowForProcess(NativeMethods.GetParentProcessId());
        }
    }
}
