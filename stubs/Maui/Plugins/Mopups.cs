// Stand-in for Mopups: popup pages on a popup stack above the app's pages, and the Android back button for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty BackgroundClickedCommandProperty = BindableProperty.Create(nameof(BackgroundClickedCommand), typeof(ICommand), typeof(PopupPage));
        public bool CloseWhenBackgroundIsClicked { get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty); set => SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        public ICommand BackgroundClickedCommand { get => (ICommand)GetValue(BackgroundClickedCommandProperty); set => SetValue(BackgroundClickedCommandProperty, value); }
        public static readonly BindableProperty BackgroundInputTransparentProperty = BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage));
        public bool BackgroundInputTransparent { get => (bool)GetValue(BackgroundInputTransparentProperty); set => SetValue(BackgroundInputTransparentProperty, value); }
        public bool HasSystemPadding { get; set; } = true;
        public bool IsAnimationEnabled { get; set; } = true;
        public event EventHandler BackgroundClicked;

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            BackgroundClickedCommand?.Execute(null);
            if (OnBackgroundClicked()) await Services.MopupService.Instance.RemovePageAsync(this);
        }
    }
}

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        event EventHandler<PopupPage> Pushed;
        event EventHandler<PopupPage> Popped;
        Task PushAsync(PopupPage page, bool? animate = null);
        Task PopAsync(bool? animate = null);
        Task PopAllAsync(bool? animate = null);
        Task RemovePageAsync(PopupPage page, bool? animate = null);
    }
}

namespace Mopups.Services
{
    public sealed class MopupService : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new();
        public static IPopupNavigation Instance { get; } = new MopupService();
        public IReadOnlyList<PopupPage> PopupStack { get { lock (_stack) return _stack.ToList(); } }
        public event EventHandler<PopupPage> Pushed;
        public event EventHandler<PopupPage> Popped;

        // As on Android, the popup's view goes on the window above the main page, whichever page that becomes, and the popup joins the stack when the view's posted callback runs.
        public Task PushAsync(PopupPage page, bool? animate = null)
        {
            lock (_stack) if (_stack.Contains(page)) throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            page.Parent = Application.Current;
            var added = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                lock (_stack) _stack.Add(page);
                page.SendAppearing();
                Pushed?.Invoke(this, page);
                added.SetResult();
            });
            return added.Task;
        }

        public Task PopAsync(bool? animate = null)
        {
            var page = PopupStack.LastOrDefault() ?? throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(page, animate);
        }

        public async Task PopAllAsync(bool? animate = null)
        {
            foreach (var page in PopupStack.Reverse()) await RemovePageAsync(page, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool? animate = null)
        {
            lock (_stack) if (!_stack.Remove(page)) throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            page.SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, page);
            return Task.CompletedTask;
        }
    }
}

namespace Mopups.Droid.Implementation
{
    public static class AndroidMopups
    {
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = Services.MopupService.Instance.PopupStack.LastOrDefault();
            if (top == null) { backPressedHandler?.Invoke(); return false; }
            if (!top.SendBackButtonPressed()) Services.MopupService.Instance.RemovePageAsync(top);
            return true;
        }
    }
}

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
    }
}

namespace Mopups { internal static class MopupsNamespace { } }
