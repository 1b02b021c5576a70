// Stand-in for a phone's screen and touch: prints the screen on top and runs typed commands, through an adapter for each UI framework.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace CustomerApp.Stubs
{
    public enum Role { Other, Page, Popup, Loading, Alert, Input, Picker, List, Item, Web }

    /// <summary>One element on the screen, as the adapter sees it; a layer (page, popup, loading, alert) is a node too.</summary>
    public sealed class Node
    {
        public Role Role;
        public string Kind, Name, Text, Hint;
        public bool Tappable, Disabled, PassThrough;
        public int Index;
        public object Element;
        public Node Parent;
        public readonly List<Node> Children = new List<Node>();

        public Node Add(Node child)
        {
            if (child != null) { child.Parent = this; Children.Add(child); }
            return this;
        }

        public IEnumerable<Node> Descendants => Children.SelectMany(c => new[] { c }.Concat(c.Descendants));
    }

    /// <summary>What a UI framework's stand-in offers the device. Everything but Invoke, IsIdle and Set is called on the app's main thread.</summary>
    public interface IDeviceAdapter : IDisposable
    {
        event Action<string> Said;
        T Invoke<T>(Func<T> func);
        bool IsIdle { get; }
        IList<Node> Layers();
        void Tap(Node node);
        void Type(Node input, string text);
        void Pick(Node picker, string choice);
        void Select(Node list, int index);
        /// <summary>Scrolls a list or scroll view to its end, as a swipe up does.</summary>
        void Scroll(Node node) => throw new DeviceException("this screen doesn't scroll");
        void Browse(Node web, string url);
        bool Answer(string button);
        bool Back();
        void Notify(IDictionary<string, string> data);
        void Open(string url);
        /// <summary>The app goes to the background and comes back (the home button, then its icon).</summary>
        void Resume();
        void Set(string key, string value);
    }

    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }

    /// <summary>Counts the app's web requests in flight, so that the screen is printed once their answers are in.</summary>
    public static class WebRequests
    {
        static int _count;

        static WebRequests() => ActivitySource.AddActivityListener(new ActivityListener
        {
            ShouldListenTo = s => s.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
            ActivityStarted = _ => Interlocked.Increment(ref _count),
            ActivityStopped = _ => Interlocked.Decrement(ref _count),
        });

        public static bool None => Volatile.Read(ref _count) == 0;
    }

    public sealed class TextDevice : IDisposable
    {
        readonly IDeviceAdapter adapter;
        readonly StringBuilder output = new StringBuilder();

        public TextDevice(IDeviceAdapter adapter)
        {
            this.adapter = adapter;
            adapter.Said += Say;
        }

        /// <summary>How long a command may leave the app busy before the screen is printed anyway.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(5);
        public bool Quit { get; private set; }

        void Say(string line) { lock (output) output.AppendLine(line); }

        /// <summary>Runs one command line and returns what was printed: phone lines, errors, then the screen.</summary>
        public string Run(string command)
        {
            var line = (command ?? "").Trim();
            var verb = First(line, out var rest);
            Try(() => Do(verb.ToLowerInvariant(), rest));
            if (!Quit)
            {
                Settle();
                Try(() => Say(Screen()));
            }
            lock (output) { var s = output.ToString(); output.Clear(); return s; }
        }

        void Try(Action action)
        {
            try { action(); }
            catch (DeviceException e) { Say("! " + e.Message); }
            catch (Exception e) { Say(Crash(e.GetBaseException())); }
        }

        /// <summary>One line for an exception that the app let escape.</summary>
        public static string Crash(Exception e) => "[crash] " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();

        /// <summary>Reads commands from standard input, one a line, and prints each screen on standard output.</summary>
        public void RunConsole()
        {
            Console.Write(Run("show"));
            string line;
            while (!Quit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                Console.Write(Run(line));
            }
        }

        static string First(string s, out string rest)
        {
            var i = s.IndexOf(' ');
            rest = i < 0 ? "" : s.Substring(i + 1).Trim();
            return i < 0 ? s : s.Substring(0, i);
        }

        void Do(string verb, string rest)
        {
            var key = First(rest, out var arg);
            switch (verb)
            {
                case "show": return;
                case "quit": Quit = true; return;
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(rest == "" ? 1 : double.Parse(rest, CultureInfo.InvariantCulture))); return;
                case "set": adapter.Set(key, arg); return;
                case "notify":
                    var data = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
                    adapter.Invoke(() => { adapter.Notify(data); return 0; });
                    return;
                case "open": adapter.Invoke(() => { adapter.Open(rest); return 0; }); return;
                case "resume": adapter.Invoke(() => { adapter.Resume(); return 0; }); return;
                case "answer":
                    if (!adapter.Invoke(() => adapter.Answer(rest))) throw new DeviceException("no open alert has a button \"" + rest + "\"");
                    return;
                case "back":
                    if (!adapter.Invoke(() => { Top(false); return adapter.Back(); })) Say("(nothing to go back to: the app would close)");
                    return;
                case "tap": adapter.Invoke(() => { Tap(rest); return 0; }); return;
                case "pull": adapter.Invoke(() => { adapter.Tap(Find(Top(false), rest == "" ? "RefreshView" : rest, null)); return 0; }); return;
                case "type": Act(key, Role.Input, n => adapter.Type(n, arg)); return;
                case "pick": Act(key, Role.Picker, n => adapter.Pick(n, arg)); return;
                case "select": Act(key, Role.List, n => adapter.Select(n, int.Parse(arg, CultureInfo.InvariantCulture))); return;
                case "scroll": Act(key, null, adapter.Scroll); return;
                case "browse":
                    adapter.Invoke(() =>
                    {
                        var web = Top(false).Descendants.FirstOrDefault(n => n.Role == Role.Web) ?? throw new DeviceException("no web view on the screen");
                        adapter.Browse(web, rest);
                        return 0;
                    });
                    return;
                case "web":
                    adapter.Invoke(() =>
                    {
                        var web = Top(false).Descendants.FirstOrDefault(n => n.Role == Role.Web) ?? throw new DeviceException("no web view on the screen");
                        var call = web.Element.GetType().GetMethod("InvokeAction") ?? throw new DeviceException("the web view takes no calls from its page");
                        call.Invoke(web.Element, rest.Split('|').Concat(new[] { "", "", "" }).Take(3).ToArray<object>());
                        return 0;
                    });
                    return;
                default:
                    throw new DeviceException("unknown command \"" + verb + "\"; commands: tap NAME|TEXT, pull [NAME], type NAME TEXT, pick NAME INDEX, select LIST INDEX, scroll LIST, "
                        + "answer BUTTON, back, browse URL, web ACTION|PARAM|PARAM, notify KEY=VALUE..., open URL, resume, set KEY VALUE, wait [SECONDS], show, quit");
            }
        }

        Node Top(bool alertOk)
        {
            var top = adapter.Layers().LastOrDefault() ?? throw new DeviceException("nothing on the screen");
            if (top.Role == Role.Alert && !alertOk) throw new DeviceException("an alert is open: answer it first");
            if (top.Role == Role.Loading) throw new DeviceException("the app is loading: wait");
            return top;
        }

        void Act(string key, Role? role, Action<Node> act) => adapter.Invoke(() =>
        {
            var n = FindThrough(Top(false), key, role).Node;
            if (n.Disabled) throw new DeviceException(key + " is disabled");
            act(n);
            return 0;
        });

        void Tap(string key)
        {
            var top = Top(true);
            if (top.Role == Role.Alert)
            {
                if (!adapter.Answer(key)) throw new DeviceException("the alert has no button \"" + key + "\"");
                return;
            }
            if (top.Role == Role.Popup && key == "outside") { adapter.Tap(top); return; }
            var (f, layer) = FindThrough(top, key, null, x => Target(x, null) != null);
            var n = Target(f, layer) ?? throw new DeviceException(key + " can't be tapped");
            if (n.Disabled) throw new DeviceException(key + " is disabled");
            adapter.Tap(n);
        }

        /// <summary>An element of the top layer, else of the layers under it while the ones above let touches through (a snackbar).</summary>
        (Node Node, Node Layer) FindThrough(Node top, string key, Role? role, Func<Node, bool> preferred = null)
        {
            var layers = adapter.Layers();
            for (var i = layers.Count - 1; ; i--)
            {
                var layer = i == layers.Count - 1 ? top : layers[i];
                try { return (Find(layer, key, role, preferred), layer); }
                catch (DeviceException) when (layer.PassThrough && i > 0) { }
            }
        }

        /// <summary>The element itself or its nearest ancestor in the layer that takes a tap.</summary>
        static Node Target(Node n, Node top)
        {
            for (; n != null && n != top; n = n.Parent) if (n.Tappable) return n;
            return null;
        }

        /// <summary>An element of a layer by name, else by its text, hint or kind, else by part of its text; at each step one that is preferred, if any.
        /// LIST[ROW]/KEY looks for KEY inside that row of the list; NAME/KEY inside the element of that x:Name; KEY[N] is the N-th (from 0) of the elements that match KEY.</summary>
        static Node Find(Node layer, string key, Role? role, Func<Node, bool> preferred = null)
        {
            var row = System.Text.RegularExpressions.Regex.Match(key, @"^(\S+)\[(\d+)\]/(.+)$");
            var part = System.Text.RegularExpressions.Regex.Match(key, @"^([^\s/\[]+)/(.+)$");
            if (row.Success)
            {
                var list = Find(layer, row.Groups[1].Value, Role.List);
                layer = list.Children.FirstOrDefault(n => n.Role == Role.Item && n.Index == int.Parse(row.Groups[2].Value))
                    ?? throw new DeviceException("no row " + row.Groups[2].Value + " in " + row.Groups[1].Value);
                key = row.Groups[3].Value;
            }
            else if (part.Success && layer.Descendants.FirstOrDefault(n => n.Name == part.Groups[1].Value) is { } named)
            {
                layer = named;
                key = part.Groups[2].Value;
            }
            var nth = System.Text.RegularExpressions.Regex.Match(key, @"^(.+)\[(\d+)\]$");
            var skip = nth.Success ? int.Parse(nth.Groups[2].Value) : 0;
            if (nth.Success) key = nth.Groups[1].Value;
            var all = layer.Descendants.Where(n => role == null || n.Role == role).OrderBy(n => preferred?.Invoke(n) == false).ToList();
            bool Is(string s) => string.Equals(s?.Trim(), key, StringComparison.OrdinalIgnoreCase);
            return new Func<Node, bool>[] { n => Is(n.Name), n => Is(n.Text), n => Is(n.Hint), n => Is(n.Kind), n => key != "" && n.Text?.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0 }
                .Select(f => all.Where(f).ToList()).FirstOrDefault(m => m.Count > 0)?.ElementAtOrDefault(skip)
                ?? throw new DeviceException("no " + (role == null ? "element" : role.ToString().ToLowerInvariant()) + " \"" + key + "\"" + (nth.Success ? "[" + skip + "]" : "") + " on the screen");
        }

        /// <summary>Lets the app's queued work run until it has been idle a little while, or the timeout.</summary>
        void Settle()
        {
            var end = DateTime.UtcNow + Timeout;
            for (var quiet = 0; quiet < 3; Thread.Sleep(20))
            {
                if (DateTime.UtcNow > end) { Say("(the app is still busy)"); return; }
                quiet = adapter.IsIdle ? quiet + 1 : 0;
            }
        }

        /// <summary>The screen as text: each layer, bottom to top, with its elements indented by depth.</summary>
        public string Screen() => adapter.Invoke(() =>
        {
            var sb = new StringBuilder();
            foreach (var layer in adapter.Layers())
            {
                var head = Line(layer);
                sb.Append("== ").Append(layer.Role.ToString().ToLowerInvariant()).Append(head == "" ? "" : ": " + head).AppendLine(" ==");
                foreach (var c in layer.Children) Print(sb, c, 1);
            }
            return sb.Length == 0 ? "== (nothing on the screen) ==\n" : sb.ToString();
        }).TrimEnd('\n');

        static void Print(StringBuilder sb, Node n, int depth)
        {
            var shown = n.Role != Role.Other || n.Name != null || n.Tappable || n.Text != null;
            if (shown) sb.Append(' ', depth * 2).AppendLine(Line(n));
            foreach (var c in n.Children) Print(sb, c, shown ? depth + 1 : depth);
        }

        static string Line(Node n) => string.Join(" ", new[]
        {
            n.Kind, n.Name == null ? null : "#" + n.Name, n.Tappable && n.Role != Role.Item ? "[tap]" : null, n.Disabled ? "[disabled]" : null,
            n.Text == null ? null : "\"" + Flat(n.Text) + "\"", n.Hint == null ? null : "(" + Flat(n.Hint) + ")",
        }.Where(s => !string.IsNullOrEmpty(s)));

        static string Flat(string s) => s.Replace("\r\n", "\n").Replace("\n", " / ");

        public void Dispose()
        {
            adapter.Said -= Say;
            adapter.Dispose();
        }
    }
}
