/*
 * Shows a single picture loaded from a URL, inside a rounded border with a blue outline, and
 * closes the page when a close control is tapped. The constructor that takes a url builds the
 * image views in code and adds them to the Images container declared in XAML. It also hooks the
 * close tap onto the XAML element imageClose. A flag blocks repeated taps while the page is being
 * popped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace CustomerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebShowPicture : ContentPage
    {
        public WebShowPicture()
        {
            InitializeComponent();
        }

        public WebShowPicture(string url)
        {			
            // This must run first, because it creates Images and imageClose, which the code below
            // uses.
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            SetUrlWebViewPicture(url);
        }

        private void SetUrlWebViewPicture(string url)
        {
            var ImageContent = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var ImageBorder = new Controls.GridRadius
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderWidth = 2,
                BorderColor = Color.FromHex("#52C2F3"),
                RoundedCornerRadius = 15
            };

            var Imageurl = new FFImageLoading.Forms.CachedImage
            {
                Source = ImageSource.FromUri(new Uri(url)),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The image goes inside the border, the border inside the stack, and the stack into
            // Images.
            ImageBorder.Children.Add(Imageurl);
            ImageContent.Children.Add(ImageBorder);
            Images.Children.Add(ImageContent);

            imageClose.GestureRecognizers.Add(new TapGestureRecognizer() { 
                Command = new Command(async () =>
                {
                    // While PopAsync is awaited, the flag ignores further taps, so the page is not
                    // popped twice.
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        await Navigation.PopAsync();
                        FlagClick = true;
                    }
                })
            });
        }

        bool FlagClick = true;
    }
}
