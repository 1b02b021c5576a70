// Stand-in for CommunityToolkit.Maui (+Core, Core.Platform, Core.Extensions, Behaviors, Layouts): builder hook, HideKeyboardAsync and StateContainer.
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token = default)
        {
            if (targetView is Microsoft.Maui.Controls.InputView v)
            {
                v.Unfocus();
                v.IsSoftInputShowing = false;
            }
            return Task.FromResult(true);
        }
    }
}

namespace CommunityToolkit.Maui.Core { internal static class CoreNamespace { } }
namespace CommunityToolkit.Maui.Core.Extensions { internal static class ExtensionsNamespace { } }
namespace CommunityToolkit.Maui.Behaviors { internal static class BehaviorsNamespace { } }

namespace CommunityToolkit.Maui.Layouts
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Microsoft.Maui.Controls;

    /// <summary>A layout shows the state view whose StateKey is its CurrentState, else its own content.</summary>
    public static class StateContainer
    {
        static readonly ConditionalWeakTable<Layout, List<IView>> Content = new();
        public static readonly BindableProperty StateViewsProperty = BindableProperty.Create("StateViews", typeof(IList<View>), typeof(StateContainer), defaultValueCreator: _ => new List<View>());
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.Create("CurrentState", typeof(string), typeof(StateContainer), propertyChanged: (b, o, n) =>
        {
            var l = (Layout)b;
            var views = GetStateViews(l);
            var content = Content.GetValue(l, x => x.Children.Where(c => !views.Contains(c)).ToList());
            var show = views.Where(v => StateView.GetStateKey(v) == (string)n).Cast<IView>().ToList();
            l.Clear();
            foreach (var v in show.Count > 0 ? show : content) l.Add(v);
        });
        public static IList<View> GetStateViews(BindableObject b) => (IList<View>)b.GetValue(StateViewsProperty);
        public static string GetCurrentState(BindableObject b) => (string)b.GetValue(CurrentStateProperty);
        public static void SetCurrentState(BindableObject b, string value) => b.SetValue(CurrentStateProperty, value);
    }

    public static class StateView
    {
        public static readonly BindableProperty StateKeyProperty = BindableProperty.Create("StateKey", typeof(string), typeof(StateView));
        public static string GetStateKey(BindableObject b) => (string)b.GetValue(StateKeyProperty);
        public static void SetStateKey(BindableObject b, string value) => b.SetValue(StateKeyProperty, value);
    }
}
