// Stand-in for a Xamarin.Forms platform head (LoadApplication) on the text device: the screen's elements and touches on the Forms stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PanCardView;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using ZXing.Net.Mobile.Forms;

namespace CustomerApp.Stubs
{
    public static class FormsDevice
    {
        /// <summary>Starts an app made on the main thread, as a platform head does, on a phone cleared of an earlier run's popups and alerts.</summary>
        public static TextDevice Start(Func<Application> createApp)
        {
            var adapter = new FormsAdapter();
            var device = new TextDevice(adapter);
            adapter.Invoke(() =>
            {
                foreach (var a in DeviceHooks.PendingAlerts) a.SetResult(false);
                foreach (var p in PopupNavigation.Instance.PopupStack) PopupNavigation.Instance.RemovePageAsync(p);
                UserDialogs.Instance.HideLoading();
                createApp().SendStart();
                return 0;
            });
            return device;
        }

        public static TextDevice Start(Application app) => Start(() => app);
    }

    internal sealed class FormsAdapter : IDeviceAdapter
    {
        public event Action<string> Said;

        public FormsAdapter()
        {
            _ = WebRequests.None;
            Phone.Asked += Asked;
            MainLoop.UnhandledException += Crashed;
            DeviceHooks.OpenUri = uri => Phone.Do("open: " + uri);
        }

        void Asked(string what) => Said?.Invoke("[phone] " + what);

        void Crashed(Exception e) => Said?.Invoke(TextDevice.Crash(e));

        public void Dispose()
        {
            Phone.Asked -= Asked;
            MainLoop.UnhandledException -= Crashed;
        }

        public T Invoke<T>(Func<T> func)
        {
            var task = MainLoop.InvokeAsync(func);
            if (Task.WaitAny(new Task[] { task }, TimeSpan.FromSeconds(30)) < 0) throw new DeviceException("the app isn't responding");
            return task.GetAwaiter().GetResult();
        }

        public bool IsIdle => WebRequests.None && MainLoop.WaitIdle(TimeSpan.FromMilliseconds(1));

        public IList<Node> Layers()
        {
            var layers = new List<Node>();
            var page = DeviceHooks.TopPage;
            if (page != null) layers.Add(Layer(page, Role.Page));
            foreach (var popup in PopupNavigation.Instance.PopupStack) layers.Add(Layer(popup, Role.Popup));
            if (UserDialogs.Instance.IsLoading) layers.Add(new Node { Role = Role.Loading, Text = Blank(UserDialogs.Instance.LoadingTitle) });
            foreach (var a in DeviceHooks.PendingAlerts)
                layers.Add(new Node { Role = Role.Alert, Text = a.Title, Element = a }.Add(new Node { Text = a.Message }).Add(Button(a.Accept)).Add(Button(a.Cancel)));
            return layers;
        }

        static Node Button(string text) => text == null ? null : new Node { Kind = "Button", Text = text, Tappable = true };

        static Node Layer(Page page, Role role)
        {
            var n = Build(page) ?? new Node { Kind = page.GetType().Name };
            n.Role = role;
            return n;
        }

        static string Blank(string s) => string.IsNullOrEmpty(s) ? null : s;

