// Stand-in for Xamarin.Forms: visual elements, views, gestures, pages, navigation and templates.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Make<NavigableElement, Style>("Style", changed: (b, o, n) =>
        {
            var e = (Element)b;
            e.implicitStyle?.Unapply(e);
            e.implicitStyle = null;
            ((Style)o)?.Unapply(e);
            ((Style)n)?.Apply(e);
        });

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        public INavigation Navigation => new NavigationProxy(this);
    }

    public class VisualElement : NavigableElement
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Make<VisualElement, Color>("BackgroundColor");
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Make<VisualElement, double>("HeightRequest", -1.0);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Make<VisualElement, double>("WidthRequest", -1.0);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Make<VisualElement, double>("MinimumHeightRequest", -1.0);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Make<VisualElement, double>("MinimumWidthRequest", -1.0);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Make<VisualElement, bool>("IsVisible", true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Make<VisualElement, bool>("IsEnabled", true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Make<VisualElement, double>("Opacity", 1.0);
        public static readonly BindableProperty RotationProperty = BindableProperty.Make<VisualElement, double>("Rotation");
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Make<VisualElement, FlowDirection>("FlowDirection");
        public static readonly BindableProperty WidthProperty = BindableProperty.Make<VisualElement, double>("Width", -1.0);
        public static readonly BindableProperty HeightProperty = BindableProperty.Make<VisualElement, double>("Height", -1.0);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Make<VisualElement, bool>("IsFocused");

        ResourceDictionary resources;

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && IsEnabledCore; set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public double X { get; private set; }
        public double Y { get; private set; }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        internal virtual bool IsEnabledCore => true;

        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null) Resources = new ResourceDictionary();
                return resources;
            }
            set { resources = value; value.Owner = this; RefreshResources(); }
        }

        internal override ResourceDictionary OwnResources => resources;

        public event EventHandler SizeChanged;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public bool Focus()
        {
            if (IsFocused) return true;
            SetValue(IsFocusedProperty, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValue(IsFocusedProperty, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        /// <summary>Gives the element its place; a new size raises SizeChanged and lays out the children.</summary>
        public void Layout(Rectangle bounds)
        {
            X = bounds.X; Y = bounds.Y;
            if (bounds.Width == Width && bounds.Height == Height) return;
            SetValue(WidthProperty, bounds.Width);
            SetValue(HeightProperty, bounds.Height);
            OnSizeAllocated(bounds.Width, bounds.Height);
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
            foreach (var c in LogicalChildren.ToList()) ArrangeChild(c);
        }

        internal void ArrangeChild(Element child)
        {
            if (!(child is VisualElement v) || Width <= 0) return;
            var pad = this is Layout l ? l.Padding : this is Page p ? p.Padding : default(Thickness);
            var m = v is View view ? view.Margin : default(Thickness);
            var w = v.WidthRequest >= 0 ? v.WidthRequest : Math.Max(0, Width - pad.HorizontalThickness - m.HorizontalThickness);
            var h = v.HeightRequest >= 0 ? v.HeightRequest : Math.Max(0, Height - pad.VerticalThickness - m.VerticalThickness);
            v.Layout(new Rectangle(pad.Left + m.Left, pad.Top + m.Top, w, h));
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Make<View, Thickness>("Margin");
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Make<View, LayoutOptions>("HorizontalOptions", LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Make<View, LayoutOptions>("VerticalOptions", LayoutOptions.Fill);

        public View() { GestureRecognizers = GestureElement.Recognizers(this); }

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        internal override IEnumerable<Element> ContextChildren => LogicalChildren.Concat(GestureRecognizers.OfType<Element>());
    }

    public class GestureElement : Element
    {
        public GestureElement() { GestureRecognizers = Recognizers(this); }

        public IList<IGestureRecognizer> GestureRecognizers { get; }

        internal override IEnumerable<Element> ContextChildren => LogicalChildren.Concat(GestureRecognizers.OfType<Element>());

        internal static IList<IGestureRecognizer> Recognizers(Element owner)
        {
            var g = new ObservableCollection<IGestureRecognizer>();
            g.CollectionChanged += (s, e) =>
            {
                foreach (var r in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>()) r.Parent = owner;
            };
            return g;
        }
    }

    public interface IGestureRecognizer : INotifyPropertyChanged { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Make<TapGestureRecognizer, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Make<TapGestureRecognizer, object>("CommandParameter");
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Make<TapGestureRecognizer, int>("NumberOfTapsRequired", 1);

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }

        public event EventHandler Tapped;

        /// <summary>A tap on the view: runs the command, then raises Tapped.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendTapped(Element sender)
        {
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public class PanGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;
    }

    public class PanUpdatedEventArgs : EventArgs { }

    public sealed class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;
    }

    public class PinchGestureUpdatedEventArgs : EventArgs { }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
    }

    /// <summary>An element's navigation: the stack of the nearest navigation page, and the application's modal stack.</summary>
    internal class NavigationProxy : INavigation
    {
        readonly Element owner;
        public NavigationProxy(Element owner) { this.owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (var e = owner; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                return Application.Current?.MainPage as NavigationPage;
            }
        }

        NavigationPage NavOrThrow => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        static List<Page> Modals => Application.Current.Modals;

        public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? (owner is Page p ? new List<Page> { p } : new List<Page>());
        public IReadOnlyList<Page> ModalStack => Modals.ToList();
        public Task PushAsync(Page page) => NavOrThrow.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => NavOrThrow.PushAsync(page);
        public Task<Page> PopAsync() => NavOrThrow.PopAsync();
        public Task<Page> PopAsync(bool animated) => NavOrThrow.PopAsync();
        public Task PopToRootAsync() => NavOrThrow.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => NavOrThrow.PopToRootAsync();
        public void InsertPageBefore(Page page, Page before) => NavOrThrow.InsertPageBefore(page, before);
        public void RemovePage(Page page) => NavOrThrow.RemovePage(page);
        public Task PushModalAsync(Page page, bool animated) => PushModalAsync(page);
        public Task<Page> PopModalAsync(bool animated) => PopModalAsync();

        public Task PushModalAsync(Page page)
        {
            var app = Application.Current;
            var shown = app.Started;
            if (shown) DeviceHooks.TopPage?.SendDisappearing();
            Modals.Add(page);
            page.Parent = app;
            if (shown) page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            var app = Application.Current;
            if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = Modals[Modals.Count - 1];
            if (app.Started) page.SendDisappearing();
            Modals.RemoveAt(Modals.Count - 1);
            page.Parent = null;
            if (app.Started) (Modals.Count > 0 ? Modals[Modals.Count - 1] : app.MainPage)?.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Make<Page, string>("Title");
        public static readonly BindableProperty PaddingProperty = BindableProperty.Make<Page, Thickness>("Padding");
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Make<Page, bool>("IsBusy");

        internal bool Appeared;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in LogicalChildren.ToList()) ArrangeChild(c);
        }

        protected override void OnSizeAllocated(double width, double height) => LayoutChildren(Padding.Left, Padding.Top, width, height);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SendAppearing()
        {
            if (Appeared) return;
            Appeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            if (Width <= 0) Layout(new Rectangle(0, 0, DeviceHooks.ScreenSize.Width, DeviceHooks.ScreenSize.Height));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SendDisappearing()
        {
            if (!Appeared) return;
            Appeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var a = new AlertArguments(title, message, accept, cancel);
            DeviceHooks.Raise(a);
            return a.Result;
        }

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);
    }

    public class TemplatedPage : Page
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Make<TemplatedPage, ControlTemplate>("ControlTemplate",
            changed: (b, o, n) => ((TemplatedPage)b).TemplateRoot = Templating.Apply((Element)b, ((TemplatedPage)b).TemplateRoot, (ControlTemplate)n));

        internal Element TemplateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }
    }

    [ContentProperty("Content")]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Make<ContentPage, View>("Content", changed: Templating.ContentChanged);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public override IEnumerable<Element> LogicalChildren => Templating.Children(TemplateRoot, Content);
    }

    internal static class Templating
    {
        public static void ContentChanged(BindableObject b, object o, object n)
        {
            var e = (Element)b;
            e.Disown((Element)o);
            e.Adopt((Element)n);
        }

        public static IEnumerable<Element> Children(Element templateRoot, Element content)
            => templateRoot != null ? new[] { templateRoot } : content != null ? new[] { content } : Enumerable.Empty<Element>();

        /// <summary>Builds a control template's content for an owner; its presenters show the owner's Content.</summary>
        public static Element Apply(Element owner, Element oldRoot, ControlTemplate template)
        {
            owner.Disown(oldRoot);
            var root = template?.CreateContent() as Element;
            if (root == null) return null;
            root.TemplatedParent = owner;
            owner.Adopt(root);
            foreach (var e in Walk(root).ToList())
            {
                e.ReapplyBindings(false);
                if (e is ContentPresenter p && !p.IsSet(ContentPresenter.ContentProperty)) p.SetBinding(ContentPresenter.ContentProperty, new TemplateBinding("Content"));
            }
            return root;
        }

        static IEnumerable<Element> Walk(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(Walk));
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Attached<NavigationPage, bool>("HasNavigationBar", true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.Attached<NavigationPage, string>("BackButtonTitle");

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Push(root); }

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);

        public Page CurrentPage => Stack.LastOrDefault();
        public Page RootPage => Stack.FirstOrDefault();

        public override IEnumerable<Element> LogicalChildren => Stack.ToList();

        void Push(Page page)
        {
            Stack.Add(page);
            Adopt(page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack");
            if (Appeared) CurrentPage?.SendDisappearing();
            Push(page);
            if (Appeared) page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            if (Appeared) page.SendDisappearing();
            Stack.Remove(page);
            Disown(page);
            if (Appeared) CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.CompletedTask;
            if (Appeared) CurrentPage.SendDisappearing();
            foreach (var p in Stack.Skip(1).ToList()) { Stack.Remove(p); Disown(p); }
            if (Appeared) CurrentPage.SendAppearing();
            return Task.CompletedTask;
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            var i = Stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            Stack.Insert(i, page);
            Adopt(page);
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage && Stack.Count > 1) { PopAsync(); return; }
            if (Stack.Count > 1 && Stack.Remove(page)) Disown(page);
        }

        public override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        public override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count > 1) { PopAsync(); return true; }
            return base.OnBackButtonPressed();
        }
    }

    public abstract class ElementTemplate
    {
        internal Func<object> LoadTemplate;
        protected ElementTemplate() { }
        protected ElementTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        protected ElementTemplate(Type type) { LoadTemplate = () => Activator.CreateInstance(type); }

        public object CreateContent() => LoadTemplate?.Invoke();
    }

    [ContentProperty("LoadTemplate")]
    public class ControlTemplate : ElementTemplate
    {
        public ControlTemplate() { }
        public ControlTemplate(Type type) : base(type) { }
        public ControlTemplate(Func<object> createTemplate) : base(createTemplate) { }
    }

    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public class DataTemplate : ElementTemplate, IDataTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Type type) : base(type) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }

        Func<object> IDataTemplate.LoadTemplate { get => LoadTemplate; set => LoadTemplate = value; }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            return t is DataTemplateSelector s ? s.SelectTemplate(item, container) : t;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    internal static class TemplateExtensions
    {
        /// <summary>The view of a data template for an item (a selector picks the template), with the item as binding context.</summary>
        internal static Element Realize(this DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector s) template = s.SelectTemplate(item, container);
            var content = template?.CreateContent() as Element;
            if (content != null) content.BindingContext = item;
            return content;
        }
    }
}
