// Stand-in for Microsoft.Maui.Dispatching and MainThread: one UI thread that runs queued work in order, and timers on it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Maui.Dispatching
{
    public interface IDispatcher
    {
        bool IsDispatchRequired { get; }
        bool Dispatch(Action action);
        void StartTimer(TimeSpan interval, Func<bool> callback);
    }

    public sealed class Dispatcher : SynchronizationContext, IDispatcher
    {
        public static readonly Dispatcher Main = new Dispatcher();
        readonly BlockingCollection<Action> _queue = new();
        readonly Thread _thread;
        int _busy;

        Dispatcher()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "Main" };
            _thread.Start();
        }

        public static IDispatcher GetForCurrentThread() => Main;

        public int Pending => _queue.Count + Volatile.Read(ref _busy);

        public bool IsDispatchRequired => Thread.CurrentThread != _thread;

        int _asyncOps;
        public override void OperationStarted() => Interlocked.Increment(ref _asyncOps);
        public override void OperationCompleted()
        {
            var n = Interlocked.Decrement(ref _asyncOps);
            if (n < Volatile.Read(ref _waiting)) Volatile.Write(ref _waiting, n);
        }

        // The async work in flight when a page opens waits for the user on that page (as it does under an alert or popup), until a page closes.
        int _waiting;
        public void PageOpened() => Dispatch(() => Volatile.Write(ref _waiting, Volatile.Read(ref _asyncOps)));
        public void PageClosed() => Volatile.Write(ref _waiting, 0);

        public bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (Pending == 0 && (Volatile.Read(ref _asyncOps) <= Volatile.Read(ref _waiting) || Microsoft.Maui.StandIn.Alert.Open.Count > 0 || Mopups.Services.MopupService.Instance.PopupStack.Count > 0)) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _busy);
                try { action(); }
                catch (Exception e)
                {
                    if (UnhandledException != null) UnhandledException(e);
                    else Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                }
                finally { Interlocked.Decrement(ref _busy); }
            }
        }

        public static event Action<Exception> UnhandledException;

        public bool Dispatch(Action action) { _queue.Add(action); return true; }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state)).Wait();

        public override SynchronizationContext CreateCopy() => this;

        public Task Run(Action action) => Run(() => { action(); return true; });

        public Task<T> Run<T>(Func<T> func)
        {
            if (!IsDispatchRequired) return Task.FromResult(func());
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Dispatch(() => { try { tcs.SetResult(func()); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }

        public Task<T> Run<T>(Func<Task<T>> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Start()
            {
                try { func().ContinueWith(t => { if (t.IsFaulted) tcs.SetException(t.Exception.InnerExceptions); else if (t.IsCanceled) tcs.SetCanceled(); else tcs.SetResult(t.Result); }, TaskContinuationOptions.ExecuteSynchronously); }
                catch (Exception e) { tcs.SetException(e); }
            }
            if (IsDispatchRequired) Dispatch(Start); else Start();
            return tcs.Task;
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Dispatch(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    using Microsoft.Maui.Dispatching;

    public static class MainThread
    {
        public static bool IsMainThread => !Dispatcher.Main.IsDispatchRequired;

        public static void BeginInvokeOnMainThread(Action action) => Dispatcher.Main.Dispatch(action);

        public static Task InvokeOnMainThreadAsync(Action action) => Dispatcher.Main.Run(action);

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Dispatcher.Main.Run(func);

        public static Task InvokeOnMainThreadAsync(Func<Task> func) => Dispatcher.Main.Run(async () => { await func(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> func) => Dispatcher.Main.Run(func);
    }
}
