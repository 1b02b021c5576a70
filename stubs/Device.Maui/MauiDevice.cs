// Stand-in for Android hosting a .NET MAUI app (MainApplication, MainActivity) on the text device: the screen's elements and touches on the MAUI stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.StandIn;
using Mopups.Pages;
using Mopups.Services;
using Switch = Microsoft.Maui.Controls.Switch;
using View = Microsoft.Maui.Controls.View;

namespace CustomerApp.Stubs
{
    public static class MauiDevice
    {
        /// <summary>Starts the app as Android does, on the main thread: the application (OnCreate), then the launcher activity with its intent (create, start, resume).</summary>
        public static TextDevice Start(Func<MauiApplication> createApplication, Func<MauiAppCompatActivity> createActivity)
        {
            var adapter = new MauiAdapter();
            var device = new TextDevice(adapter);
            adapter.Invoke(() =>
            {
                foreach (var a in Alert.Open) a.Answer(null);
                MopupService.Instance.PopAllAsync();
                var app = createApplication();
                app.OnCreate();
                Firebase.Messaging.FirebaseMessagingService.IssueToken(app.GetType().Assembly);
                adapter.Activity = createActivity();
                adapter.Activity.Intent = new Intent("android.intent.action.MAIN");
                adapter.Activity.PerformCreate(null);
                return 0;
            });
            return device;
        }
    }

    internal sealed class MauiAdapter : IDeviceAdapter
    {
        int _busy;
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _views = new();
        public MauiAppCompatActivity Activity;
        public event Action<string> Said;

        public MauiAdapter()
        {
            _ = WebRequests.None;
            PhoneLog.Requested += Asked;
            Dispatcher.UnhandledException += Crashed;
        }

        void Asked(string what)
        {
            if (!what.StartsWith("alert: ")) Said?.Invoke("[phone] " + what);
        }

        void Crashed(Exception e) => Said?.Invoke(TextDevice.Crash(e));

        public void Dispose()
        {
            PhoneLog.Requested -= Asked;
            Dispatcher.UnhandledException -= Crashed;
        }

        public T Invoke<T>(Func<T> func)
        {
            _busy = Busy();
            var task = MainThread.InvokeOnMainThreadAsync(func);
            if (Task.WaitAny(new Task[] { task }, TimeSpan.FromSeconds(30)) < 0) throw new DeviceException("the app isn't responding");
            return task.GetAwaiter().GetResult();
        }

