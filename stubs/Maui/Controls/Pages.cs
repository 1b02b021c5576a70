// Stand-in for Microsoft.Maui.Controls: Application, pages, navigation stacks (push, pop, modal), toolbar items and alerts that wait for an answer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.StandIn;

namespace Microsoft.Maui.Controls
{
    public class Application : Element, IApplication
    {
        Page _mainPage;
        ResourceDictionary _resources;
        internal readonly List<Page> Modals = new();

        public Application() => Current = this;

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        public AppTheme UserAppTheme { get; set; }
        public AppTheme RequestedTheme => UserAppTheme == AppTheme.Unspecified ? AppTheme.Light : UserAppTheme;
        public event EventHandler<AppThemeChangedEventArgs> RequestedThemeChanged;

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                var old = _mainPage;
                Modals.Clear();
                _mainPage = value;
                if (value != null) value.Parent = this;
                old?.SendDisappearing();
                value?.SendAppearing();
                OnPropertyChanged();
            }
        }

        public override IEnumerable<Element> LogicalChildren => _mainPage != null ? new Element[] { _mainPage } : Array.Empty<Element>();

        public Page VisiblePage => Modals.LastOrDefault() ?? _mainPage;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        protected virtual Window CreateWindow(IActivationState activationState) => new Window(MainPage);

        internal void SendStart()
        {
            var window = CreateWindow(null);
            if (window?.Page != null && MainPage != window.Page) MainPage = window.Page;
            OnStart();
        }

        internal void SendSleep() => OnSleep();
        internal void SendResume() => OnResume();
    }

    public interface IActivationState { }

    public class Window : Element, IWindow
    {
        public Window() { }
        public Window(Page page) => Page = page;
        public Page Page { get; set; }
    }

    public class AppThemeChangedEventArgs : EventArgs
    {
        public AppThemeChangedEventArgs(AppTheme appTheme) => RequestedTheme = appTheme;
        public AppTheme RequestedTheme { get; }
    }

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

    internal sealed class NavigationProxy : INavigation
    {
        readonly Page _page;
        public NavigationProxy(Page page) => _page = page;

        NavigationPage Nav
        {
            get
            {
                for (Element e = _page; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                return null;
            }
        }

        static List<Page> Modals => Application.Current?.Modals ?? new List<Page>();

        public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? (_page != null ? new List<Page> { _page } : new List<Page>());
        public IReadOnlyList<Page> ModalStack => Modals.ToList();

        NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public Task PushAsync(Page page) => RequireNav.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => PushAsync(page);
        public Task<Page> PopAsync() => Nav?.PopAsync() ?? Task.FromResult<Page>(null);
        public Task<Page> PopAsync(bool animated) => PopAsync();
        public Task PopToRootAsync() => Nav?.PopToRootAsync() ?? Task.CompletedTask;
        public Task PopToRootAsync(bool animated) => PopToRootAsync();

        public Task PushModalAsync(Page page)
        {
            var app = Application.Current;
            var old = app.VisiblePage;
            page.Parent = app;
            app.Modals.Add(page);
            Dispatching.Dispatcher.Main.PageOpened();
            old?.SendDisappearing();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PushModalAsync(Page page, bool animated) => PushModalAsync(page);

        public Task<Page> PopModalAsync()
        {
            var app = Application.Current;
            var page = app?.Modals.LastOrDefault();
            if (page == null) return Task.FromResult<Page>(null);
            app.Modals.Remove(page);
            Dispatching.Dispatcher.Main.PageClosed();
            page.SendDisappearing();
            page.Parent = null;
            app.VisiblePage?.SendAppearing();
            return Task.FromResult(page);
        }

        public Task<Page> PopModalAsync(bool animated) => PopModalAsync();
        public void InsertPageBefore(Page page, Page before) => RequireNav.Insert(page, before);
        public void RemovePage(Page page) => RequireNav.Remove(page);
    }

    public partial class Page : VisualElement
    {
        internal readonly NavigationProxy NavigationProxy;
        readonly ElementCollection<ToolbarItem> _toolbarItems;
        bool _appeared;

        public Page()
        {
            NavigationProxy = new NavigationProxy(this);
            _toolbarItems = new ElementCollection<ToolbarItem>(this);
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page));
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems => _toolbarItems;
        public bool IsAppeared => _appeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler<NavigatedToEventArgs> NavigatedTo;

        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_toolbarItems);

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal virtual IEnumerable<Page> VisibleChildren => Enumerable.Empty<Page>();

        public void SendAppearing()
        {
            if (_appeared) return;
            _appeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            SendLoaded();
            NavigatedTo?.Invoke(this, new NavigatedToEventArgs());
            foreach (var c in VisibleChildren) c.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_appeared) return;
            foreach (var c in VisibleChildren) c.SendDisappearing();
            _appeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public Task DisplayAlert(string title, string message, string cancel) => Alert.Show(this, title, message, cancel);

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => await Alert.Show(this, title, message, cancel, accept) == accept;

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => Alert.Show(this, title, null, new[] { cancel, destruction }.Concat(buttons).Where(b => b != null).ToArray());

        public Task DisplayAlertAsync(string title, string message, string cancel) => DisplayAlert(title, message, cancel);
        public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel) => DisplayAlert(title, message, accept, cancel);
    }

    public class NavigatedToEventArgs : EventArgs { }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
            propertyChanged: (b, o, n) => { if (o is Element e) e.Parent = null; if (n is Element c) c.Parent = (Element)b; });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Content != null ? new[] { Content } : Array.Empty<Element>());
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new();

        public NavigationPage() { }
        public NavigationPage(Page root) => Add(root);

        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage));
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage));
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage));
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage));
        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(BindableObject page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static View GetTitleView(BindableObject page) => (View)page.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject page, View value) => page.SetValue(TitleViewProperty, value);
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public Page RootPage => Stack.FirstOrDefault();
        public Page CurrentPage => Stack.LastOrDefault();
        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Stack);
        internal override IEnumerable<Page> VisibleChildren => Stack.Count > 0 ? new[] { CurrentPage } : Enumerable.Empty<Page>();

        void Add(Page page) { page.Parent = this; Stack.Add(page); }

        internal void Insert(Page page, Page before) { page.Parent = this; Stack.Insert(Stack.IndexOf(before), page); }
        internal void Remove(Page page) { if (page == CurrentPage) { PopAsync(); return; } Stack.Remove(page); page.Parent = null; }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var old = CurrentPage;
            Add(page);
            Dispatching.Dispatcher.Main.PageOpened();
            if (IsAppeared) { old?.SendDisappearing(); page.SendAppearing(); }
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count < 2) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            Stack.RemoveAt(Stack.Count - 1);
            Dispatching.Dispatcher.Main.PageClosed();
            page.SendDisappearing();
            page.Parent = null;
            if (IsAppeared) CurrentPage.SendAppearing();
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        public async Task PopToRootAsync() { while (Stack.Count > 1) await PopAsync(); }
        public Task PopToRootAsync(bool animated) => PopToRootAsync();

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count < 2) return false;
            PopAsync();
            return true;
        }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) => Page = page;
        public Page Page { get; }
    }

    [ContentProperty(nameof(Children))]
    public abstract class MultiPage<T> : Page where T : Page
    {
        readonly ElementCollection<T> _children;
        T _current;

        protected MultiPage()
        {
            _children = new ElementCollection<T>(this);
            _children.CollectionChanged += (_, _) => { if (_current == null || !_children.Contains(_current)) CurrentPage = _children.FirstOrDefault(); };
        }

        public IList<T> Children => _children;
        public event EventHandler CurrentPageChanged;

        public T CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value) return;
                if (IsAppeared) _current?.SendDisappearing();
                _current = value;
                OnPropertyChanged();
                OnCurrentPageChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
                if (IsAppeared) value?.SendAppearing();
            }
        }

        protected virtual void OnCurrentPageChanged() { }

        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_children);
        internal override IEnumerable<Page> VisibleChildren => CurrentPage != null ? new Page[] { CurrentPage } : Enumerable.Empty<Page>();

        protected override bool OnBackButtonPressed() => CurrentPage?.SendBackButtonPressed() == true;
    }

    public partial class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage));
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage));
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage));
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
        public bool TabBarHidden { get; set; }
    }

    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem));
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) != false) Command?.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name; IconImageSource = icon; Order = order; Priority = priority;
            if (activated != null) Clicked += (s, e) => activated();
        }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }
}

namespace Microsoft.Maui.StandIn
{
    using Microsoft.Maui.Controls;

    public sealed class Alert
    {
        static readonly List<Alert> _open = new();
        readonly TaskCompletionSource<string> _answer = new(TaskCreationOptions.RunContinuationsAsynchronously);

        Alert(Page page, string title, string message, string[] buttons) { Page = page; Title = title; Message = message; Buttons = buttons; }

        public Page Page { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        public static IReadOnlyList<Alert> Open { get { lock (_open) return _open.ToList(); } }

        public static event Action<Alert> Opened;

        internal static Task<string> Show(Page page, string title, string message, params string[] buttons)
        {
            var alert = new Alert(page, title, message, buttons.Where(b => b != null).ToArray());
            lock (_open) _open.Add(alert);
            PhoneLog.Ask($"alert: {title} | {message} [{string.Join("|", alert.Buttons)}]");
            Opened?.Invoke(alert);
            return alert._answer.Task;
        }

        public void Answer(string button)
        {
            lock (_open) _open.Remove(this);
            _answer.TrySetResult(button);
        }
    }
}
