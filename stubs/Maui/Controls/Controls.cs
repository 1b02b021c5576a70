// Stand-in for Microsoft.Maui.Controls: the controls (text, buttons, inputs, pickers, lists, web view...). Send* methods are what a user's touch does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    static class BP
    {
        public static BindableProperty Of<TOwner, T>(string name, object def = null, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), def, mode, propertyChanged: changed);
    }

    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BP.Of<Label, string>(nameof(Text));
        public static readonly BindableProperty FormattedTextProperty = BP.Of<Label, FormattedString>(nameof(FormattedText), changed: (b, o, n) => { if (n is Element e) e.Parent = (Element)b; });
        public static readonly BindableProperty TextColorProperty = BP.Of<Label, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Of<Label, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = BP.Of<Label, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = BP.Of<Label, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Of<Label, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Of<Label, TextAlignment>(nameof(VerticalTextAlignment));
        public static readonly BindableProperty LineBreakModeProperty = BP.Of<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty MaxLinesProperty = BP.Of<Label, int>(nameof(MaxLines), -1);
        public static readonly BindableProperty TextDecorationsProperty = BP.Of<Label, TextDecorations>(nameof(TextDecorations));
        public static readonly BindableProperty TextTypeProperty = BP.Of<Label, TextType>(nameof(TextType));
        public static readonly BindableProperty LineHeightProperty = BP.Of<Label, double>(nameof(LineHeight), -1d);
        public static readonly BindableProperty PaddingProperty = BP.Of<Label, Thickness>(nameof(Padding));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public TextType TextType { get => (TextType)GetValue(TextTypeProperty); set => SetValue(TextTypeProperty, value); }
        public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(FormattedText != null ? new[] { FormattedText } : Array.Empty<Element>());
    }

    public enum TextType { Text, Html }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        readonly ElementCollection<Span> _spans;
        public FormattedString() => _spans = new ElementCollection<Span>(this);
        public IList<Span> Spans => _spans;
        public override IEnumerable<Element> LogicalChildren => _spans;
        public override string ToString() => string.Concat(_spans.Select(s => s.Text));
    }

    [ContentProperty(nameof(Text))]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BP.Of<Span, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = BP.Of<Span, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Of<Span, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Of<Span, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Of<Span, string>(nameof(FontFamily));
        public static readonly BindableProperty TextDecorationsProperty = BP.Of<Span, TextDecorations>(nameof(TextDecorations));
        public static readonly BindableProperty StyleProperty = BP.Of<Span, Style>(nameof(Style), changed: (b, o, n) => (n as Style)?.Apply(b));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        ElementCollection<IGestureRecognizer> _gestures;
        public IList<IGestureRecognizer> GestureRecognizers => _gestures ??= new ElementCollection<IGestureRecognizer>(this);
        public override IEnumerable<Element> LogicalChildren => _gestures?.OfType<Element>() ?? Enumerable.Empty<Element>();
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BP.Of<Button, string>(nameof(Text));
        public static readonly BindableProperty CommandProperty = BP.Of<Button, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Of<Button, object>(nameof(CommandParameter));
        public static readonly BindableProperty TextColorProperty = BP.Of<Button, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Of<Button, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Of<Button, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Of<Button, string>(nameof(FontFamily));
        public static readonly BindableProperty CornerRadiusProperty = BP.Of<Button, int>(nameof(CornerRadius), -1);
        public static readonly BindableProperty BorderColorProperty = BP.Of<Button, Color>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = BP.Of<Button, double>(nameof(BorderWidth), -1d);
        public static readonly BindableProperty ImageSourceProperty = BP.Of<Button, ImageSource>(nameof(ImageSource));
        public static readonly BindableProperty PaddingProperty = BP.Of<Button, Thickness>(nameof(Padding));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            Pressed?.Invoke(this, EventArgs.Empty);
            Released?.Invoke(this, EventArgs.Empty);
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) != false) Command?.Execute(CommandParameter);
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BP.Of<ImageButton, ImageSource>(nameof(Source));
        public static readonly BindableProperty CommandProperty = BP.Of<ImageButton, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Of<ImageButton, object>(nameof(CommandParameter));
        public static readonly BindableProperty AspectProperty = BP.Of<ImageButton, Aspect>(nameof(Aspect));
        public static readonly BindableProperty CornerRadiusProperty = BP.Of<ImageButton, int>(nameof(CornerRadius));
        public static readonly BindableProperty PaddingProperty = BP.Of<ImageButton, Thickness>(nameof(Padding));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) != false) Command?.Execute(CommandParameter);
        }
    }

    public class Image : View, IImage
    {
        public static readonly BindableProperty SourceProperty = BP.Of<Image, ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = BP.Of<Image, Aspect>(nameof(Aspect));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BP.Of<BoxView, Color>(nameof(Color));
        public static readonly BindableProperty CornerRadiusProperty = BP.Of<BoxView, CornerRadius>(nameof(CornerRadius));
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP.Of<ActivityIndicator, bool>(nameof(IsRunning));
        public static readonly BindableProperty ColorProperty = BP.Of<ActivityIndicator, Color>(nameof(Color));
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BP.Of<ProgressBar, double>(nameof(Progress));
        public static readonly BindableProperty ProgressColorProperty = BP.Of<ProgressBar, Color>(nameof(ProgressColor));
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public abstract class InputView : View, ITextInput
    {
        public static readonly BindableProperty TextProperty = BP.Of<InputView, string>(nameof(Text), mode: BindingMode.TwoWay,
            changed: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BP.Of<InputView, string>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = BP.Of<InputView, Color>(nameof(PlaceholderColor));
        public static readonly BindableProperty TextColorProperty = BP.Of<InputView, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Of<InputView, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = BP.Of<InputView, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = BP.Of<InputView, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty KeyboardProperty = BP.Of<InputView, Keyboard>(nameof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty MaxLengthProperty = BP.Of<InputView, int>(nameof(MaxLength), int.MaxValue);
        public static readonly BindableProperty IsReadOnlyProperty = BP.Of<InputView, bool>(nameof(IsReadOnly));
        public static readonly BindableProperty TextTransformProperty = BP.Of<InputView, TextTransform>(nameof(TextTransform));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
        public bool IsSoftInputShowing { get; internal set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;

        public void SendCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
            if (this is Entry e && e.ReturnCommand?.CanExecute(e.ReturnCommandParameter) != false) e.ReturnCommand?.Execute(e.ReturnCommandParameter);
        }
    }

    public class Entry : InputView, IEntry
    {
        public static readonly BindableProperty IsPasswordProperty = BP.Of<Entry, bool>(nameof(IsPassword));
        public static readonly BindableProperty ReturnTypeProperty = BP.Of<Entry, ReturnType>(nameof(ReturnType));
        public static readonly BindableProperty ReturnCommandProperty = BP.Of<Entry, ICommand>(nameof(ReturnCommand));
        public static readonly BindableProperty ReturnCommandParameterProperty = BP.Of<Entry, object>(nameof(ReturnCommandParameter));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Of<Entry, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Of<Entry, TextAlignment>(nameof(VerticalTextAlignment));
        public static readonly BindableProperty ClearButtonVisibilityProperty = BP.Of<Entry, ClearButtonVisibility>(nameof(ClearButtonVisibility));
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public ClearButtonVisibility ClearButtonVisibility { get => (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); set => SetValue(ClearButtonVisibilityProperty, value); }
    }

    public enum EditorAutoSizeOption { Disabled, TextChanges }

    public class Editor : InputView, IEditor
    {
        public static readonly BindableProperty AutoSizeProperty = BP.Of<Editor, EditorAutoSizeOption>(nameof(AutoSize));
        public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = BP.Of<SearchBar, ICommand>(nameof(SearchCommand));
        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public event EventHandler SearchButtonPressed;
        public void OnSearchButtonPressed() { SearchButtonPressed?.Invoke(this, EventArgs.Empty); SearchCommand?.Execute(Text); }
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BP.Of<Picker, string>(nameof(Title));
        public static readonly BindableProperty ItemsSourceProperty = BP.Of<Picker, IList>(nameof(ItemsSource), changed: (b, o, n) => ((Picker)b).SelectedIndex = -1);
        public static readonly BindableProperty SelectedIndexProperty = BP.Of<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay, (b, o, n) => ((Picker)b).IndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BP.Of<Picker, object>(nameof(SelectedItem), mode: BindingMode.TwoWay, changed: (b, o, n) => ((Picker)b).ItemChanged());
        public static readonly BindableProperty TextColorProperty = BP.Of<Picker, Color>(nameof(TextColor));
        public static readonly BindableProperty TitleColorProperty = BP.Of<Picker, Color>(nameof(TitleColor));
        public static readonly BindableProperty FontSizeProperty = BP.Of<Picker, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = BP.Of<Picker, string>(nameof(FontFamily));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Of<Picker, TextAlignment>(nameof(HorizontalTextAlignment));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public IList<string> Items { get; } = new List<string>();
        public BindingBase ItemDisplayBinding { get; set; }
        public event EventHandler SelectedIndexChanged;

        IList Source => ItemsSource ?? (IList)Items;

        public IEnumerable<string> DisplayItems => Source.Cast<object>().Select(Display);

        string Display(object item)
            => item == null ? null : ItemDisplayBinding is Binding b ? b.Read(item, typeof(string))?.ToString() : item.ToString();

        void IndexChanged()
        {
            var i = SelectedIndex;
            SelectedItem = i >= 0 && i < Source.Count ? Source[i] : null;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void ItemChanged()
        {
            var i = SelectedItem == null ? -1 : Source.IndexOf(SelectedItem);
            if (i != SelectedIndex) SelectedIndex = i;
        }
    }

    public class DatePicker : View
    {
        public static readonly BindableProperty DateProperty = BP.Of<DatePicker, DateTime>(nameof(Date), DateTime.Today, BindingMode.TwoWay,
            (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)));
        public static readonly BindableProperty MinimumDateProperty = BP.Of<DatePicker, DateTime>(nameof(MinimumDate), new DateTime(1900, 1, 1));
        public static readonly BindableProperty MaximumDateProperty = BP.Of<DatePicker, DateTime>(nameof(MaximumDate), new DateTime(2100, 12, 31));
        public static readonly BindableProperty FormatProperty = BP.Of<DatePicker, string>(nameof(Format), "d");
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class TimePicker : View
    {
        public static readonly BindableProperty TimeProperty = BP.Of<TimePicker, TimeSpan>(nameof(Time), mode: BindingMode.TwoWay);
        public static readonly BindableProperty FormatProperty = BP.Of<TimePicker, string>(nameof(Format), "t");
        public static readonly BindableProperty TextColorProperty = BP.Of<TimePicker, Color>(nameof(TextColor));
        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) => Value = value;
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BP.Of<Switch, bool>(nameof(IsToggled), false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BP.Of<Switch, Color>(nameof(OnColor));
        public static readonly BindableProperty ThumbColorProperty = BP.Of<Switch, Color>(nameof(ThumbColor));
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) => Value = value;
        public bool Value { get; }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BP.Of<CheckBox, bool>(nameof(IsChecked), false, BindingMode.TwoWay,
            (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BP.Of<CheckBox, Color>(nameof(Color));
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    [ContentProperty(nameof(Content))]
    public class RadioButton : View
    {
        public static readonly BindableProperty IsCheckedProperty = BP.Of<RadioButton, bool>(nameof(IsChecked), false, BindingMode.TwoWay, (b, o, n) => ((RadioButton)b).OnChecked((bool)n));
        public static readonly BindableProperty ContentProperty = BP.Of<RadioButton, object>(nameof(Content));
        public static readonly BindableProperty ValueProperty = BP.Of<RadioButton, object>(nameof(Value));
        public static readonly BindableProperty GroupNameProperty = BP.Of<RadioButton, string>(nameof(GroupName));
        public static readonly BindableProperty TextColorProperty = BP.Of<RadioButton, Color>(nameof(TextColor));
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        void OnChecked(bool value)
        {
            if (value && Parent != null)
                foreach (var other in Parent.Descendants().OfType<RadioButton>().Where(r => r != this && r.GroupName == GroupName))
                    other.IsChecked = false;
            CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
        }
    }

    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BP.Of<RefreshView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = BP.Of<RefreshView, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Of<RefreshView, object>(nameof(CommandParameter));
        public static readonly BindableProperty RefreshColorProperty = BP.Of<RefreshView, Color>(nameof(RefreshColor));
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }
        public event EventHandler Refreshing;

        public void SendRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) != false) Command?.Execute(CommandParameter);
        }
    }

    public class GraphicsView : View
    {
        public static readonly BindableProperty DrawableProperty = BP.Of<GraphicsView, IDrawable>(nameof(Drawable));
        public IDrawable Drawable { get => (IDrawable)GetValue(DrawableProperty); set => SetValue(DrawableProperty, value); }
        public void Invalidate() { }
    }

    public enum WebNavigationResult { Success = 1, Cancel = 2, Timeout = 3, Failure = 4 }
    public enum WebNavigationEvent { Back = 1, Forward = 2, NewPage = 3, Refresh = 4 }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url?.AbsoluteUri };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
        public override string ToString() => Url;
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
        public string BaseUrl { get; set; }
        public override string ToString() => BaseUrl ?? "about:blank";
    }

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
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result) : base(navigationEvent, source, url) => Result = result;
        public WebNavigationResult Result { get; }
    }

    public class WebView : View, IWebView
    {
        public static readonly BindableProperty SourceProperty = BP.Of<WebView, WebViewSource>(nameof(Source), changed: (b, o, n) => ((WebView)b).Loaded(n as WebViewSource));
        public static readonly BindableProperty CanGoBackProperty = BP.Of<WebView, bool>(nameof(CanGoBack));
        public static readonly BindableProperty CanGoForwardProperty = BP.Of<WebView, bool>(nameof(CanGoForward));
        readonly List<string> _history = new();
        readonly List<string> _scripts = new();

        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool CanGoBack => (bool)GetValue(CanGoBackProperty);
        public bool CanGoForward => (bool)GetValue(CanGoForwardProperty);
        public string Url => _history.LastOrDefault();
        public IReadOnlyList<string> Scripts => _scripts;
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;

        void Loaded(WebViewSource source)
        {
            if (source != null) GoTo(source.ToString(), WebNavigationEvent.NewPage, source);
        }

        public bool GoTo(string url, WebNavigationEvent kind = WebNavigationEvent.NewPage, WebViewSource source = null, WebNavigationResult result = WebNavigationResult.Success)
        {
            source ??= new UrlWebViewSource { Url = url };
            var e = new WebNavigatingEventArgs(kind, source, url);
            Navigating?.Invoke(this, e);
            if (e.Cancel) { Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, source, url, WebNavigationResult.Cancel)); return false; }
            if (kind == WebNavigationEvent.NewPage && result == WebNavigationResult.Success) _history.Add(url);
            SetValueCore(CanGoBackProperty, _history.Count > 1, false);
            Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, source, url, result));
            return true;
        }

        public void GoBack()
        {
            if (_history.Count < 2) return;
            _history.RemoveAt(_history.Count - 1);
            GoTo(Url, WebNavigationEvent.Back);
        }

        public void GoForward() { }
        public void Reload() { if (Url != null) GoTo(Url, WebNavigationEvent.Refresh); }
        public void Eval(string script) { _scripts.Add(script); Run(script); }
        public Task<string> EvaluateJavaScriptAsync(string script) { _scripts.Add(script); Run(script); return Task.FromResult<string>(null); }

        // The one script the stand-in browser acts on: the page sent to another address.
        void Run(string script)
        {
            var m = System.Text.RegularExpressions.Regex.Match(script, @"^\s*window\.location\.href\s*=\s*""([^""]*)"";?\s*$");
            if (m.Success) Dispatcher.Dispatch(() => GoTo(System.Text.RegularExpressions.Regex.Unescape(m.Groups[1].Value)));
        }
    }

    public enum SelectionMode { None, Single, Multiple }
    public enum ItemsUpdatingScrollMode { KeepItemsInView, KeepScrollOffset, KeepLastItemInView }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double VerticalDelta { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public class ScrollToRequestEventArgs : EventArgs
    {
        public ScrollToRequestEventArgs(int index, ScrollToPosition position, bool isAnimated) { Index = index; ScrollToPosition = position; IsAnimated = isAnimated; }
        public int Index { get; }
        public ScrollToPosition ScrollToPosition { get; }
        public bool IsAnimated { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout { }

    public class LinearItemsLayout : ItemsLayout
    {
        public LinearItemsLayout(ItemsLayoutOrientation orientation) => Orientation = orientation;
        public ItemsLayoutOrientation Orientation { get; }
        public double ItemSpacing { get; set; }
        public static readonly LinearItemsLayout Vertical = new(ItemsLayoutOrientation.Vertical);
        public static readonly LinearItemsLayout Horizontal = new(ItemsLayoutOrientation.Horizontal);
    }

    public class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout(ItemsLayoutOrientation orientation) => Orientation = orientation;
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : this(orientation) => Span = span;
        public ItemsLayoutOrientation Orientation { get; }
        public int Span { get; set; } = 1;
        public double HorizontalItemSpacing { get; set; }
        public double VerticalItemSpacing { get; set; }
    }

    public enum ItemsLayoutOrientation { Vertical, Horizontal }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Of<ItemsView, IEnumerable>(nameof(ItemsSource));
        public static readonly BindableProperty ItemTemplateProperty = BP.Of<ItemsView, DataTemplate>(nameof(ItemTemplate));
        public static readonly BindableProperty EmptyViewProperty = BP.Of<ItemsView, object>(nameof(EmptyView));
        public static readonly BindableProperty RemainingItemsThresholdProperty = BP.Of<ItemsView, int>(nameof(RemainingItemsThreshold), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BP.Of<ItemsView, ICommand>(nameof(RemainingItemsThresholdReachedCommand));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ItemsUpdatingScrollMode ItemsUpdatingScrollMode { get; set; }
        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
        public event EventHandler<ScrollToRequestEventArgs> ScrollToRequested;
        public event EventHandler RemainingItemsThresholdReached;

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            ScrollToRequested?.Invoke(this, new ScrollToRequestEventArgs(index, position, animate));
            SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = index, CenterItemIndex = index, LastVisibleItemIndex = index });
        }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => ScrollTo(ItemsSource?.Cast<object>().ToList().IndexOf(item) ?? -1, -1, position, animate);

        public void SendScrolled(ItemsViewScrolledEventArgs e) => Scrolled?.Invoke(this, e);

        public void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            RemainingItemsThresholdReachedCommand?.Execute(null);
        }
    }

    public abstract class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = BP.Of<StructuredItemsView, object>(nameof(Header));
        public static readonly BindableProperty FooterProperty = BP.Of<StructuredItemsView, object>(nameof(Footer));
        public static readonly BindableProperty ItemsLayoutProperty = BP.Of<StructuredItemsView, IItemsLayout>(nameof(ItemsLayout), LinearItemsLayout.Vertical);
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get; set; }
    }

    [System.ComponentModel.TypeConverter(typeof(ItemsLayoutTypeConverter))]
    public interface IItemsLayout { }

    /// <summary>"VerticalList" or "HorizontalList", as XAML names a list's layout.</summary>
    public class ItemsLayoutTypeConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            => (string)value == "HorizontalList" ? LinearItemsLayout.Horizontal : LinearItemsLayout.Vertical;
    }
    public enum ItemSizingStrategy { MeasureAllItems, MeasureFirstItem }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BP.Of<SelectableItemsView, SelectionMode>(nameof(SelectionMode));
        public static readonly BindableProperty SelectedItemProperty = BP.Of<SelectableItemsView, object>(nameof(SelectedItem), mode: BindingMode.TwoWay,
            changed: (b, o, n) => ((SelectableItemsView)b).Changed(o == null ? Array.Empty<object>() : new[] { o }, n == null ? Array.Empty<object>() : new[] { n }));
        public static readonly BindableProperty SelectedItemsProperty = BP.Of<SelectableItemsView, IList<object>>(nameof(SelectedItems), mode: BindingMode.OneWay);
        public static readonly BindableProperty SelectionChangedCommandProperty = BP.Of<SelectableItemsView, ICommand>(nameof(SelectionChangedCommand));
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BP.Of<SelectableItemsView, object>(nameof(SelectionChangedCommandParameter));
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<object> SelectedItems { get => (IList<object>)GetValue(SelectedItemsProperty) ?? new List<object>(); set => SetValue(SelectedItemsProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void Changed(IReadOnlyList<object> previous, IReadOnlyList<object> current)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
            if (SelectionChangedCommand?.CanExecute(SelectionChangedCommandParameter) != false) SelectionChangedCommand?.Execute(SelectionChangedCommandParameter);
        }
    }

    public class GroupableItemsView : SelectableItemsView
    {
        public bool IsGrouped { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataTemplate GroupFooterTemplate { get; set; }
    }

    public class CollectionView : GroupableItemsView { }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BP.Of<CarouselView, int>(nameof(Position), mode: BindingMode.TwoWay);
        public static readonly BindableProperty CurrentItemProperty = BP.Of<CarouselView, object>(nameof(CurrentItem), mode: BindingMode.TwoWay);
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool Loop { get; set; } = true;
        public Thickness PeekAreaInsets { get; set; }
        public IndicatorView IndicatorView { get; set; }
    }

    public class IndicatorView : View
    {
        public static readonly BindableProperty PositionProperty = BP.Of<IndicatorView, int>(nameof(Position), mode: BindingMode.TwoWay);
        public static readonly BindableProperty IndicatorColorProperty = BP.Of<IndicatorView, Color>(nameof(IndicatorColor));
        public static readonly BindableProperty SelectedIndicatorColorProperty = BP.Of<IndicatorView, Color>(nameof(SelectedIndicatorColor));
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
        public IEnumerable ItemsSource { get; set; }
    }
}