        static int Busy()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var free, out _);
            return max - free;
        }

        /// <summary>Idle: no web request in flight, no more background work queued or running than before the last command, the main thread idle.</summary>
        public bool IsIdle => WebRequests.None && ThreadPool.PendingWorkItemCount == 0 && Busy() <= _busy && Dispatcher.Main.WaitIdle(TimeSpan.FromMilliseconds(1));

        public IList<Node> Layers()
        {
            var layers = new List<Node>();
            var page = Application.Current?.VisiblePage;
            if (page != null) layers.Add(Layer(page, Role.Page));
            foreach (var popup in MopupService.Instance.PopupStack) layers.Add(Layer(popup, Role.Popup));
            foreach (var a in Alert.Open)
            {
                var n = new Node { Role = Role.Alert, Text = a.Title, Element = a }.Add(a.Message == null ? null : new Node { Text = a.Message });
                foreach (var b in a.Buttons) n.Add(new Node { Kind = "Button", Text = b, Tappable = true });
                layers.Add(n);
            }
            return layers;
        }

        Node Layer(Page page, Role role)
        {
            var n = Build(page) ?? new Node { Kind = page.GetType().Name };
            n.Role = role;
            n.PassThrough = page is PopupPage { BackgroundInputTransparent: true };
            return n;
        }

        static string Blank(string s) => string.IsNullOrEmpty(s) ? null : s;

        static IEnumerable<TapGestureRecognizer> Taps(object e)
            => (e is View v ? v.GestureRecognizers : e is Span s ? s.GestureRecognizers : new List<IGestureRecognizer>()).OfType<TapGestureRecognizer>();

        Node Build(Element e)
        {
            if (e is VisualElement v && !v.IsVisible || e is GestureRecognizer) return null;
            var n = new Node
            {
                Kind = e.GetType().Name, Name = e.StyleId, Element = e, Disabled = e is VisualElement ve && !ve.IsEnabled || e is MenuItem mi && !mi.IsEnabled,
                Tappable = !(e is VisualElement { InputTransparent: true }) && (e is Button || e is ImageButton || e is MenuItem || e is Switch || e is CheckBox
                    || e is RadioButton || Taps(e).Any() || (e as View)?.Handler?.PlatformView is Microsoft.Maui.Platform.ContentViewGroup),
            };
            switch (e)
            {
                case NavigationPage np: return np.CurrentPage == null ? n : Build(np.CurrentPage);
                case TabbedPage t:
                    n.Text = Blank(t.Title);
                    if (!t.TabBarHidden) foreach (var tab in t.Children) n.Add(new Node { Kind = "Tab", Text = Blank(tab.Title), Tappable = true, Element = tab, Hint = tab == t.CurrentPage ? "selected" : null });
                    return n.Add(t.CurrentPage == null ? null : Build(t.CurrentPage));
                case Page p: n.Role = Role.Page; n.Text = Blank(p.Title); break;
                case Label l: n.Text = Blank(l.Text ?? l.FormattedText?.ToString()); break;
                case Span s: n.Text = s.Text; return n.Tappable ? n : null;
                case Button b: n.Text = Blank(b.Text); break;
                case MenuItem m: n.Text = Blank(m.Text) ?? m.IconImageSource?.ToString(); break;
                case ImageButton ib: n.Text = ib.Source?.ToString(); break;
                case Image img: if (n.Name != null || n.Tappable) n.Text = img.Source?.ToString(); break;
                case InputView i:
                    n.Role = Role.Input;
                    n.Text = i is Entry en && en.IsPassword ? new string('*', i.Text?.Length ?? 0) : i.Text ?? "";
                    n.Hint = Blank(i.Placeholder);
                    n.Add(Invalid(i));
                    break;
                case DatePicker d: n.Role = Role.Input; n.Text = d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                case TimePicker tp: n.Role = Role.Input; n.Text = tp.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture); break;
                case Picker p:
                    n.Role = Role.Picker;
                    var choices = p.DisplayItems.ToList();
                    n.Text = p.SelectedIndex >= 0 && p.SelectedIndex < choices.Count ? choices[p.SelectedIndex] : "";
                    n.Hint = string.Join(" ", new[] { p.Title }.Concat(choices.Select((s, k) => "[" + k + "] " + s)).Where(s => s != null));
                    break;
                case Switch sw: n.Text = sw.IsToggled ? "on" : "off"; break;
                case CheckBox c: n.Text = c.IsChecked ? "checked" : "unchecked"; break;
                case RadioButton r: n.Text = (r.IsChecked ? "(o) " : "( ) ") + r.Content; break;
                case ProgressBar pb: n.Text = pb.Progress.ToString("P0"); break;
                case ActivityIndicator a: n.Text = a.IsRunning ? "running" : null; break;
                case WebView w: n.Role = Role.Web; n.Text = w.Url ?? "about:blank"; n.Hint = PageData(w); break;
                case Pin pin: n.Text = Blank(pin.Label); n.Tappable = true; break;
                case ItemsView iv: return List(n, iv);
            }
            foreach (var c in e.LogicalChildren.ToList()) n.Add(Build(c));
            return n;
        }

        /// <summary>The form's message for an input whose text is bound to a property of a view model that validates it (INotifyDataErrorInfo).</summary>
        static Node Invalid(InputView i) => i.BindingOf(InputView.TextProperty) is Binding { Source: null } b && i.BindingContext is INotifyDataErrorInfo v
            && v.GetErrors(b.Path).Cast<object>().FirstOrDefault() is { } e ? new Node { Kind = "Error", Text = e.ToString() } : null;

        /// <summary>The data a web view's start script hands its page (window.initialContext's customData), if it has one.</summary>
        static string PageData(WebView w) => w.GetType().GetProperty("DocumentStart")?.GetValue(w) is string s
            && System.Text.RegularExpressions.Regex.Match(s, "\"customData\":(\\{[^}]*\\})") is { Success: true } m ? "page data " + m.Groups[1].Value : null;

        static bool Grouped(ItemsView v) => v is GroupableItemsView g && g.IsGrouped;

        static List<object> Items(IEnumerable source) => source?.Cast<object>().ToList() ?? new List<object>();

        static List<object> Flat(ItemsView v) => Grouped(v) ? Items(v.ItemsSource).SelectMany(g => Items(g as IEnumerable)).ToList() : Items(v.ItemsSource);

        static bool Selects(ItemsView v) => v is CarouselView || v is SelectableItemsView s && s.SelectionMode != SelectionMode.None;

        /// <summary>A list with a view for each item (only the current one of a carousel), made from its template as the platform's list does.</summary>
        Node List(Node n, ItemsView iv)
        {
            n.Role = Role.List;
            var count = Flat(iv).Count;
            n.Hint = count + " items";
            var sv = iv as StructuredItemsView;
            n.Add(Extra(iv, sv?.Header));
            var k = 0;
            foreach (var group in Grouped(iv) ? Items(iv.ItemsSource) : new List<object> { iv.ItemsSource })
            {
                var header = Grouped(iv) ? ((GroupableItemsView)iv).GroupHeaderTemplate : null;
                if (header != null) n.Add(Build(ItemView(iv, group, header)));
                foreach (var item in Items(group as IEnumerable))
                {
                    if (!(iv is CarouselView c) || c.Position == k)
                        n.Add(new Node { Role = Role.Item, Kind = "[" + k + "]", Index = k, Tappable = Selects(iv), Element = item }.Add(Build(ItemView(iv, item, iv.ItemTemplate))));
                    k++;
                }
            }
            if (count == 0) n.Add(Extra(iv, iv.EmptyView));
            return n.Add(Extra(iv, sv?.Footer));
        }

        Node Extra(ItemsView iv, object o)
        {
            if (o is View v && v.Parent == null) v.Parent = iv;
            return o is View view ? Build(view) : o is string s ? new Node { Text = s } : null;
        }

        View ItemView(ItemsView list, object item, DataTemplate template)
        {
            var cache = _views.GetOrCreateValue(list);
            var key = item ?? list;
            if (!cache.TryGetValue(key, out var view))
            {
                if (template is DataTemplateSelector s) template = s.SelectTemplate(item, list);
                view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = list;
                cache[key] = view;
            }
            return view;
        }

        public void Tap(Node node)
        {
            switch (node.Element)
            {
                case object _ when node.Role == Role.Item: Select(node.Parent, node.Index); break;
                case Page tab when node.Kind == "Tab": ((TabbedPage)tab.Parent).CurrentPage = tab; break;
                case PopupPage p: p.SendBackgroundClick(); break;
                case RefreshView rv: rv.SendRefresh(); break;
                case Button b: b.SendClicked(); break;
                case ImageButton ib: ib.SendClicked(); break;
                case MenuItem m: m.SendClicked(); break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case RadioButton r: r.IsChecked = true; break;
                case Pin pin: pin.SendMarkerClick(); break;
                case object e when Taps(e).Any(): foreach (var t in Taps(e).ToList()) t.SendTapped(e as View); break;
                case View ve when ve.Handler?.PlatformView is Android.Views.View pv:
                    pv.DispatchTouch(new MotionEvent(MotionEventActions.Down, 0, 0));
                    pv.DispatchTouch(new MotionEvent(MotionEventActions.Up, 0, 0));
                    break;
            }
        }

        public void Type(Node input, string text)
        {
            if (input.Element is DatePicker d)
            {
                if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) throw new DeviceException("a date is typed as yyyy-MM-dd");
                d.Date = date;
                return;
            }
            if (input.Element is TimePicker tp)
            {
                if (!TimeSpan.TryParseExact(text, @"hh\:mm", CultureInfo.InvariantCulture, out var time)) throw new DeviceException("a time is typed as HH:mm");
                tp.Time = time;
                return;
            }
            var i = (InputView)input.Element;
            i.Focus();
            i.Text = text;
            if (i is SearchBar sb) sb.OnSearchButtonPressed(); else i.SendCompleted();
            i.Unfocus();
        }

        public void Pick(Node picker, string choice)
        {
            var p = (Picker)picker.Element;
            var items = p.DisplayItems.ToList();
            var k = int.TryParse(choice, out var x) ? x : items.FindIndex(s => string.Equals(s, choice, StringComparison.OrdinalIgnoreCase));
            if (k < 0 || k >= items.Count) throw new DeviceException((picker.Name ?? picker.Kind) + " has no choice " + choice);
            p.Focus();
            p.SelectedIndex = k;
            p.Unfocus();
        }

        public void Select(Node list, int index)
        {
            var v = (ItemsView)list.Element;
            var items = Flat(v);
            if (index < 0 || index >= items.Count) throw new DeviceException((list.Name ?? list.Kind) + " has no item " + index);
            if (v is StructuredItemsView { ItemsLayout: LinearItemsLayout { Orientation: ItemsLayoutOrientation.Horizontal } } && !Selects(v)) { v.ScrollTo(index); return; }
            if (!Selects(v)) throw new DeviceException((list.Name ?? list.Kind) + " doesn't select items: tap something in one");
            if (v is CarouselView c) c.Position = index;
            else ((SelectableItemsView)v).SelectedItem = items[index];
        }

        public void Browse(Node web, string url)
        {
            if (!((WebView)web.Element).GoTo(url)) Said?.Invoke("[web] the app stopped the browser going to " + url);
        }

        public bool Answer(string button)
        {
            var a = Alert.Open.LastOrDefault();
            var b = a?.Buttons.FirstOrDefault(s => string.Equals(s.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase));
            if (a != null && b == null && a.Page == null && DateTime.TryParseExact(button.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)) b = button.Trim();
            if (b == null) return false;
            a.Answer(b);
            return true;
        }

        public bool Back()
        {
            Activity.OnBackPressed();
            return !Activity.IsFinishing;
        }

        public void Notify(IDictionary<string, string> data)
            => Activity.PerformNewIntent(new Intent().PutExtra("NotificationPayload", JsonSerializer.Serialize(new { CustomData = data })));

        public void Open(string url) => Activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = url });

        public void Resume() { Activity.PerformPause(); Activity.PerformResume(); }

        public void Set(string key, string value)
        {
            lock (PhoneLog.Answers) PhoneLog.Answers[key] = value;
        }
    }
}
