// Stand-in for Xamarin.Forms: Application, Device, the main-thread loop, timers, MessagingCenter, DependencyService.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;
        internal readonly List<Page> Modals = new List<Page>();
        internal bool Started;

        public Application()
        {
            current = this;
            Resources = new ResourceDictionary();
        }

        public static Application Current { get => current; set => current = value; }

        public ResourceDictionary Resources
        {
            get => resources;
            set { resources = value; value.Owner = this; mainPage?.RefreshResources(); }
        }

        internal override ResourceDictionary OwnResources => resources;

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value) return;
                var old = Started && Modals.Count == 0 ? mainPage : null;
                old?.SendDisappearing();
                if (mainPage != null) mainPage.Parent = null;
                mainPage = value;
                if (value != null) value.Parent = this;
                if (Started && Modals.Count == 0) value?.SendAppearing();
                OnPropertyChanged();
            }
        }

        public override IEnumerable<Element> LogicalChildren => mainPage == null ? Enumerable.Empty<Element>() : new Element[] { mainPage };

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        protected virtual void OnAppLinkRequestReceived(Uri uri) { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendStart()
        {
            OnStart();
            Started = true;
            (Modals.LastOrDefault() ?? MainPage)?.SendAppearing();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendSleep() => OnSleep();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendResume() => OnResume();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Application>(this);
    }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string UWP = "UWP";

        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;
        public static string RuntimePlatform { get; set; } = Android;
        public static IReadOnlyList<string> Flags { get; private set; } = new string[0];
        public static bool IsInvokeRequired => !MainLoop.IsMainThread;

        public static void SetFlags(IReadOnlyList<string> flags) => Flags = flags;

        public static void OpenUri(Uri uri) => DeviceHooks.OpenUri(uri);

        public static void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainLoop.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }

    public static class MessagingCenter
    {
        class Sub { public object Subscriber; public string Key; public object Source; public Action<object, object> Call; }
        static readonly List<Sub> subs = new List<Sub>();

        static string Key(string message, Type sender, Type args) => message + "|" + sender.FullName + "|" + args?.FullName;

        static void Add(object subscriber, string key, object source, Action<object, object> call)
        {
            lock (subs) subs.Add(new Sub { Subscriber = subscriber, Key = key, Source = source, Call = call });
        }

        static void Send(string key, object sender, object args)
        {
            List<Sub> list;
            lock (subs) list = subs.Where(s => s.Key == key && (s.Source == null || s.Source == sender)).ToList();
            foreach (var s in list) s.Call(sender, args);
        }

        static void Remove(object subscriber, string key)
        {
            lock (subs) subs.RemoveAll(s => s.Subscriber == subscriber && s.Key == key);
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, Key(message, typeof(TSender), null), source, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, Key(message, typeof(TSender), typeof(TArgs)), source, (s, a) => callback((TSender)s, (TArgs)a));

        public static void Send<TSender>(TSender sender, string message) where TSender : class => Send(Key(message, typeof(TSender), null), sender, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Send(Key(message, typeof(TSender), typeof(TArgs)), sender, args);

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(subscriber, Key(message, typeof(TSender), null));

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Remove(subscriber, Key(message, typeof(TSender), typeof(TArgs)));
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly List<Type> implementors = new List<Type>();
        static readonly Dictionary<Type, Type> explicitMap = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> globals = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        public static void Register<T>() where T : class { lock (implementors) implementors.Add(typeof(T)); }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T { lock (implementors) explicitMap[typeof(T)] = typeof(TImpl); }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            Type impl;
            lock (implementors)
            {
                impl = Find(typeof(T));
                if (impl == null)
                {
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => scanned.Add(a)))
                        foreach (var d in a.GetCustomAttributes<DependencyAttribute>()) implementors.Add(d.Implementor);
                    impl = Find(typeof(T));
                }
                if (impl == null) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl);
                if (!globals.TryGetValue(impl, out var o)) globals[impl] = o = Activator.CreateInstance(impl);
                return (T)o;
            }
        }

        static Type Find(Type t) => explicitMap.TryGetValue(t, out var i) ? i : implementors.FirstOrDefault(t.IsAssignableFrom);
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>The app's main thread: actions run one at a time, in order; awaits in them come back to it.</summary>
    public static class MainLoop
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;
        static int busy, asyncOps;
        static readonly object gate = new object();

        public static bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Raised (on the main thread) for an exception that escapes a posted action; printed when nobody listens.</summary>
        public static event Action<Exception> UnhandledException;

        class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) { if (IsMainThread) d(state); else InvokeAsync(() => { d(state); return 0; }).Wait(); }
            public override void OperationStarted() => Interlocked.Increment(ref asyncOps);
            public override void OperationCompleted() => Interlocked.Decrement(ref asyncOps);
            public override SynchronizationContext CreateCopy() => this;
        }

        static void Ensure()
        {
            lock (gate)
            {
                if (thread != null) return;
                thread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new Context());
                    foreach (var a in queue.GetConsumingEnumerable())
                    {
                        try { a(); }
                        catch (Exception e)
                        {
                            if (UnhandledException != null) UnhandledException(e);
                            else Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                        }
                        finally { Interlocked.Decrement(ref busy); }
                    }
                }) { IsBackground = true, Name = "Main thread" };
                thread.Start();
            }
        }

        public static void Post(Action action)
        {
            Ensure();
            Interlocked.Increment(ref busy);
            queue.Add(action);
        }

        public static Task<T> InvokeAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => { try { tcs.SetResult(func()); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }

        public static Task InvokeAsync(Func<Task> func) => InvokeAsync<Task>(func).Unwrap();

        /// <summary>Waits until no queued action or async void handler is running (one waiting on an alert counts as idle).</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (Volatile.Read(ref busy) == 0 && (Volatile.Read(ref asyncOps) == 0 || DeviceHooks.PendingAlerts.Count > 0)) return true;
                Thread.Sleep(10);
            }
            return false;
        }
    }

    /// <summary>What a device shows and answers: the page on top, pending alerts, opened addresses.</summary>
    public static class DeviceHooks
    {
        static readonly List<AlertArguments> alerts = new List<AlertArguments>();

        /// <summary>The screen's size in device units; pages are laid out to it when they appear.</summary>
        public static Size ScreenSize => Device.Idiom == TargetIdiom.Tablet ? new Size(768, 1024) : new Size(360, 640);

        /// <summary>The back button: the top modal page or the main page handles it, else the top modal page closes. False if nothing did.</summary>
        public static bool PressBack()
        {
            var app = Application.Current;
            if (app.Modals.Count > 0)
            {
                if (!app.Modals[app.Modals.Count - 1].SendBackButtonPressed()) app.MainPage.Navigation.PopModalAsync();
                return true;
            }
            return app.MainPage?.SendBackButtonPressed() == true;
        }

        public static Action<Uri> OpenUri = uri => Console.WriteLine("[open] " + uri);

        public static event Action<AlertArguments> AlertRaised;

        public static IReadOnlyList<AlertArguments> PendingAlerts { get { lock (alerts) return alerts.ToList(); } }

        internal static void Raise(AlertArguments a)
        {
            lock (alerts) alerts.Add(a);
            AlertRaised?.Invoke(a);
        }

        internal static void Done(AlertArguments a) { lock (alerts) alerts.Remove(a); }

        /// <summary>The page the user sees: the top modal page, else the main page, through navigation pages.</summary>
        public static Page TopPage
        {
            get
            {
                var app = Application.Current;
                if (app == null) return null;
                var p = app.Modals.Count > 0 ? app.Modals[app.Modals.Count - 1] : app.MainPage;
                while (p is NavigationPage n && n.CurrentPage != null) p = n.CurrentPage;
                return p;
            }
        }
    }

    public class AlertArguments
    {
        readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        public AlertArguments(string title, string message, string accept, string cancel) { Title = title; Message = message; Accept = accept; Cancel = cancel; }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public Task<bool> Result => tcs.Task;

        /// <summary>Answers the alert: true for the accept button, false for cancel.</summary>
        public void SetResult(bool result)
        {
            DeviceHooks.Done(this);
            tcs.TrySetResult(result);
        }
    }
}
