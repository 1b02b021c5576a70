/*
 * Backs a dashboard promo card. SetupPromo copies a promotion's message, image URL and link into
 * bindable state, then sizes the card from the image's aspect ratio on the main thread.
 * OpenPromoLink logs an analytics event and opens the stored link in the internal browser.
 */
using IImage = Microsoft.Maui.Graphics.IImage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Helpers;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;
using Microsoft.Maui.Graphics;

namespace CustomerApp.ViewModels.Dashboard;

public sealed partial class PromoCardViewModel : BaseCardViewModel
{
    private readonly INavigationService _navigationService;
    private readonly IAnalyticsService _analyticsService;

    [ObservableProperty]
    private string _message;

    [ObservableProperty]
    private string _imageUrl;

    [ObservableProperty]
    private double _calculatedHeight = 65;

    private string _url;

    public PromoCardViewModel(INavigationService navigationService, IAnalyticsService analyticsService)
    {
        _navigationService = navigationService;
        _analyticsService = analyticsService;
    }

    public void SetupPromo(Promotion promotion, IImage? image)
    {
        _url = promotion.Url;
        Message = promotion.Message;
        ImageUrl = promotion.ImageUrl;

        GetDimensions(image);
    }

    private void GetDimensions(IImage? image)
    {
        if (image is null)
            return;

        // CalculatedHeight is bound to the view, so it is set on the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // For example, a display width of 400 gives 358, and an 800 by 400 image then gives a
            // height of 179.
            var displayWidth = DeviceDisplayHelper.DisplayWidth - 42;
            CalculatedHeight = displayWidth * image.Height / image.Width;
        });
    }

    [RelayCommand]
    public async Task OpenPromoLink()
    {
        // Does nothing until SetupPromo has stored a link.
        if (_url is not null)
        {
            _analyticsService.LogAppEvent("PromoLinkClick");
            await _navigationService.OpenInternalBrowser(_url);
        }
    }
}
