// Stand-in for CommunityToolkit.Maui (+Core, Core.Platform, Core.Extensions, Behaviors): builder hook and HideKeyboardAsync.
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
