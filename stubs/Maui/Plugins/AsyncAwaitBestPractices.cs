// Stand-in for AsyncAwaitBestPractices: SafeFireAndForget and WeakEventManager<T>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        public static async void SafeFireAndForget(this Task task, Action<Exception> onException = null, bool continueOnCapturedContext = false)
        {
            try { await task.ConfigureAwait(continueOnCapturedContext); }
            catch (Exception e) { onException?.Invoke(e); }
        }
    }

    public class WeakEventManager<TEventArgs>
    {
        readonly Dictionary<string, List<(WeakReference Target, MethodInfo Method)>> _handlers = new();

        public void AddEventHandler(EventHandler<TEventArgs> handler, [CallerMemberName] string eventName = "")
        {
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventName, out var list)) _handlers[eventName] = list = new();
                list.Add((handler.Target == null ? null : new WeakReference(handler.Target), handler.Method));
            }
        }

        public void RemoveEventHandler(EventHandler<TEventArgs> handler, [CallerMemberName] string eventName = "")
        {
            lock (_handlers)
                if (_handlers.TryGetValue(eventName, out var list))
                {
                    var i = list.FindIndex(h => h.Method == handler.Method && h.Target?.Target == handler.Target);
                    if (i >= 0) list.RemoveAt(i);
                }
        }

        public void RaiseEvent(object sender, TEventArgs eventArgs, string eventName)
        {
            List<(WeakReference Target, MethodInfo Method)> list;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventName, out list)) return;
                list.RemoveAll(h => h.Target != null && !h.Target.IsAlive);
                list = list.ToList();
            }
            foreach (var (target, method) in list)
            {
                var t = target?.Target;
                if (target == null || t != null) method.Invoke(t, new[] { sender, eventArgs });
            }
        }
    }
}