        static Node Build(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) return null;
            var n = new Node
            {
                Kind = e.GetType().Name, Name = e.StyleId, Element = e, Disabled = e is VisualElement ve && !ve.IsEnabled,
                Tappable = e is Xamarin.Forms.Button || e is Switch || e is CheckBox || e is Pin || e is SwipeItem || e is View w && w.GestureRecognizers.OfType<TapGestureRecognizer>().Any(),
            };
            switch (e)
            {
                case Page p: n.Text = Blank(p.Title); break;
                case Label l:
                    n.Text = l.TextColor == Color.Transparent ? null : Blank(l.Text ?? l.FormattedText?.ToString());
                    if (n.Text != null && l.FontFamily?.Contains("code128") == true) n.Hint = "barcode: " + Read(() => Bars(l.Text));
                    break;
                case Xamarin.Forms.Button b: n.Text = Blank(b.Text); break;
                case InputView i:
                    n.Role = Role.Input;
                    n.Text = i is Entry en && en.IsPassword ? new string('*', i.Text?.Length ?? 0) : i.Text ?? "";
                    n.Hint = Blank(i.Placeholder);
                    break;
                case Picker p:
                    n.Role = Role.Picker;
                    n.Text = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "";
                    n.Hint = string.Join(" ", new[] { p.Title }.Concat(p.Items.Select((s, k) => "[" + k + "] " + s)).Where(s => s != null));
                    break;
                case Switch s: n.Text = s.IsToggled ? "on" : "off"; break;
                case CheckBox cb: n.Text = cb.IsChecked ? "on" : "off"; break;
                case ProgressBar pb: n.Text = pb.Progress.ToString("P0"); break;
                case ActivityIndicator a: n.Text = a.IsRunning ? "running" : null; break;
                case WebView wv:
                    n.Role = Role.Web;
                    n.Text = wv.CurrentUrl ?? "about:blank";
                    if (wv.GetType().GetProperty("Headers")?.GetValue(wv) is IDictionary<string, string> hs && hs.Count > 0) n.Hint = "sends " + string.Join(", ", hs.Select(p => p.Key + ": " + p.Value));
                    if (n.Text == "about:blank" && wv.Source is HtmlWebViewSource h) n.Hint = Blank(Regex.Replace(Regex.Replace(h.Html ?? "", "<(style|script)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " ").Trim());
                    break;
                case ZXingBarcodeImageView z: n.Text = z.BarcodeFormat + " image"; n.Hint = "reads: " + Read(() => z.Barcode); break;
                case Image img: if (n.Name != null || n.Tappable || e.Parent is View pv && pv.GestureRecognizers.Count > 0 || img.Source is UriImageSource) n.Text = img.Source is StreamImageSource s ? Decoded(s) : img.Source?.ToString(); break;
                case SwipeItem si: n.Text = Blank(si.Text); break;
                case Pin pin: n.Text = pin.Label; break;
                case CardsView cv: n.Role = Role.List; n.Hint = "card " + (cv.SelectedIndex + 1) + " of " + Items(cv.ItemsSource).Count; break;
                case ListView _:
                case ItemsView _:
                    n.Role = Role.List;
                    var views = e.LogicalChildren.ToList();
                    n.Hint = views.Count + " items";
                    for (var k = 0; k < views.Count; k++)
                        if (!(e is CarouselView c) || c.Position == k)
                            n.Add(new Node { Role = Role.Item, Kind = "[" + k + "]", Index = k, Tappable = true, Element = views[k] }.Add(Build(views[k])));
                    return n;
            }
            foreach (var c in e.LogicalChildren.ToList()) n.Add(Build(c));
            // A tile that shows no text is known by its icon.
            if (n.Tappable && n.Text == null && !n.Descendants.Any(d => d.Text != null))
                n.Text = n.Descendants.Select(d => d.Element).OfType<Image>().FirstOrDefault()?.Source?.ToString();
            return n;
        }

        /// <summary>What a scanner reads off a barcode image, its black modules drawn as dark pixels.</summary>
        static string Read(Func<ZXing.Common.BitMatrix> draw)
        {
            try
            {
                var m = draw();
                var px = new byte[m.Width * m.Height];
                for (var k = 0; k < px.Length; k++) px[k] = m[k % m.Width, k / m.Width] ? (byte)0 : (byte)255;
                return new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(px, m.Width, m.Height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8))?.Text ?? "nothing";
            }
            catch (Exception) { return "nothing"; }
        }

        /// <summary>Text drawn in a Code 128 barcode font: characters 32-126 are the symbols 0-94, 195-206 the symbols 95-106 (starts and stop).</summary>
        static ZXing.Common.BitMatrix Bars(string text)
        {
            var patterns = (int[][])typeof(ZXing.OneD.Code128Reader).GetField("CODE_PATTERNS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var widths = text.SelectMany(c => patterns[c < 195 ? c - 32 : c - 100]).ToList();
            var m = new ZXing.Common.BitMatrix(widths.Sum() + 20, 10);
            for (int k = 0, x = 10; k < widths.Count; x += widths[k++]) if (k % 2 == 0) m.setRegion(x, 0, widths[k], 10);
            return m;
        }

        /// <summary>An image from a stream, as a phone camera would read it: the text of the QR code it shows, if any.</summary>
        static string Decoded(StreamImageSource s)
        {
            using var stream = s.Stream(default).Result;
            using var bmp = SkiaSharp.SKBitmap.Decode(stream);
            using var bgra = bmp?.Copy(SkiaSharp.SKColorType.Bgra8888);
            var qr = bgra == null ? null : new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32));
            return qr == null ? s.ToString() : "QR code: " + qr.Text;
        }

