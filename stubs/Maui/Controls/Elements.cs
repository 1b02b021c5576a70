// Stand-in for Microsoft.Maui.Controls: the element tree (Element, VisualElement, View, layouts) with inherited binding context and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    public class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Element _owner;
        public ElementCollection(Element owner) => _owner = owner;
        protected override void InsertItem(int index, T item) { if (item is Element e) e.Parent = _owner; base.InsertItem(index, item); }
        protected override void SetItem(int index, T item) { if (this[index] is Element o) o.Parent = null; if (item is Element e) e.Parent = _owner; base.SetItem(index, item); }
        protected override void RemoveItem(int index) { if (this[index] is Element o && o.Parent == _owner) o.Parent = null; base.RemoveItem(index); }
        protected override void ClearItems() { foreach (var o in this.OfType<Element>()) if (o.Parent == _owner) o.Parent = null; base.ClearItems(); }
    }

    public class Element : BindableObject, IElement
    {
        Element _parent;
        readonly Dictionary<string, object> _names = new();
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element));
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element));

        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string StyleId { get; set; }
        public IElementHandler Handler { get; set; }
        public event EventHandler ParentChanged;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                if (value != null) InheritContext(value.BindingContext);
                if (value != null && Handler == null) Handler = StandIn.Handlers.Create?.Invoke(this);
                foreach (var e in Descendants().Prepend(this)) e.ReapplyRelative();
                OnParentSet();
                ParentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnParentSet() { }

        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        internal override IEnumerable<BindableObject> ContextChildren() => LogicalChildren;

        public void RegisterName(string name, object scopedElement) => _names[name] = scopedElement;

        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e._names.TryGetValue(name, out var o)) return o;
            return Descendants().FirstOrDefault(d => d.StyleId == name);
        }

        public T FindByName<T>(string name) => (T)FindByName(name);

        public IEnumerable<Element> Descendants() => LogicalChildren.SelectMany(c => new[] { c }.Concat(c.Descendants()));

        internal bool TryFindResource(string key, out object value)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e is VisualElement ve && ve.HasResources && ve.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return Application.Current?.Resources.TryGetValue(key, out value) == true;
        }
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement),
            propertyChanged: (b, o, n) => { (o as Style)?.Unapply(b); (n as Style)?.Apply(b); });
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IList<string> StyleClass { get; set; }

        public INavigation Navigation => this is Page p ? p.NavigationProxy : (Parent as NavigableElement)?.Navigation ?? new NavigationProxy(null);
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : NavigableElement, IView
    {
        static BindableProperty P<T>(string name, object def = null, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(VisualElement), def, mode, propertyChanged: changed);

        public static readonly BindableProperty IsVisibleProperty = P<bool>(nameof(IsVisible), true);
        public static readonly BindableProperty IsEnabledProperty = P<bool>(nameof(IsEnabled), true);
        public static readonly BindableProperty InputTransparentProperty = P<bool>(nameof(InputTransparent));
        public static readonly BindableProperty OpacityProperty = P<double>(nameof(Opacity), 1d);
        public static readonly BindableProperty BackgroundColorProperty = P<Color>(nameof(BackgroundColor));
        public static readonly BindableProperty BackgroundProperty = P<Brush>(nameof(Background));
        public static readonly BindableProperty WidthRequestProperty = P<double>(nameof(WidthRequest), -1d, changed: (b, o, n) => ((VisualElement)b).Resize());
        public static readonly BindableProperty HeightRequestProperty = P<double>(nameof(HeightRequest), -1d, changed: (b, o, n) => ((VisualElement)b).Resize());
        public static readonly BindableProperty MinimumWidthRequestProperty = P<double>(nameof(MinimumWidthRequest), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = P<double>(nameof(MinimumHeightRequest), -1d);
        public static readonly BindableProperty MaximumHeightRequestProperty = P<double>(nameof(MaximumHeightRequest), double.PositiveInfinity);
        public static readonly BindableProperty WidthProperty = P<double>(nameof(Width), -1d);
        public static readonly BindableProperty HeightProperty = P<double>(nameof(Height), -1d);
        public static readonly BindableProperty XProperty = P<double>(nameof(X));
        public static readonly BindableProperty YProperty = P<double>(nameof(Y));
        public static readonly BindableProperty TranslationXProperty = P<double>(nameof(TranslationX));
        public static readonly BindableProperty TranslationYProperty = P<double>(nameof(TranslationY));
        public static readonly BindableProperty RotationProperty = P<double>(nameof(Rotation));
        public static readonly BindableProperty ScaleProperty = P<double>(nameof(Scale), 1d);
        public static readonly BindableProperty IsFocusedProperty = P<bool>(nameof(IsFocused));
        public static readonly BindableProperty ZIndexProperty = P<int>(nameof(ZIndex));
        public static readonly BindableProperty ShadowProperty = P<Shadow>(nameof(Shadow));
        public static readonly BindableProperty FlowDirectionProperty = P<FlowDirection>(nameof(FlowDirection));

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MaximumHeightRequest { get => (double)GetValue(MaximumHeightRequestProperty); set => SetValue(MaximumHeightRequestProperty, value); }
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public double X => (double)GetValue(XProperty);
        public double Y => (double)GetValue(YProperty);
        public Rect Bounds => new Rect(X, Y, Width, Height);
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public int ZIndex { get => (int)GetValue(ZIndexProperty); set => SetValue(ZIndexProperty, value); }
        public Shadow Shadow { get => (Shadow)GetValue(ShadowProperty); set => SetValue(ShadowProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
        public new IViewHandler Handler { get => base.Handler as IViewHandler; set => base.Handler = value; }
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

        ResourceDictionary _resources;
        internal bool HasResources => _resources != null;
        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }

        public event EventHandler SizeChanged;
        public event EventHandler MeasureInvalidated;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler Loaded;
        public event EventHandler Unloaded;

        void Resize() => Layout(new Rect(X, Y, WidthRequest, HeightRequest));

        public void Layout(Rect bounds)
        {
            var changed = bounds.Width != Width || bounds.Height != Height;
            SetValueCore(XProperty, bounds.X, false);
            SetValueCore(YProperty, bounds.Y, false);
            SetValueCore(WidthProperty, bounds.Width, false);
            SetValueCore(HeightProperty, bounds.Height, false);
            if (changed) { OnSizeAllocated(bounds.Width, bounds.Height); SizeChanged?.Invoke(this, EventArgs.Empty); }
        }

        protected virtual void OnSizeAllocated(double width, double height) { }

        public void InvalidateMeasure() => MeasureInvalidated?.Invoke(this, EventArgs.Empty);

        protected virtual void InvalidateMeasureOverride() => InvalidateMeasure();

        public bool Focus()
        {
            if (!IsEnabled) return false;
            SetValueCore(IsFocusedProperty, true, false);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValueCore(IsFocusedProperty, false, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        internal void SendLoaded() => Loaded?.Invoke(this, EventArgs.Empty);
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        ElementCollection<IGestureRecognizer> _gestures;
        public IList<IGestureRecognizer> GestureRecognizers => _gestures ??= new ElementCollection<IGestureRecognizer>(this);

        public override IEnumerable<Element> LogicalChildren => _gestures?.OfType<Element>() ?? Enumerable.Empty<Element>();
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : View
    {
        public void ForceLayout() => InvalidateMeasure();
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
            propertyChanged: (b, o, n) => { if (o is Element e) e.Parent = null; if (n is Element c) c.Parent = (Element)b; });
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ContentView));
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(ContentView));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Content != null ? new[] { Content } : Array.Empty<Element>());
    }

    public class Border : ContentView, IBorderView
    {
        public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(Border));
        public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(Border), 1d);
        public static readonly BindableProperty StrokeShapeProperty = BindableProperty.Create(nameof(StrokeShape), typeof(Shapes.Shape), typeof(Border));
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public Shapes.Shape StrokeShape { get => (Shapes.Shape)GetValue(StrokeShapeProperty); set => SetValue(StrokeShapeProperty, value); }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame));
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    public class ScrollView : ContentView
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView));
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public event EventHandler<ScrolledEventArgs> Scrolled;

        public Task ScrollToAsync(double x, double y, bool animated)
        {
            ScrollX = x; ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.CompletedTask;
        }

        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
            => ScrollToAsync(0, element is VisualElement v ? v.Y : 0, animated);
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout : View
    {
        readonly ElementCollection<IView> _children;
        protected Layout() => _children = new ElementCollection<IView>(this);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout));
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public IList<IView> Children => _children;
        public int Count => _children.Count;
        public IView this[int index] { get => _children[index]; set => _children[index] = value; }
        public void Add(IView child) => _children.Add(child);
        public bool Remove(IView child) => _children.Remove(child);
        public void Insert(int index, IView child) => _children.Insert(index, child);
        public void Clear() => _children.Clear();
        public void ForceLayout() => InvalidateMeasure();
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_children.OfType<Element>());
    }

    public abstract class StackBase : Layout
    {
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackBase));
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class StackLayout : StackBase
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout));
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    }

    public class VerticalStackLayout : StackBase { }
    public class HorizontalStackLayout : StackBase { }
    public class AbsoluteLayout : Layout { }
    public class FlexLayout : Layout { }

    public class Grid : Layout
    {
        static BindableProperty A(string name, int def = 0) => BindableProperty.CreateAttached(name, typeof(int), typeof(Grid), def);
        public static readonly BindableProperty RowProperty = A("Row");
        public static readonly BindableProperty ColumnProperty = A("Column");
        public static readonly BindableProperty RowSpanProperty = A("RowSpan", 1);
        public static readonly BindableProperty ColumnSpanProperty = A("ColumnSpan", 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid));
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid));
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get; set; } = new();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new();
        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static void SetRow(BindableObject b, int v) => b.SetValue(RowProperty, v);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject b, int v) => b.SetValue(ColumnProperty, v);
        public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
        public static void SetRowSpan(BindableObject b, int v) => b.SetValue(RowSpanProperty, v);
        public static int GetColumnSpan(BindableObject b) => (int)b.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(BindableObject b, int v) => b.SetValue(ColumnSpanProperty, v);

        public void Add(IView view, int column, int row = 0)
        {
            if (view is BindableObject b) { SetColumn(b, column); SetRow(b, row); }
            Add(view);
        }
    }

    public sealed class RowDefinition : BindableObject
    {
        public RowDefinition() { }
        public RowDefinition(GridLength height) => Height = height;
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) => Width = width;
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public sealed class RowDefinitionCollection : List<RowDefinition>
    {
        public RowDefinitionCollection(params RowDefinition[] definitions) : base(definitions) { }
    }

    public sealed class ColumnDefinitionCollection : List<ColumnDefinition>
    {
        public ColumnDefinitionCollection(params ColumnDefinition[] definitions) : base(definitions) { }
    }

    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new(LayoutAlignment.Fill, true);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public class Shadow : Element
    {
        public Brush Brush { get; set; }
        public Point Offset { get; set; }
        public float Radius { get; set; }
        public float Opacity { get; set; }
    }
}
