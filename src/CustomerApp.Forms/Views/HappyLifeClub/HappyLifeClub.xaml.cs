/*
 * Shows the signed-in user's club membership card and a grid of menu tiles that lead to club
 * features. The constructor resolves the analytics tracker, builds the shared tab menu, and calls
 * SetResponsive, which turns CreateMenuList's tiles into MenuBox controls in GridMainMenu. On each
 * appearance OnAppearing closes open popups and checks connectivity, then RefreshData fetches
 * barcode details and fills the card labels. The tap handlers share the FlagClick field, so a tap
 * arriving while another handler is awaiting is ignored. A handled tap navigates or opens a web
 * page, then posts a tracking event and sends an analytics event.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static CustomerApp.PublicClass.publicClassApi;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HappyLifeClub : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and used by OnAppearing and the tap handlers to set the
        /// screen name and send click events.
        /// </summary>
        IEventTracker eventTracker;
        public HappyLifeClub()
        {
            eventTracker = DependencyService.Get<IEventTracker>();
            InitializeComponent();

            // Pads the page to the iOS safe area so the card and tiles are not drawn under the
            // status bar or home indicator.
            On<iOS>().SetUseSafeArea(true);
            // The helper takes the current TabMenuModel and returns the one to keep, so the result
            // must be assigned back; "HappyLifeClub" is the key this page passes for itself.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "HappyLifeClub", this, true, GetPoint: false, GetCompanion: true);

            // Must run after InitializeComponent, because GridMainMenu exists only once the XAML
            // has loaded.
            SetResponsive();
        }

        /// <summary>
        /// Shared by every tap handler: a handler sets it false before its awaited navigation or
        /// browser call and true afterwards, so a second tap during that await finds it false and
        /// does nothing.
        /// </summary>
        bool FlagClick = true; //To prevent double click

        protected async override void OnAppearing()
        {
            // Sets the screen name before anything else, so the screen is recorded even when the
            // page ends at the no-internet popup.
            eventTracker.SetScreenName(AnalyticsScreenNameType.happy_life_club.ToString());
            base.OnAppearing();
            // Closes every popup still on the stack, with animation, so a new no-internet popup or
            // loading overlay is not stacked on top of an old one.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
            }
            // CheckConnect comes from the statically imported publicClassApi; when it fails, the
            // card data is not loaded on this appearance.
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                // RefreshData is async void and is not awaited, so OnAppearing returns as soon as
                // the loading overlay starts.
                RefreshData();
            }
        }

        /// <summary>
        /// Fills the membership card from the service. It shows the loading overlay, posts the user
        /// name, and updates the card only when status is "True", output parses and MEMBER_NO is
        /// non-empty; in any other case the card keeps what the XAML or an earlier call set. Any
        /// exception becomes an alert, and the overlay is hidden in finally on every path.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // An empty user id means no request is sent and the card is left untouched; only
                // the overlay is shown and hidden.
                if (PublicClass.UserId.MyProperty != "")
                {
                    //เรียกจาก service
                    var paramUserId = new { USER_NAME = PublicClass.UserId.MyProperty };
                    // The body is an anonymous object with the single field USER_NAME, which the
                    // helper serialises.
                    string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetBarcodeDetail/", paramUserId);
                    // JObject.Parse throws when the reply is not a JSON object, and the catch
                    // block turns that into an alert.
                    Newtonsoft.Json.Linq.JObject jsonDoc = Newtonsoft.Json.Linq.JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // Compares the text form, so both a JSON boolean true, whose Newtonsoft
                        // ToString is "True", and the string "True" pass, while false or "true" do
                        // not.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            // Re-parsing the text of output accepts both a nested object and a
                            // string holding JSON: an object's ToString gives its JSON back, and a
                            // string's ToString gives its raw content.
                            Newtonsoft.Json.Linq.JToken output = Newtonsoft.Json.Linq.JToken.Parse(jsonDoc["output"].ToString());
                            if (output != null)
                            {

                                var mydata = new HappyLifeModel() { };
                                // If MEMBER_NO is absent, the indexer returns null and ToString
                                // throws, which ends in the alert rather than an empty card.
                                if (output["MEMBER_NO"].ToString() != "")
                                {
                                    // The "N" and "Y" branches set the same sources and labels;
                                    // any other PRESTIGE_FLAG value leaves the card unchanged.
                                    if (output["PRESTIGE_FLAG"].ToString() == "N")
                                    {
                                        GDHappyLifeCard.IsVisible = true;
                                        ImageHappyLifeCard.Source = "CardNew";
                                        ImageHappyLife.Source = ImageSource.FromFile("BgCard");
                                        // An empty CUSTOMER_NAME is shown as "-".
                                        mydata.fullName = output["CUSTOMER_NAME"].ToString() != "" ? output["CUSTOMER_NAME"].ToString() : "-";
                                        // Prefixes the member number with a Thai label, e.g.
                                        // MEMBER_NO "12345" gives the label followed by " 12345";
                                        // since the outer check already ruled out an empty number,
                                        // the "-" form is never reached here.
                                        mydata.memID = output["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิกคลับ " + output["MEMBER_NO"].ToString() : "-";
                                        LbMemName.Text = mydata.fullName;
                                        LbMemID.Text = mydata.memID;
                                    }
                                    else if (output["PRESTIGE_FLAG"].ToString() == "Y")
                                    {
                                        GDHappyLifeCard.IsVisible = true;
                                        ImageHappyLifeCard.Source = "CardNew";
                                        ImageHappyLife.Source = ImageSource.FromFile("BgCard");
                                        mydata.fullName = output["CUSTOMER_NAME"].ToString() != "" ? output["CUSTOMER_NAME"].ToString() : "-";
                                        mydata.memID = output["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิกคลับ " + output["MEMBER_NO"].ToString() : "-";
                                        LbMemName.Text = mydata.fullName;
                                        LbMemID.Text = mydata.memID;
                                    }

                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The alert title is Thai text and the body is the raw exception message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs only after the alert is dismissed, because the alert is awaited inside
                // catch.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds the eight tiles in display order; SetResponsive numbers them in this order. Each
        /// tile gets its own TapGestureRecognizer bound to one handler below, and some tiles set no
        /// Text and show only an icon.
        /// </summary>
        private List<MenuBoxModel> CreateMenuList()
        {
            List<MenuBoxModel> _defaultViewItems = new List<MenuBoxModel>();
            var Privilege = new TapGestureRecognizer();
            Privilege.Tapped += Privilege_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                Text = "สิทธิพิเศษ",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("gift.png"),
                BoxClick = Privilege,
            });
            var HappyEvent = new TapGestureRecognizer();
            HappyEvent.Tapped += HappyEvent_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                Text = "กิจกรรมความสุข",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("happyevent.png"),
                BoxClick = HappyEvent,
            });
            var EMagazine = new TapGestureRecognizer();
            EMagazine.Tapped += EMagazine_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                Text = "บทความ",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("emagazine.png"),
                BoxClick = EMagazine
            });

            // No Text is set, so this tile relies on its icon alone.
            var WebHappyLifeClub = new TapGestureRecognizer();
            WebHappyLifeClub.Tapped += WebHappyLifeClub_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("happylife_club"),
                BoxClick = WebHappyLifeClub
            });
            var BarcodePage = new TapGestureRecognizer();
            BarcodePage.Tapped += BarcodePage_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                Text = "สแกนบาร์โค้ด",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("barcode.png"),
                BoxClick = BarcodePage
            });
            var WebHealthyStation = new TapGestureRecognizer();
            WebHealthyStation.Tapped += WebHealthyStation_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("healthy_station"),
                BoxClick = WebHealthyStation
            });

            var Telemed = new TapGestureRecognizer();
            Telemed.Tapped += Telemed_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                Text = "Telemed Plus",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("Telemed"),
                BoxClick = Telemed
            });

            // Also icon-only; its handler opens the EveryCare page inside the app.
            var HealthServices = new TapGestureRecognizer();
            HealthServices.Tapped += HealthServices_Tapped;
            _defaultViewItems.Add(new MenuBoxModel()
            {
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("EveryCareIcon.png"),
                BoxClick = HealthServices
            });

            return _defaultViewItems;
        }

        /// <summary>
        /// Checks connectivity, then opens the club home page in the in-app browser with app
        /// campaign query parameters, then logs the click to both tracking channels.
        /// </summary>
        private async void WebHappyLifeClub_Tapped(object sender, EventArgs e)
        {
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;                    
                    // Awaited, so the tracking calls below run only after the browser call
                    // returns.
                    await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/happylife_club/1?utm_source=app&utm_medium=happylife&utm_campaign=happylifeclub"));
                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = "web_happylife_club",
                            Action = TrackActionValue.click_from_happy_life_club.ToString(),
                        }
                    };
                    // Not awaited: the tracking post runs in the background, and FlagClick is
                    // reset without waiting for it.
                    EventTrackingApiAsync(myEvent);
                    #region Firebase Analytics    
                    eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                        Utility.SetFirebaseAnalyticParam("click-menu-ความสุขที่มากกว่า",
                            AnalyticsScreenNameType.happy_life_club.ToString()));
                    #endregion
                    FlagClick = true;

                }
             }
        }

        /// <summary>
        /// Same flow as the club web tile, with the videos page and the "web_healthy_station" menu
        /// key.
        /// </summary>
        private async void WebHealthyStation_Tapped(object sender, EventArgs e)
        {
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/videos?utm_source=app&utm_medium=happylife&utm_campaign=happylifeclub"));
                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = "web_healthy_station",
                            Action = TrackActionValue.click_from_happy_life_club.ToString(),
                        }
                    };
                    EventTrackingApiAsync(myEvent);
                    #region Firebase Analytics    
                    eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                        Utility.SetFirebaseAnalyticParam("click-menu-healthy_station",
                            AnalyticsScreenNameType.happy_life_club.ToString()));
                    #endregion
                    FlagClick = true;

                }
            }
        }

        /// <summary>
        /// Pushes ActivityPage without animation and logs it under the announcement menu value,
        /// with "click-menu-reward" as the analytics label.
        /// </summary>
        private async void REWARD_Tapped(object sender, EventArgs e)
        {
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (FlagClick)
                {
                        FlagClick = false;
                        await Navigation.PushAsync(new ActivityPage(), false);
                        #region api บันทึก log 
                        var myEvent = new EventTrackingModel
                        {
                            Event = TrackEventValue.happy_life_page_view.ToString(),
                            FormFields = new EventPageViewModel
                            {
                                Menu = TrackMenuValue.announcement.ToString(),
                                Action = TrackActionValue.click_from_happy_life_club.ToString(),
                            }
                        };
                        EventTrackingApiAsync(myEvent);
                        #endregion

                        #region Firebase Analytics
                        eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                            Utility.SetFirebaseAnalyticParam("click-menu-reward", AnalyticsScreenNameType.happy_life_club.ToString()));
                        #endregion
                        FlagClick = true;

                }
            }

        }

        /// <summary>
        /// Hands navigation to FunctionLogin with the BarcodePage screen key; FlagClick stays false
        /// until that awaited call completes, then the scan_barcode click is logged.
        /// </summary>
        private async void BarcodePage_Tapped(object sender, EventArgs e)
        {
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (FlagClick)
                {
                        FlagClick = false;
                        FunctionLogin function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(Navigation, AnalyticsScreenNameType.BarcodePage.ToString());
                        var myEvent = new EventTrackingModel
                        {
                            Event = TrackEventValue.happy_life_page_view.ToString(),
                            FormFields = new EventPageViewModel
                            {
                                Menu = TrackMenuValue.scan_barcode.ToString(),
                                Action = TrackActionValue.click_from_happy_life_club.ToString(),
                            }
                        };
                        EventTrackingApiAsync(myEvent);
                        #region Firebase Analytics
                        eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                            Utility.SetFirebaseAnalyticParam("click-menu-สแกนบาร์โค้ด", AnalyticsScreenNameType.happy_life_club.ToString()));
                        #endregion
                        FlagClick = true;
                    
                }
            }

        }

        /// <summary>
        /// Runs synchronously with no connectivity check. Device.OpenUri hands the assistance page
        /// to the system browser, and FlagClick is set and cleared within this one run.
        /// </summary>
        private void HelpPersonnal_Tapped(object sender, EventArgs e)
        {
            
                if (FlagClick)
                {
                    FlagClick = false;
                    Device.OpenUri(new Uri("https://www.insurer.example/HappyLifeClub/th/AssistanceLine"));

                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = TrackMenuValue.personal_assistant.ToString(),
                            Action = TrackActionValue.click_from_happy_life_club.ToString(),
                        }
                    };
                    EventTrackingApiAsync(myEvent);

                    #region Firebase Analytics
                    eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                        Utility.SetFirebaseAnalyticParam("click-menu-helppersonnal", AnalyticsScreenNameType.happy_life_club.ToString()));
                    #endregion

                    FlagClick = true;

                }
             
        }

        /// <summary>
        /// Like HelpPersonnal_Tapped: no connectivity check, and the articles page opens in the
        /// system browser rather than the in-app browser used by the web tiles.
        /// </summary>
        private void EMagazine_Tapped(object sender, EventArgs e)
        {
            
                if (FlagClick)
                {
                    FlagClick = false;
                    Device.OpenUri(new Uri("https://www.insurer.example/HappyLifeClub/th/articles"));

                    #region api บันทึก log 
                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = TrackMenuValue.e_magazine.ToString(),
                            Action = TrackActionValue.click_from_happy_life_club.ToString(),
                        }
                    };
                    EventTrackingApiAsync(myEvent);
                    #endregion
                    #region Firebase Analytics
                    eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                        Utility.SetFirebaseAnalyticParam("click-menu-บทความ", AnalyticsScreenNameType.happy_life_club.ToString()));
                    #endregion
                    FlagClick = true;

                }
            

        }

        /// <summary>
        /// Pushes the HappyEvent page without animation, then logs the happy_activity menu click.
        /// </summary>
        private async void HappyEvent_Tapped(object sender, EventArgs e)
        {
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;                    
                    await Navigation.PushAsync(new HappyEvent(), false);
                    #region api บันทึก log  
                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = TrackMenuValue.happy_activity.ToString(),
                            Action = TrackActionValue.click_from_happy_life_club.ToString(),
                        }
                    };
                    EventTrackingApiAsync(myEvent);                   
                    #endregion

                    #region Firebase Analytics
                    eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                        Utility.SetFirebaseAnalyticParam("click-menu-กิจกรรมความสุข", AnalyticsScreenNameType.happy_life_club.ToString()));
                    #endregion
                    FlagClick = true;

                }
            }
        }

        /// <summary>
        /// Same login-gated flow as the barcode tile, using the Privilege screen key and the
        /// privilege menu value.
        /// </summary>
        private async void Privilege_Tapped(object sender, EventArgs e)
        {
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {  
                if (FlagClick )
                {
                    FlagClick = false;                    
                    FunctionLogin function = new FunctionLogin();
                    await function.ShowNavigationLoginAsync(Navigation, AnalyticsScreenNameType.Privilege.ToString());
                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = TrackMenuValue.privilege.ToString(),
                            Action = TrackActionValue.click_from_happy_life_club.ToString(),
                        }
                    };
                    EventTrackingApiAsync(myEvent);
                    #region Firebase Analytics
                    eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                        Utility.SetFirebaseAnalyticParam("click-menu-สิทธิพิเศษ", AnalyticsScreenNameType.happy_life_club.ToString()));
                    #endregion
                    FlagClick = true;
                }
            }
            
        }

        /// <summary>
        /// Opens the telemedicine anchor of the EveryCare page in the system browser and posts no
        /// tracking API event.
        /// </summary>
        private async void Telemed_Tapped(object sender, EventArgs e)
        {
            if (!CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    Device.OpenUri(new Uri("https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCarespecial#telemedicine"));
                    FlagClick = true;
                }
            }

            #region Firebase Analytics
            // Sits outside both the connectivity check and the FlagClick check, so this analytics
            // event is sent on every tap, even offline or while another handler is busy.
            eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                Utility.SetFirebaseAnalyticParam("click-menu-Telemed Plus", AnalyticsScreenNameType.happy_life_club.ToString()));
            #endregion
        }

        /// <summary>
        /// Clears GridMainMenu, adds a star-width column on tablets, then adds one MenuBox per tile
        /// with Index numbered 0 to 7 in list order.
        /// </summary>
        void SetResponsive()
        {
            GridMainMenu.Children.Clear();
            List<MenuBoxModel> DefaultViewItems = CreateMenuList();
            if (Device.Idiom == TargetIdiom.Tablet)
            { //Start Default View for Tablet
                // Every call adds another column to the grid; the constructor is the only caller
                // shown.
                GridMainMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            } //End Default View

            int Index = 0;
            foreach (MenuBoxModel item in DefaultViewItems)
            {
                item.Index = Index;
                GridMainMenu.Children.Add(new Controls.MenuBox { ItemsSource = item });
                Index += 1;
            }
        }

        /// <summary>
        /// Has no connectivity check and pushes the EveryCare page without animation. It logs its
        /// click with the helper action value rather than the club one used by the other tiles.
        /// </summary>
        private async void HealthServices_Tapped(object sender, EventArgs e)
        {
            if (FlagClick )
            {                
                FlagClick = false;
                    await Navigation.PushAsync(new CustomerApp.Views.Helper.LorneviaEveryCare(), false);
                    #region api บันทึก log  
                    var myEvent = new EventTrackingModel
                    {
                        Event = TrackEventValue.happy_life_page_view.ToString(),
                        FormFields = new EventPageViewModel
                        {
                            Menu = TrackMenuValue.lornevia_every_care.ToString(),
                            Action = TrackActionValue.click_from_helper.ToString(),
                        }
                    };
                    EventTrackingApiAsync(myEvent);
                    #endregion
                    #region Firebase Analytics
                    eventTracker.SendEvent(AnalyticsScreenNameType.happy_life_club.ToString(),
                        Utility.SetFirebaseAnalyticParam("click-menu-EveryCare", AnalyticsScreenNameType.happy_life_club.ToString()));
                    #endregion
                    FlagClick = true;
            }
        }
    }
}
