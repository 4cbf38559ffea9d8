using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Akavache;
using ReactiveUI;
using Splat;

namespace CyraRa
{
    internal static class NamedPipeServerStreamExtensions
    {
        public static Task WaitForConnectionAsync(this NamedPipeServerStream This, CancellationToken cancellationToken)
        {
            // A token already cancelled yields a cancelled task without starting any wait.
            if (cancellationToken.IsCancellationRequested) {
                var tcs = new TaskCompletionSource<bool>();
                tcs.SetCanceled();
                return tcs.Task;
            }
            else {
                // The blocking WaitForConnection runs on a pool thread; the token only stops the
                // task from starting, it does not abort a wait already in progress.
                return Task.Factory.StartNew(
                    s => ((NamedPipeServerStream)s).WaitForConnection(),
                    This, cancellationToken, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
            }
        }
    }

    [DataContract]
    internal class PipeRequest
    {
        [DataMember]
        public HTML5Notification Notification { get; set; }
        [DataMember]
        public string ResponsePipe { get; set; }
        [DataMember]
        public int PidToActivate { get; set; }
    }

    public class App : Application
    {
        public NotificationListViewModel ViewModel { get; protected set; }

        readonly string namedPipeIdentifier;
        readonly int parentProcessPid;

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        public App()
        {
            BlobCache.ApplicationName = "Slack";
            // The pipe name includes the assembly version, so copies of different versions never
            // talk to each other.
            namedPipeIdentifier = string.Format("CyraRa-{0}",
                Assembly.GetExecutingAssembly().GetName().Version);

            Locator.CurrentMutable.Register(() => new NotificationView(),
                typeof (IViewFor<NotificationViewModel>));
            Locator.CurrentMutable.RegisterConstant(new DependencyObjectObservableForProperty(),
                typeof (ICreatesObservableForProperty));

            // Every copy first tries to act as a client; only when that fails does it become the
            // first copy and host the pipe server.
            this.Startup += (o, e) => {
                try {
                    writeToPipeAndExit();
                } catch (Exception ex) {
                    // Only a failed connect (timeout or IO error) means no first copy is
                    // listening; anything else is rethrown rather than starting a second server.
                    if (!(ex is TimeoutException) && !(ex is IOException)) {
                        // Unexpected exception
                        throw;
                    }

                    // We're the only/first instance of the application, i.e. we've failed to
                    // connect to the pipe, so let's create the pipe server we'll use.
                    //
                    // Or someone decided to close us.
                    createPipeServer();
                }
            };

            parentProcessPid = NativeMethods.GetParentProcessId();
        }

        void writeToPipeAndExit()
        {
            string responseString = null;

            // We put a timeout here to prevent against very unlikely, but theoretically possible
            // race conditions caused by multiple XMLHttpRequests. For example, when custom notification
            // sounds are enabled, two named pipe clients in different processes could start calling
            // Connect at the same time, causing the server to randomly connect one of them.
            var pipeWriter = new NamedPipeClientStream(".", namedPipeIdentifier, PipeDirection.Out);
            pipeWriter.Connect(750 /*ms*/);

            // Reads all of standard input, so this blocks until the caller closes its end.
            var content = Console.In.ReadToEnd();
            // Empty input still connected to the server, but sends nothing; the caller just gets a
            // not-shown answer.
            if (String.IsNullOrWhiteSpace(content)) {
                // Okay don't show any more notifications ever
                responseString = JsonConvert.SerializeObject(
                    new { didClickOnClose = false, afterShow = false });
            } else {
                // NB: Don't even ask why we need to convert from Unicode -> ASCII, but Chrome
                // just gets the encoding wrong and outputs garbage Unicode.
                var contentAsString = Encoding.UTF8.GetString(
                    Console.InputEncoding.GetBytes(content));

                var notification = JsonConvert.DeserializeObject<HTML5Notification>(
                    contentAsString);

                // The reply pipe name starts with the shared identifier plus a fresh GUID, so
                // concurrent later copies each get their own pipe and cannot read each other's
                // answers.
                var waitingPipeKey = namedPipeIdentifier + Guid.NewGuid().ToString();
                // The reply server is created before the request is written, so the pipe already
                // exists when the first copy tries to connect to it with its 750ms timeout.
                var readerPipe = new NamedPipeServerStream(waitingPipeKey, PipeDirection.In);

                var writeObject = new PipeRequest {
                    Notification = notification,
                    ResponsePipe = waitingPipeKey,
                    PidToActivate = NativeMethods.GetParentProcessId()
                };

                var buffer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(writeObject));
                pipeWriter.Write(buffer, 0, buffer.Count());
                pipeWriter.Flush();
                pipeWriter.Close();

                var cts = new CancellationTokenSource();
                cts.CancelAfter(10000);  // Wait 10s before giving up

                var connected = true;
                try {
                    // The request was already sent and closed, so if the first copy never connects
                    // back within 10s (Wait stops on the token with an OperationCanceledException,
                    // as the wait for the connection itself cannot be aborted), we answer as if
                    // nothing was shown rather than hang.
                    readerPipe.WaitForConnectionAsync(cts.Token).Wait(cts.Token);
                } catch (Exception) {
                    responseString = JsonConvert.SerializeObject(
                        new { didClickOnClose = false, afterShow = false });
                    connected = false;
                }

                if (connected) {
                    var streamReader = new StreamReader(readerPipe, Encoding.UTF8);

                    responseString = streamReader.ReadToEnd();
                }
            }

