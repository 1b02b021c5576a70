/*
 * Shows the detail page for one activity. Each time the page appears it plays an opening animation
 * and checks connectivity. With a connection it fetches the activity and a stylesheet address from
 * the API, then rebuilds the page body as a blue title header above an HTML web view. The
 * constructor stores the id and prepares TabMenuModel; RefreshData later puts a share command on
 * that model and binds the page to it.
 */
using System;
using System.Dynamic;
using System.Json;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HappyEventDetail: ContentPage
    {
        /// <summary>
        /// Set once in the constructor and read by OnAppearing, so the same activity is reloaded on
        /// every appearance of the page.
        /// </summary>
        int _id;
        public HappyEventDetail(int id)
        {
            InitializeComponent();
            
       
                Page.SetUseSafeArea(On<iOS>(), true);
          

            TabMenuModel = Controller.MainControl.SetResposiveMainMenuEm(TabMenuModel, Navigation, "HappyEventDetail", this, true, false, true);
            _id = id;
            SetResponsive();
            TabMenuModel.Showmenu = false;
  
        }

        /// <summary>
        /// Blocks further taps while a share sheet is being awaited, so one tap opens only one
        /// sheet; it is reset after Share returns.
        /// </summary>
        bool FlagClick = true;
        private async void Share_Clicked(string text, string title, string url)
        {
            if(FlagClick)
            {
                FlagClick = false;
                await Plugin.Share.CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                {
                    Text = "",
                    Title = title,
                    Url = url
                });
                FlagClick = true;
            }

        }

        async void RefreshData(int id)
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Cleared before loading, so repeated appearances replace the body instead of
                // adding another copy.
                MainStack.Children.Clear();
                JsonValue jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/activities/Detail/" + id);
                JsonValue jsonCss = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/css");
                // If the detail request returns null, the body stays empty and no share command is
                // set.
                if (jsonData != null)
                {
                    var Data = new HappyEventDetailModel
                    {
                        Title = publicClassApi.JsonValueToString(jsonData["Title"].ToString()),
                        Detail = publicClassApi.JsonValueToString(jsonData["Detail"].ToString()),
                        CssUrl = publicClassApi.JsonValueToString(jsonCss.ToString()),
                        Detail2 = "",
                        Picture = "happytravel"
                    };


                    string Url = publicClassApi.JsonValueToString(jsonData["Photo"].ToString());
                    Data.Picture = ImageSource.FromUri(new Uri(Url));
                    string Shareurl = publicClassApi.JsonValueToString(jsonData["ShareURL"].ToString());
                    // The command captures this load's title and share URL, so tapping shares the
                    // activity currently shown.
                    TabMenuModel.tapSnowBallCommand = new Command(() => Share_Clicked("",Data.Title,Shareurl));
                    // TabMenuModel is the same instance as before, so the context is cleared and
                    // set again to force every binding to re-read it, including the new share
                    // command.
                    BindingContext = null;
                    BindingContext = TabMenuModel;

	                MainStack.Children.Add(HappyEventDetailDesign(Data));

	            }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }

        }
        /// <summary>
        /// Phones keep 16/32, tablets get 32/64 and desktops 64/64 for icon size and icon font
        /// size.
        /// </summary>
        private void SetResponsive()
        {
            double Sizeicon = 16;
            double IconfontSize = 32;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Sizeicon = 32;
                IconfontSize = 64;
            }
            else if (Device.Idiom == TargetIdiom.Desktop)
            {
                Sizeicon = 64;
                IconfontSize = 64;
            }
        }

        StackLayout HappyEventDetailDesign(HappyEventDetailModel Data)
        {
            var MainStack = new StackLayout { Spacing = 0 };
            MainStack.VerticalOptions = LayoutOptions.FillAndExpand;
            MainStack.HorizontalOptions = LayoutOptions.FillAndExpand;

            var VerticalLayout = new StackLayout { Spacing = 0 };
            VerticalLayout.BackgroundColor = Color.FromHex("#4fc3f7");
            VerticalLayout.Padding = new Thickness(15, 10);

            // Splitting on backslash and joining the parts removes every backslash, so "Tour\Trip"
            // becomes "TourTrip".
            string[] Tech = Data.Title.Split(new Char[] { '\\' });
            string Tech2 = "";
            foreach (string s in Tech)
            {
                Tech2 += s;
            }
            var VTitle = new Label { Text = Tech2, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"], FontAttributes = FontAttributes.Bold, TextColor = Color.White, FontSize = 30 };

            // Real line breaks become spaces, and double quotes become single quotes so they do
            // not clash with the HTML built below.
            Data.Detail = Data.Detail.Replace('\r', ' ');
            Data.Detail = Data.Detail.Replace('\n', ' ');
            Data.Detail = Data.Detail.Replace('"', '\'');
            // Removes escape sequences written as text. A part that is exactly r, n or t is
            // dropped, and a part starting with one of these letters loses that letter.
            // "Hi\nthere\tX" splits into "Hi", "nthere" and "tX", which gives "HithereX".
            string[] Tech3 = Data.Detail.Split(new Char[] { '\\' });
            string Tech4 = "";
            foreach (string s in Tech3)
            {
                if (!(s == "r" || s == "n" || s == "t") || s.Length != 1)
                {
                    string s2 = s;
                    if (s.Length > 0 && ((s[0] == 'r' || s[0] == 'n') || s[0] == 't'))
                    {
                        s2 = s2.Substring(1, s2.Length - 1);
                        Tech4 += s2;
                    }
                    else
                    {
                        Tech4 += s;
                    }
                }
            }
            // Wraps the cleaned detail in a page that links the API stylesheet, forces images to
            // full width and hides body scrolling.
            var VcomponentsDetail = new HtmlWebViewSource
            {
                Html = @"<html> <head>
                      <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>
                </head><link href='" + Data.CssUrl + @"' rel='stylesheet'><body><style> img { width:100% !important; height: auto !important;} body {overflow-x: hidden;overflow-y: hidden;padding:0px 10px 10px 10px;height:100%; }</style>" + Tech4 + "</body></html>"
            };
            var Vcomponents = new Controls.CustomWebview { Source = VcomponentsDetail, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            Vcomponents.SetBinding(VisualElement.HeightRequestProperty, new Binding(path: "Height"));


            var gesturesBanner_tapped = new TapGestureRecognizer();
            gesturesBanner_tapped.Tapped += (s, e) =>
            {
            };
            Vcomponents.GestureRecognizers.Add(gesturesBanner_tapped);


            StackLayout P = new StackLayout { Spacing = 0 };
            P.Padding = new Thickness(0, 0, 0, 0);
            P.HorizontalOptions = LayoutOptions.FillAndExpand;
            P.VerticalOptions = LayoutOptions.FillAndExpand;
            P.Children.Add(Vcomponents);
            var BindDetail = P;
            Vcomponents.BindingContext = BindDetail;

            MainStack.Children.Add(VerticalLayout);
            VerticalLayout.Children.Add(VTitle);
            MainStack.Children.Add(BindDetail);
            return MainStack;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Passes the top of the navigation stack, which is this page when it has just been
            // pushed.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // With no connection, a popup is shown and no data is loaded.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                RefreshData(_id);
            }
        }
    }
}
