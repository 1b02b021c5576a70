/*
 * Shows the terms view model in a popup that sets a translucent Android status bar when it appears
 * and consumes the hardware back button, so back cannot close it.
 */
using CustomerApp.ViewModels;
using Mopups.Pages;
using IImage = Microsoft.Maui.IImage;

namespace CustomerApp.Views;

public partial class TermsPage : PopupPage
{
    public TermsPage(TermsViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Platform.CurrentActivity?.Window?.AddFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
    }

    protected override bool OnBackButtonPressed()
    {
        return true;
    }
}
