/*
 * Shows the member's privilege card and decides where its close controls lead. The constructor
 * sizes the layout for the device, starts loading the member's name and club number, and wires the
 * close button and the back tap. Each time the page appears, Check_TouchPoint asks the touchpoint
 * service for a link and stores it in _Url. Both close paths share FlagClick to ignore repeat
 * taps. With a link they show a popup, replace the main page with a web view of that link and then
 * dismiss the popup; without one they pop back.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Application = Xamarin.Forms.Application;

using Newtonsoft.Json.Linq;
using System.Json;
using CustomerApp.PublicClass;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeCard : ContentPage
    {
        JToken JObjectData;
        /// <summary>
        /// Name and SureName start empty and are only passed to GetName_SureName, which takes the
        /// labels from the service response instead of its arguments.
        /// </summary>
        bool FlagClick = true; string Name = ""; string SureName = ""; String _Url;
        /// <summary>
        /// Set to true only when the touchpoint service reports success.
        /// </summary>
        bool Flag_TouchPoint = false;

        public PrivilegeCard()
        {
            InitializeComponent();

            // Keeps iOS content out of the notch and status-bar areas.
            On<iOS>().SetUseSafeArea(true);

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                this.gridName.Margin = new Thickness(13, 30, 0, 0);
            }
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                this.gridName.Margin = new Thickness(5, 0, 0, 0);
                this.LbMemName.FontSize = 24;
                this.LbMemID.FontSize = 24;
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                this.gridName.Margin = new Thickness(5, 0, 0, 0);
                this.LbMemName.FontSize = 26;
                this.LbMemID.FontSize = 26;
            }

            // This async void call is not awaited, so the constructor finishes first and the
            // labels fill in when the response arrives.
            GetName_SureName(Name, SureName);

            btClose.Clicked += BtClose_Clicked;

            btnBack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Blocks a second tap from starting another navigation while the first is
                    // still awaiting; the flag is restored after either branch.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        if (!String.IsNullOrEmpty(_Url))
                        {
                            await this.Navigation.PushPopupAsync(new Views.CustomerProfile.PopupTouchPoint(), false);
                            // The delays let the popup appear before MainPage is replaced, and let
                            // the new page settle before the popup is dismissed.
                            await Task.Delay(1000);
                            Application.Current.MainPage = new Controls.CustomNavigationPage(new WebViewEloan_Ewithdraw(_Url));
                            // Putting LandingPage under the web view means backing out of it lands
                            // on LandingPage; the close button skips this step.
                            Application.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), Application.Current.MainPage.Navigation.NavigationStack[0]);
                            await Task.Delay(1000);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                            });
                        }
                        else await Navigation.PopAsync();
                        FlagClick = true;
                    }
                }),
            });

        }      

        private async void BtClose_Clicked(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // _Url is filled asynchronously in OnAppearing, so a tap before that request
                // finishes takes the plain pop path.
                if ( !String.IsNullOrEmpty(_Url) )
                {
                    await Navigation.PushPopupAsync(new Views.CustomerProfile.PopupTouchPoint(), false);
                    await Task.Delay(1000);
                    Application.Current.MainPage = new Controls.CustomNavigationPage(new WebViewEloan_Ewithdraw(_Url));
                    await Task.Delay(1000);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    });
                }
                else 
                {
                    // Removes the page just below this one, then pops, so the user goes back two
                    // levels; for example [Landing, X, PrivilegeCard] ends at Landing. The stack
                    // must hold at least two pages.
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                    await Navigation.PopAsync();
                }
                FlagClick = true;
            }
        }

        async void GetName_SureName(string name, string lastName)
        {
            try
            {
                BaseParameters<string> paramUserId = new BaseParameters<string>(PublicClass.UserId.MyProperty);

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetBarcodeDetail/", paramUserId);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // A JSON boolean true turns into the text "True" here, so the check matches
                    // it.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // The output field is parsed again as its own JSON. Empty fields show "-",
                        // and the member number gets a fixed label before it.
                        JToken resource = JToken.Parse(jsonDoc["output"].ToString());
                        this.LbMemName.Text = resource["CUSTOMER_NAME"].ToString() != "" ? resource["CUSTOMER_NAME"].ToString() : "-";
                        this.LbMemID.Text = resource["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิกคลับ " + resource["MEMBER_NO"].ToString() : "-";
                    }
                }
            }
            catch (Exception)
            {
                // Network, parse and missing-key errors all end here, and the labels keep their
                // designer values.
                await DisplayAlert("แจ้งเตือน", "ข้อมูลผิดพลาด", "ตกลง");
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Fetching on every appearance refreshes the link when the user returns to this page.
            _Url = await Check_TouchPoint();
        }

        private async Task<String> Check_TouchPoint()
        {
            try
            {
                BaseParameters<string, string> param = new BaseParameters<string, string>("redempt", PublicClass.UserId.MyProperty);
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlTouchpoint, "Getlink", param);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        String Url = "";
                        // The link is read from a nested JSON object inside output.
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        if (resourceSer != null)
                        {
                            Url = resourceSer["link"].ToString();
                        }
                        Flag_TouchPoint = true;
                        return Url;
                    }
                    else
                    {
                        Flag_TouchPoint = false;
                        return "";
                    }
                }
                else
                {
                    Flag_TouchPoint = false;
                    return "";
                }
            }
            catch (Exception ex)
            {
                // After the alert an empty string is returned, so both close controls fall back to
                // plain back navigation.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                Flag_TouchPoint = false;
                return "";
            }
        }
    }
}
