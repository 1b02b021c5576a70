// Stand-in for Microsoft.Maui.Controls: gestures, animations (finish at once), platform-specific settings.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Microsoft.Maui.Controls
{
    public interface IGestureRecognizer { }

    [Flags] public enum ButtonsMask { Primary = 1, Secondary = 2 }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) => Parameter = parameter;
        public object Parameter { get; }
        public ButtonsMask Buttons { get; init; } = ButtonsMask.Primary;
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
        public ButtonsMask Buttons { get; set; } = ButtonsMask.Primary;
        public event EventHandler<TappedEventArgs> Tapped;

        public void SendTapped(View sender)
        {
            if (Command?.CanExecute(CommandParameter) != false) Command?.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public sealed class ClickGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public ButtonsMask Buttons { get; set; } = ButtonsMask.Primary;
        public int NumberOfClicksRequired { get; set; } = 1;
        public event EventHandler Clicked;

        public void SendClicked(View sender)
        {
            if (Command?.CanExecute(CommandParameter) != false) Command?.Execute(CommandParameter);
            Clicked?.Invoke(sender, EventArgs.Empty);
        }
    }

    public enum SwipeDirection { Right = 1, Left = 2, Up = 4, Down = 8 }

    public sealed class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(object parameter, SwipeDirection direction) { Parameter = parameter; Direction = direction; }
        public object Parameter { get; }
        public SwipeDirection Direction { get; }
    }

    public sealed class SwipeGestureRecognizer : GestureRecognizer
    {
        public SwipeDirection Direction { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler<SwipedEventArgs> Swiped;

        public void SendSwiped(View sender, SwipeDirection direction)
        {
            if ((Direction & direction) == 0) return;
            Command?.Execute(CommandParameter);
            Swiped?.Invoke(sender, new SwipedEventArgs(CommandParameter, direction));
        }
    }

    public class Easing
    {
        readonly Func<double, double> _f;
        public Easing(Func<double, double> easingFunc) => _f = easingFunc;
        public double Ease(double v) => _f(v);
        public static readonly Easing Linear = new(x => x);
        public static readonly Easing SinIn = new(x => 1 - Math.Cos(x * Math.PI / 2));
        public static readonly Easing SinOut = new(x => Math.Sin(x * Math.PI / 2));
        public static readonly Easing SinInOut = new(x => -Math.Cos(Math.PI * x) / 2 + 0.5);
        public static readonly Easing CubicIn = new(x => x * x * x);
        public static readonly Easing CubicOut = new(x => Math.Pow(x - 1, 3) + 1);
        public static readonly Easing CubicInOut = new(x => x < 0.5 ? 4 * x * x * x : Math.Pow(2 * x - 2, 3) / 2 + 1);
        public static readonly Easing SpringIn = new(x => x * x * ((1.70158 + 1) * x - 1.70158));
        public static readonly Easing SpringOut = new(x => (x - 1) * (x - 1) * ((1.70158 + 1) * (x - 1) + 1.70158) + 1);
    }

    public static class ViewExtensions
    {
        static Task<bool> Done => Task.FromResult(true);

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x; view.TranslationY = y;
            return Done;
        }

        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Done; }
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.Rotation = rotation; return Done; }
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Done; }
        public static void CancelAnimations(this VisualElement view) { }
    }
}

namespace Microsoft.Maui.Controls.PlatformConfiguration
{
    public interface IConfigPlatform { }
    public sealed class Android : IConfigPlatform { }
    public sealed class iOS : IConfigPlatform { }
}

namespace Microsoft.Maui.Controls
{
    using Microsoft.Maui.Controls.PlatformConfiguration;

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        TElement Element { get; }
    }

    sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
        where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformElementConfiguration(TElement element) => Element = element;
        public TElement Element { get; }
    }

    public partial class Page
    {
        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);
    }

    public partial class TabbedPage
    {
        public new IPlatformElementConfiguration<T, TabbedPage> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, TabbedPage>(this);
    }
}

namespace Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific
{
    using FormsTabbedPage = Microsoft.Maui.Controls.TabbedPage;

    public enum ToolbarPlacement { Default, Top, Bottom }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.CreateAttached("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);

        public static IPlatformElementConfiguration<Android, FormsTabbedPage> SetToolbarPlacement(this IPlatformElementConfiguration<Android, FormsTabbedPage> config, ToolbarPlacement value)
        { config.Element.SetValue(ToolbarPlacementProperty, value); return config; }

        public static IPlatformElementConfiguration<Android, FormsTabbedPage> SetIsSwipePagingEnabled(this IPlatformElementConfiguration<Android, FormsTabbedPage> config, bool value)
        { config.Element.SetValue(IsSwipePagingEnabledProperty, value); return config; }
    }
}

namespace Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific
{
    using FormsPage = Microsoft.Maui.Controls.Page;
    using FormsTabbedPage = Microsoft.Maui.Controls.TabbedPage;

    public enum TranslucencyMode { Default, Translucent, Opaque }

    public static class TabbedPage
    {
        public static readonly BindableProperty TranslucencyModeProperty = BindableProperty.CreateAttached("TranslucencyMode", typeof(TranslucencyMode), typeof(TabbedPage), TranslucencyMode.Default);

        public static IPlatformElementConfiguration<iOS, FormsTabbedPage> SetTranslucencyMode(this IPlatformElementConfiguration<iOS, FormsTabbedPage> config, TranslucencyMode value)
        { config.Element.SetValue(TranslucencyModeProperty, value); return config; }
    }

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);

        public static IPlatformElementConfiguration<iOS, FormsPage> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsPage> config, bool value)
        { config.Element.SetValue(UseSafeAreaProperty, value); return config; }
    }
}