        static List<object> Items(IEnumerable source) => source?.Cast<object>().ToList() ?? new List<object>();

        public void Tap(Node node)
        {
            switch (node.Element)
            {
                case PopupPage p: p.SendBackgroundClick(); break;
                case Xamarin.Forms.Button b: b.SendClicked(); break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case Pin p: p.SendMarkerClick(); break;
                case SwipeItem si: si.SendInvoked(); break;
                case object _ when node.Role == Role.Item: Select(node.Parent, node.Index); break;
                case View v: foreach (var t in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) t.SendTapped(v); break;
            }
        }

        public void Scroll(Node node)
        {
            switch (node.Element)
            {
                case ItemsView v: if (v.RemainingItemsThreshold >= 0) v.SendRemainingItemsThresholdReached(); break;
                case ScrollView s: s.ScrollToAsync(0, Math.Max(0, s.ContentSize.Height - s.Height), false); break;
                default: throw new DeviceException((node.Name ?? node.Kind) + " doesn't scroll");
            }
        }

        public void Type(Node input, string text)
        {
            var i = (InputView)input.Element;
            i.Focus();
            i.Text = text;
            i.Unfocus();
        }

        public void Pick(Node picker, string choice)
        {
            var p = (Picker)picker.Element;
            var k = int.TryParse(choice, out var x) ? x : p.Items.IndexOf(choice);
            if (k < 0 || k >= p.Items.Count) throw new DeviceException(picker.Name + " has no choice " + choice);
            p.Focus();
            p.SelectedIndex = k;
            p.Unfocus();
        }

        public void Select(Node list, int index)
        {
            var e = list.Element;
            var items = Items(e is ListView lv ? lv.ItemsSource : e is ItemsView iv ? iv.ItemsSource : ((CardsView)e).ItemsSource);
            if (index < 0 || index >= items.Count) throw new DeviceException((list.Name ?? list.Kind) + " has no item " + index);
            switch (e)
            {
                case ListView l: l.NotifyRowTapped(index); break;
                case CarouselView c: c.Position = index; break;
                case CollectionView c: c.SelectedItem = items[index]; break;
                case CardsView c: c.SelectedIndex = index; break;
            }
        }

        public void Browse(Node web, string url)
        {
            if (!((WebView)web.Element).GoTo(url)) Said?.Invoke("[web] the app stopped the browser going to " + url);
        }

        public bool Answer(string button)
        {
            var a = DeviceHooks.PendingAlerts.LastOrDefault();
            bool Is(string s) => s != null && string.Equals(s.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase);
            if (a == null || !Is(a.Accept) && !Is(a.Cancel) && !(button == "" && a.Accept == null)) return false;
            a.SetResult(Is(a.Accept));
            return true;
        }

        public bool Back()
        {
            var handled = true;
            Rg.Plugins.Popup.Popup.SendBackPressed(() => handled = DeviceHooks.PressBack());
            return handled;
        }

        public void Notify(IDictionary<string, string> data) => CrossFirebasePushNotification.Current.Open(data.ToDictionary(p => p.Key, p => (object)p.Value));

        public void Open(string url) => Application.Current.SendOnAppLinkRequestReceived(new Uri(url));

        public void Resume() { Application.Current.SendSleep(); Application.Current.SendResume(); }

        public void Set(string key, string value)
        {
            lock (Phone.Answers) Phone.Answers[key] = value;
        }
    }
}
