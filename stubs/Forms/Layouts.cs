// Stand-in for Xamarin.Forms: layouts (StackLayout, Grid, ScrollView, Frame, ContentView, RelativeLayout) and their children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>A child list whose members get the owner as parent; adding a child already in it does nothing, as in Xamarin.Forms.</summary>
    internal class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { if (Contains(item)) return; base.InsertItem(index, item); owner.Adopt(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); owner.Disown(item); }
        protected override void SetItem(int index, T item) { owner.Disown(this[index]); base.SetItem(index, item); owner.Adopt(item); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var i in old) owner.Disown(i); }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Make<Layout, Thickness>("Padding");
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Make<Layout, bool>("IsClippedToBounds");

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in LogicalChildren.ToList()) ArrangeChild(c);
        }

        protected override void OnSizeAllocated(double width, double height)
            => LayoutChildren(Padding.Left, Padding.Top, width - Padding.HorizontalThickness, height - Padding.VerticalThickness);
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        internal readonly ElementCollection<T> children;
        protected Layout() { children = new ElementCollection<T>(this); }
        public IList<T> Children => children;
        public override IEnumerable<Element> LogicalChildren => children.ToList();
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Make<StackLayout, StackOrientation>("Orientation");
        public static readonly BindableProperty SpacingProperty = BindableProperty.Make<StackLayout, double>("Spacing", 6.0);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public interface IGridList<T> : IList<T> where T : View
    {
        void Add(View view, int left, int top);
        void Add(View view, int left, int right, int top, int bottom);
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Make<RowDefinition, GridLength>("Height", GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Make<ColumnDefinition, GridLength>("Width", GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public class DefinitionCollection<T> : ObservableCollection<T> where T : BindableObject { }

    [TypeConverter(typeof(RowDefinitionCollectionTypeConverter))]
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }

    [TypeConverter(typeof(ColumnDefinitionCollectionTypeConverter))]
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

    public sealed class RowDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new RowDefinitionCollection();
            foreach (var p in value.Split(',')) c.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(p) });
            return c;
        }
    }

    public sealed class ColumnDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new ColumnDefinitionCollection();
            foreach (var p in value.Split(',')) c.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(p) });
            return c;
        }
    }

    public partial class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.Attached<Grid, int>("Row");
        public static readonly BindableProperty ColumnProperty = BindableProperty.Attached<Grid, int>("Column");
        public static readonly BindableProperty RowSpanProperty = BindableProperty.Attached<Grid, int>("RowSpan", 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Attached<Grid, int>("ColumnSpan", 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Make<Grid, double>("RowSpacing", 6.0);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Make<Grid, double>("ColumnSpacing", 6.0);
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Make<Grid, RowDefinitionCollection>("RowDefinitions");
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Make<Grid, ColumnDefinitionCollection>("ColumnDefinitions");

        readonly GridChildren gridChildren;

        public Grid()
        {
            gridChildren = new GridChildren(this);
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        public new IGridList<View> Children => gridChildren;

        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        class GridChildren : IGridList<View>
        {
            readonly Grid grid;
            public GridChildren(Grid grid) { this.grid = grid; }
            IList<View> List => grid.children;

            public void Add(View view, int left, int top) => Add(view, left, left + 1, top, top + 1);

            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left); SetRow(view, top);
                SetColumnSpan(view, right - left); SetRowSpan(view, bottom - top);
                List.Add(view);
            }

            public View this[int index] { get => List[index]; set => List[index] = value; }
            public int Count => List.Count;
            public bool IsReadOnly => false;
            public void Add(View item) => List.Add(item);
            public void Clear() => List.Clear();
            public bool Contains(View item) => List.Contains(item);
            public void CopyTo(View[] array, int arrayIndex) => List.CopyTo(array, arrayIndex);
            public IEnumerator<View> GetEnumerator() => List.GetEnumerator();
            public int IndexOf(View item) => List.IndexOf(item);
            public void Insert(int index, View item) => List.Insert(index, item);
            public bool Remove(View item) => List.Remove(item);
            public void RemoveAt(int index) => List.RemoveAt(index);
            IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
        }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Make<ScrollView, View>("Content", changed: Templating.ContentChanged);
        public static readonly BindableProperty OrientationProperty = BindableProperty.Make<ScrollView, ScrollOrientation>("Orientation");

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public Size ContentSize => Content == null ? default : new Size(Math.Max(0, Content.Width), Math.Max(0, Content.Height));

        public override IEnumerable<Element> LogicalChildren => Templating.Children(null, Content);

        public event EventHandler<ScrolledEventArgs> Scrolled;

        public Task ScrollToAsync(double x, double y, bool animated)
        {
            ScrollX = x; ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.CompletedTask;
        }

        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
            => ScrollToAsync(ScrollX, element is VisualElement v ? Math.Max(0, v.Y) : ScrollY, animated);
    }

    [ContentProperty("Content")]
    public class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Make<ContentView, View>("Content", changed: Templating.ContentChanged);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => Templating.Children(TemplateRoot, Content);
    }

    public class TemplatedView : Layout
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Make<TemplatedView, ControlTemplate>("ControlTemplate",
            changed: (b, o, n) => ((TemplatedView)b).TemplateRoot = Templating.Apply((Element)b, ((TemplatedView)b).TemplateRoot, (ControlTemplate)n));
        internal Element TemplateRoot;
        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }
    }

    [ContentProperty("Content")]
    public class ContentPresenter : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Make<ContentPresenter, View>("Content", changed: Templating.ContentChanged);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => Templating.Children(null, Content);
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Make<Frame, bool>("HasShadow", true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Make<Frame, float>("CornerRadius", -1f);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Make<Frame, Color>("BorderColor");

        public Frame() { Padding = new Thickness(20); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }

    public enum ConstraintType { RelativeToParent, RelativeToView, Constant }

    public sealed class Constraint
    {
        internal Func<RelativeLayout, double> Measure;
        public static Constraint Constant(double size) => new Constraint { Measure = _ => size };
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint { Measure = measure };
        public static Constraint RelativeToView(View view, Func<RelativeLayout, View, double> measure) => new Constraint { Measure = p => measure(p, view) };
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.Attached<RelativeLayout, Constraint>("XConstraint");
        public static readonly BindableProperty YConstraintProperty = BindableProperty.Attached<RelativeLayout, Constraint>("YConstraint");
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.Attached<RelativeLayout, Constraint>("WidthConstraint");
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.Attached<RelativeLayout, Constraint>("HeightConstraint");

        public static Constraint GetXConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(XConstraintProperty);
        public static Constraint GetYConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(YConstraintProperty);
        public static Constraint GetWidthConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(WidthConstraintProperty);
        public static Constraint GetHeightConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(HeightConstraintProperty);
        public static void SetXConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(XConstraintProperty, value);
        public static void SetYConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(YConstraintProperty, value);
        public static void SetWidthConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(WidthConstraintProperty, value);
        public static void SetHeightConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(HeightConstraintProperty, value);

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in Children)
            {
                double M(Constraint k, double d) => k?.Measure(this) ?? d;
                c.Layout(new Rectangle(M(GetXConstraint(c), 0), M(GetYConstraint(c), 0),
                    M(GetWidthConstraint(c), c.WidthRequest >= 0 ? c.WidthRequest : width), M(GetHeightConstraint(c), c.HeightRequest >= 0 ? c.HeightRequest : height)));
            }
        }
    }

    [ContentProperty("Content")]
    public partial class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Make<RefreshView, bool>("IsRefreshing", false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshColorProperty = BindableProperty.Make<RefreshView, Color>("RefreshColor");

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }
    }
}