            Console.WriteLine(responseString);

            // This copy only relays one notification, so it exits here instead of running the WPF
            // message loop.
            Environment.Exit(0);
        }

        void createPipeServer()
        {
            ViewModel = new NotificationListViewModel();

            // Create a window for the application
            MainWindow = new NotificationListView() { ViewModel = ViewModel };
            MainWindow.Show();

            // Create a way to shut down this main process
            var cts = new CancellationTokenSource();
            // Cancelling the token stops the loop from starting another wait once the current
            // connection attempt ends.
            ViewModel.ShouldQuit.Subscribe(_ => {
                cts.Cancel();
                Shutdown(0);
            });

            // Run pipe server on its own thread, in a loop
            Task.Run(() => {
                // The first time around, see if there's a test notification to be displayed.
                var json = Console.In.ReadToEnd();
                if (!String.IsNullOrWhiteSpace(json)) {
                    RxApp.MainThreadScheduler.Schedule(() => {
                        ViewModel.ShowNotification(json)
                            .SelectMany(x => x.Result)
                            .Subscribe(didntClickClose => {
                                // Only a click other than close brings the parent process's window
                                // forward.
                                if (didntClickClose) WindowHelpers.ActivateWindowForProcess(parentProcessPid);
                                Console.Out.WriteLine(JsonConvert.SerializeObject(
                                    new { didClickOnClose = didntClickClose, afterShow = true }));
                            });
                    });
                }

                // A new server stream is made per request because each one serves a single client
                // and is disposed after reading.
                while (!cts.Token.IsCancellationRequested) {
                    // Spin while waiting for a notification to arrive via the named pipe
                    using (var readerPipe = new NamedPipeServerStream(namedPipeIdentifier, PipeDirection.In))
                    using (var reader = new StreamReader(readerPipe, Encoding.UTF8)) {
                        try {
                            readerPipe.WaitForConnectionAsync(cts.Token).Wait();
                        } catch (Exception) {
                            // A failed or cancelled wait skips to the loop test, which ends the
                            // loop once cancellation was requested.
                            continue;
                        }

                        var content = reader.ReadToEnd();

                        // Convert back into an HTML5 Notification, then show the notification on
                        // the UI thread.
                        var request = JsonConvert.DeserializeObject<PipeRequest>(content);
                        // Returns at once after scheduling, so the loop can accept the next
                        // request while this notification is still open. A copy with empty input
                        // sends nothing, which reads as null and shows nothing.
                        if (request != null) showNotificationAndWriteResponse(request);

                        readerPipe.Close();
                    }
                }
            });
        }

        void showNotificationAndWriteResponse(PipeRequest request)
        {
            // The notification is created on the UI thread because the view model drives WPF
            // windows.
            Observable.Return(request.Notification, RxApp.MainThreadScheduler)
                .SelectMany(x => ViewModel.ShowNotification(x))
                .SelectMany(x => x.Result)
                .Subscribe(didntClickClose => {
                    // Activates the window of the process that sent the request, not this copy's
                    // parent.
                    if (didntClickClose) WindowHelpers.ActivateWindowForProcess(request.PidToActivate);

                    // Ack back to the original caller that we're done
                    using (var pipeWriter = new NamedPipeClientStream(".", request.ResponsePipe,
                               PipeDirection.Out)) {
                        // If the requester has already given up after its 10s wait, this connect
                        // times out and there is nobody left to answer.
                        try {
                            pipeWriter.Connect(750 /*ms*/);
                        } catch (TimeoutException) {
                            return;
                        }

                        var responseBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(
                            new { didClickOnClose = didntClickClose, afterShow = true }));
                        pipeWriter.Write(responseBytes, 0, responseBytes.Length);
                        pipeWriter.Flush();

                        pipeWriter.Close();
                    }
                });
        }
    }
}
