// Stand-in for Xamarin.Forms: controls (text, buttons, input, images, pickers, switches, web view, lists).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make<Label, string>("Text");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make<Label, Color>("TextColor");
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make<Label, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Make<Label, FontAttributes>("FontAttributes");
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Make<Label, string>("FontFamily");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Make<Label, TextAlignment>("HorizontalTextAlignment");
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Make<Label, TextAlignment>("VerticalTextAlignment");
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Make<Label, LineBreakMode>("LineBreakMode", LineBreakMode.WordWrap);
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Make<Label, int>("MaxLines", -1);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Make<Label, Thickness>("Padding");
        public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Make<Label, TextDecorations>("TextDecorations");
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Make<Label, FormattedString>("FormattedText", changed: Templating.ContentChanged);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }

        internal override IEnumerable<Element> ContextChildren => FormattedText == null ? base.ContextChildren : base.ContextChildren.Append(FormattedText);
    }

    [ContentProperty("Spans")]
    public class FormattedString : Element
    {
        readonly ElementCollection<Span> spans;
        public FormattedString() { spans = new ElementCollection<Span>(this); }
        public IList<Span> Spans => spans;
        public override IEnumerable<Element> LogicalChildren => spans.ToList();
        public override string ToString() => string.Concat(spans.Select(s => s.Text));
    }

    [ContentProperty("Text")]
    public class Span : GestureElement
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make<Span, string>("Text");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make<Span, Color>("TextColor");
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make<Span, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Make<Span, FontAttributes>("FontAttributes");
        public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Make<Span, TextDecorations>("TextDecorations");
        public static readonly BindableProperty StyleProperty = BindableProperty.Make<Span, Style>("Style", changed: (b, o, n) => { ((Style)o)?.Unapply(b); ((Style)n)?.Apply(b); });

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make<Button, string>("Text");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make<Button, Color>("TextColor");
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make<Button, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Make<Button, FontAttributes>("FontAttributes");
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Make<Button, string>("FontFamily");
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Make<Button, Color>("BorderColor");
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Make<Button, double>("BorderWidth", -1.0);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Make<Button, int>("CornerRadius", -1);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Make<Button, Thickness>("Padding");
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Make<Button, object>("CommandParameter",
            changed: (b, o, n) => ((Button)b).CommandCanExecuteChanged(null, EventArgs.Empty));
        public static readonly BindableProperty CommandProperty = BindableProperty.Make<Button, ICommand>("Command", changed: (b, o, n) =>
        {
            var btn = (Button)b;
            if (o is ICommand oc) oc.CanExecuteChanged -= btn.CommandCanExecuteChanged;
            if (n is ICommand nc) nc.CanExecuteChanged += btn.CommandCanExecuteChanged;
            btn.CommandCanExecuteChanged(null, EventArgs.Empty);
        });

        bool canExecute = true;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        [Obsolete] public int BorderRadius { get => CornerRadius; set => CornerRadius = value; }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        internal override bool IsEnabledCore => canExecute;

        void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            canExecute = Command?.CanExecute(CommandParameter) ?? true;
            OnPropertyChanged(nameof(IsEnabled));
        }

        public event EventHandler Clicked;

        /// <summary>A click: raises Clicked and runs the command, when the button is enabled.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendClicked()
        {
            if (!IsEnabled) return;
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make<InputView, string>("Text", null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make<InputView, Color>("TextColor");
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make<InputView, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Make<InputView, FontAttributes>("FontAttributes");
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Make<InputView, string>("Placeholder");
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Make<InputView, Color>("PlaceholderColor");
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Make<InputView, Keyboard>("Keyboard", Keyboard.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Make<Entry, bool>("IsPassword");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Make<Entry, TextAlignment>("HorizontalTextAlignment");

        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    }

    public class Editor : InputView { }

    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };
        public static implicit operator ImageSource(string source) => (ImageSource)new ImageSourceConverter().ConvertFromInvariantString(source);
        public static implicit operator ImageSource(Uri uri) => FromUri(uri);
    }

    [TypeConverter(typeof(FileImageSourceConverter))]
    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Make<FileImageSource, string>("File");
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
        public override string ToString() => File;
    }

    public sealed class FileImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => new FileImageSource { File = value };
    }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Make<UriImageSource, Uri>("Uri");
        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        public bool CachingEnabled { get; set; } = true;
        public override string ToString() => Uri?.ToString();
    }

    public class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() => "(stream)";
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null) return null;
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? ImageSource.FromUri(uri) : ImageSource.FromFile(value);
        }
    }

    public partial class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Make<Image, ImageSource>("Source");
        public static readonly BindableProperty AspectProperty = BindableProperty.Make<Image, Aspect>("Aspect");
        public static readonly BindableProperty IsAnimationPlayingProperty = BindableProperty.Make<Image, bool>("IsAnimationPlaying");

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public bool IsAnimationPlaying { get => (bool)GetValue(IsAnimationPlayingProperty); set => SetValue(IsAnimationPlayingProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Make<BoxView, Color>("Color");
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Make<ProgressBar, double>("Progress");
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Make<ProgressBar, Color>("ProgressColor");
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Make<ActivityIndicator, bool>("IsRunning");
        public static readonly BindableProperty ColorProperty = BindableProperty.Make<ActivityIndicator, Color>("Color");
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Make<Switch, bool>("IsToggled", false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Make<CheckBox, bool>("IsChecked", false, BindingMode.TwoWay);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Make<Picker, string>("Title");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make<Picker, Color>("TextColor");
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make<Picker, double>("FontSize", 14.0);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Make<Picker, int>("SelectedIndex", -1, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).IndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Make<Picker, object>("SelectedItem", null, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).ItemChanged(n));
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Make<Picker, IList>("ItemsSource",
            changed: (b, o, n) => ((Picker)b).SourceChanged((IList)o, (IList)n));

        readonly ObservableCollection<string> items = new ObservableCollection<string>();
        BindingBase itemDisplayBinding;

        public Picker()
        {
            items.CollectionChanged += (s, e) => { if (ItemsSource == null) Clamp(); };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary>The texts shown for the choices (from ItemsSource through ItemDisplayBinding when it is set).</summary>
        public IList<string> Items => items;

        public BindingBase ItemDisplayBinding
        {
            get => itemDisplayBinding;
            set { itemDisplayBinding = value; Refill(); }
        }

        public event EventHandler SelectedIndexChanged;

        IList Choices => ItemsSource ?? (IList)items;

        void SourceChanged(IList o, IList n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= SourceCollectionChanged;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += SourceCollectionChanged;
            if (n == null) items.Clear(); else Refill();
        }

        void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refill();

        void Refill()
        {
            if (ItemsSource == null) return;
            items.Clear();
            foreach (var i in ItemsSource) items.Add(Display(i));
            Clamp();
        }

        string Display(object item)
        {
            if (item == null || itemDisplayBinding == null) return item?.ToString();
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, itemDisplayBinding);
            return probe.Text;
        }

        void Clamp()
        {
            var i = SelectedIndex;
            if (i >= Choices.Count) SelectedIndex = Choices.Count - 1;
            else if (SelectedItem != null) { var j = Choices.IndexOf(SelectedItem); if (j >= 0) SelectedIndex = j; }
        }

        void IndexChanged()
        {
            var i = SelectedIndex;
            SelectedItem = i >= 0 && i < Choices.Count ? Choices[i] : null;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void ItemChanged(object item) => SelectedIndex = item == null ? -1 : Choices.IndexOf(item);
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url?.AbsoluteUri };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Make<UrlWebViewSource, string>("Url");
        public string Url { get => (string)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Make<HtmlWebViewSource, string>("Html");
        public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
    }

    public enum WebNavigationEvent { Back = 1, Forward, NewPage, Refresh }
    public enum WebNavigationResult { Success = 1, Cancel, Timeout, Failure }

    public class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) { NavigationEvent = navigationEvent; Source = source; Url = url; }
        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }

    public class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) : base(navigationEvent, source, url) { }
        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result) : base(navigationEvent, source, url) { Result = result; }
        public WebNavigationResult Result { get; }
    }

    /// <summary>A browser without an engine: loading an address raises Navigating (which may cancel) and Navigated, and keeps a history.</summary>
    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Make<WebView, WebViewSource>("Source",
            changed: (b, o, n) => ((WebView)b).SourceChanged((WebViewSource)n));

        readonly List<string> history = new List<string>();
        bool goingBack;

        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool CanGoBack => history.Count > 1;

        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;

        void SourceChanged(WebViewSource source)
        {
            if (goingBack || source == null) return;
            var url = source is UrlWebViewSource u ? u.Url : "about:blank";
            GoTo(url, WebNavigationEvent.NewPage);
        }

        /// <summary>The browser goes to an address (the device's command, or a page that loads): false if the app cancelled it.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GoTo(string url, WebNavigationEvent kind = WebNavigationEvent.NewPage)
        {
            var args = new WebNavigatingEventArgs(kind, Source, url);
            Navigating?.Invoke(this, args);
            if (args.Cancel)
            {
                Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, Source, url, WebNavigationResult.Cancel));
                return false;
            }
            if (kind != WebNavigationEvent.Back) history.Add(url);
            Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, Source, url, WebNavigationResult.Success));
            return true;
        }

        /// <summary>The address on show, if any.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string CurrentUrl => history.LastOrDefault();

        public void GoBack()
        {
            if (!CanGoBack) return;
            history.RemoveAt(history.Count - 1);
            goingBack = true;
            try { GoTo(history.Last(), WebNavigationEvent.Back); }
            finally { goingBack = false; }
        }

        public Task<string> EvaluateJavaScriptAsync(string script) => Task.FromResult<string>(null);
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public abstract class Cell : Element { }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { Disown(view); view = value; Adopt(value); } }
        public override IEnumerable<Element> LogicalChildren => Templating.Children(null, view);
    }

    /// <summary>The views shown for the items of an items source, made through the item template and kept in step with the source.</summary>
    internal class Realizer
    {
        readonly Element owner;
        readonly Func<DataTemplate> template;
        IEnumerable source;
        List<Element> views;

        public Realizer(Element owner, Func<DataTemplate> template) { this.owner = owner; this.template = template; }

        public void SetSource(IEnumerable o, IEnumerable n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= Changed;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += Changed;
            source = n;
            Reset();
        }

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => Reset();

        public void Reset()
        {
            if (views != null) foreach (var v in views) owner.Disown(v);
            views = null;
        }

        public List<object> Items => source?.Cast<object>().ToList() ?? new List<object>();

        public List<Element> Views
        {
            get
            {
                if (views != null) return views;
                var t = template();
                views = Items.Select(i => t?.Realize(i, owner) ?? new Label { Text = i?.ToString(), BindingContext = i }).ToList();
                foreach (var v in views) owner.Adopt(v);
                return views;
            }
        }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Make<ListView, IEnumerable>("ItemsSource",
            changed: (b, o, n) => ((ListView)b).realizer.SetSource((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Make<ListView, DataTemplate>("ItemTemplate",
            changed: (b, o, n) => ((ListView)b).realizer.Reset());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Make<ListView, object>("SelectedItem", null, BindingMode.OneWayToSource,
            (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).realizer.Items.IndexOf(n))));
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Make<ListView, bool>("HasUnevenRows");
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Make<ListView, int>("RowHeight", -1);

        readonly Realizer realizer;
        public ListView() { realizer = new Realizer(this, () => ItemTemplate); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }

        public override IEnumerable<Element> LogicalChildren => realizer.Views;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        /// <summary>A tap on the row at an index: selects its item.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void NotifyRowTapped(int index) => SelectedItem = realizer.Items[index];
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Make<ItemsView, IEnumerable>("ItemsSource",
            changed: (b, o, n) => ((ItemsView)b).realizer.SetSource((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Make<ItemsView, DataTemplate>("ItemTemplate",
            changed: (b, o, n) => ((ItemsView)b).realizer.Reset());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Make<ItemsView, object>("EmptyView");
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Make<ItemsView, int>("RemainingItemsThreshold", -1);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Make<ItemsView, ScrollBarVisibility>("VerticalScrollBarVisibility");

        internal readonly Realizer realizer;
        protected ItemsView() { realizer = new Realizer(this, () => ItemTemplate); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        public override IEnumerable<Element> LogicalChildren => realizer.Views;

        public event EventHandler RemainingItemsThresholdReached;

        /// <summary>The user scrolled near the end of the list.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendRemainingItemsThresholdReached() => RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
    }

    public class CollectionView : ItemsView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Make<CollectionView, object>("SelectedItem", null, BindingMode.TwoWay);
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Make<CarouselView, int>("Position", 0, BindingMode.TwoWay, (b, o, n) =>
        {
            var c = (CarouselView)b;
            var items = c.realizer.Items;
            c.CurrentItem = (int)n >= 0 && (int)n < items.Count ? items[(int)n] : null;
            c.PositionChanged?.Invoke(c, new PositionChangedEventArgs((int)o, (int)n));
        });
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Make<CarouselView, object>("CurrentItem", null, BindingMode.TwoWay,
            (b, o, n) => ((CarouselView)b).Position = ((CarouselView)b).realizer.Items.IndexOf(n));

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int previousPosition, int currentPosition) { PreviousPosition = previousPosition; CurrentPosition = currentPosition; }
        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }
}
