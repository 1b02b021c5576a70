/*
 * Shows a grid of account menu tiles on a Xamarin.Forms page and sends each tap to a login-gated
 * destination while recording analytics. The constructor builds the tab menu and then calls
 * SetResponsive. SetResponsive uses CreateMenuList to build one MenuBoxModel per tile, each with
 * its own tap handler, and adds a MenuBox control for each to GridMainMenu. On appearing, the page
 * plays an open animation, checks connectivity and asks FunctionLogin whether to refresh. The tap
 * handlers share the FlagClick field. Most of them check connectivity, hand navigation to
 * FunctionLogin.ShowNavigationLoginAsync with a destination key, then send an IEventTracker event
 * and a server event through publicClassApi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Utilitys;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.PublicClass;
using CustomerApp.Controller;
using CustomerApp.Model;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using Utility = CustomerApp.Utilitys.Utility;
using Exception = System.Exception;
using Color = Xamarin.Forms.Color;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerProfile : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor through DependencyService and used by every tile
        /// handler to send a "my_info" event after its navigation step.
        /// </summary>
        private IEventTracker eventTracker;

        public CustomerProfile()
        {
            InitializeComponent();
            eventTracker = DependencyService.Get<IEventTracker>();
            On<iOS>().SetUseSafeArea(true);
            // The returned model replaces TabMenuModel, and this page is passed in with the
            // "CustomerProfile" key. The meaning of the three boolean flags is decided inside
            // MainControl.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "CustomerProfile", this, true, false, true);
            // Must come after InitializeComponent, because SetResponsive reads GridMainMenu, which
            // the XAML creates.
            SetResponsive();
        }
        /// <summary>
        /// Guard shared by all tile handlers. A handler sets it false on entry and true at its end,
        /// so a tap on any tile is ignored while another handler is still awaiting its login or
        /// navigation step.
        /// </summary>
        bool FlagClick = true;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Passes the page on top of the navigation stack (index Count - 1) together with this
            // page to the open animation.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // When offline, the internet popup is shown and the method returns before the login
            // check, so no refresh is attempted.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }

            FunctionLogin function = new FunctionLogin();

            // ShowNavigationLogin returns a bool, and RefreshData runs only when that result is
            // true.
            if (function.ShowNavigationLogin(Navigation))
                RefreshData();  
                  
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The count check is needed because on an empty stack Count - 1 would be -1 and the
            // indexer would throw.
            if (Navigation.NavigationStack.Count > 0)
            {
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
            }
            
        }

        private void RefreshData()
        {

        }

        /// <summary>
        /// Builds the ten tiles in display order: SetResponsive numbers them by their position in
        /// this list. Every tile gets its own TapGestureRecognizer bound to one handler, so adding
        /// a tile means adding a recognizer, a handler and an item here.
        /// </summary>
        List<MenuBoxModel> CreateMenuList()
        {
            List<MenuBoxModel> items = new List<MenuBoxModel>();

            TapGestureRecognizer Profile = new TapGestureRecognizer();
            Profile.Tapped += Profile_Tapped;

            TapGestureRecognizer Insurance = new TapGestureRecognizer();
            Insurance.Tapped += Insurance_Tapped;

            TapGestureRecognizer Benefit = new TapGestureRecognizer();
            Benefit.Tapped += Benefit_Tapped;

            TapGestureRecognizer Claim = new TapGestureRecognizer();
            Claim.Tapped += Claim_Tapped;

            TapGestureRecognizer PayMent = new TapGestureRecognizer();
            PayMent.Tapped += PayMent_Tapped;

            TapGestureRecognizer DocElc = new TapGestureRecognizer();
            DocElc.Tapped += DocElc_Tapped;

            TapGestureRecognizer Petition = new TapGestureRecognizer();
            Petition.Tapped += Petition_Tapped;  

            TapGestureRecognizer Privilege = new TapGestureRecognizer();
            Privilege.Tapped += Privilege_Tapped;

            TapGestureRecognizer EServicePolicyService = new TapGestureRecognizer();
            EServicePolicyService.Tapped += EServicePolicyService_Tapped;

            TapGestureRecognizer ELoan = new TapGestureRecognizer();
            ELoan.Tapped += ELoan_Tapped;

            items.Add(new MenuBoxModel
            {
                Text = "ข้อมูลส่วนตัว",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("PersonalInformation.png"),
                BoxClick = Profile
            });

            items.Add(new MenuBoxModel
            {
                Text = "ข้อมูลกรมธรรม์",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("notebook.png"),
                BoxClick = Insurance
            });

            items.Add(new MenuBoxModel
            {
                Text = "ผลประโยชน์ตามกรมธรรม์",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("BenefitsIcon.png"),
                BoxClick = Benefit
            });

            items.Add(new MenuBoxModel
            {
                Text = "เคลม",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("fine.png"),
                BoxClick = Claim
            });

            // The literal "\n" is swapped for Environment.NewLine so the label breaks onto two
            // lines using the platform's newline string.
            items.Add(new MenuBoxModel
            {
                Text = "ชำระเงิน/\nใบแจ้งเตือนชำระเบี้ย".Replace("\n", Environment.NewLine),
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("pay.png"),
                BoxClick = PayMent
            });

            items.Add(new MenuBoxModel
            {
                Text = "เอกสารอิเล็กทรอนิกส์",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("docelectronic.png"),
                BoxClick = DocElc
            });

            items.Add(new MenuBoxModel
            {
                Text = "ยื่นคำร้อง",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("complaint.png"),
                BoxClick = Petition
            });

            items.Add(new MenuBoxModel
            {
                Text = "สิทธิพิเศษ",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("gift.png"),
                BoxClick = Privilege
            });

            // This tile reuses the complaint.png icon that the petition tile also uses.
            items.Add(new MenuBoxModel
            {
                Text = "เปลี่ยนข้อมูลกรมธรรม์ (e-Pos)",
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("complaint.png"),
                BoxClick = EServicePolicyService
            });

            items.Add(new MenuBoxModel
            {
                Text = "กู้กรมธรรม์\n(E-Loan)".Replace("\n", Environment.NewLine),
                TextColor = Color.FromHex("#055eac"),
                Icon = ImageSource.FromFile("E_Loan.png"),
                BoxClick = ELoan
            });

            return items;
        }

        /// <summary>
        /// Unlike the other connectivity-checked handlers, this one has no else branch, but the
        /// flow is the same. When offline it shows the popup and returns. Otherwise the guard is
        /// taken, the login-gated navigation to the "EService" key is awaited, and then two
        /// tracking events are sent.
        /// </summary>
        private async void EServicePolicyService_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;

                FunctionLogin function = new FunctionLogin();

                // Analytics below run only after this await completes, so an exception thrown here
                // skips both events and the reset of FlagClick.
                await function.ShowNavigationLoginAsync(Navigation, "EService");

                // The event label is "click-menu-" followed by the tile's label text. The six
                // trailing nulls fill the remaining optional analytic fields.
                eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-เปลี่ยนข้อมูลกรมธรรม์ (e-Pos)", "my_info", null, null, null, null, null, null));

                EventTrackingModel myEvent = new Model.EventTrackingModel();

                myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                myEvent.FormFields = new EventPageViewModel()
                {
                    Menu = TrackMenuValue.e_service.ToString(),
                    Action = TrackActionValue.click_from_my_profile.ToString(),
                };

                // Called without await, so FlagClick is reset immediately rather than after the
                // server call finishes.
                publicClassApi.EventTrackingApiAsync(myEvent);

                FlagClick = true;
            }

        }

        /// <summary>
        /// Same flow as the other menu handlers, with the login-gated destination key "Privilege"
        /// and the privilege menu value in the server event.
        /// </summary>
        private async void Privilege_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "Privilege");

                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-สิทธิพิเศษ", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                    myEvent.FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.privilege.ToString(),
                        Action = TrackActionValue.click_from_my_profile.ToString(),
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }
        }

        /// <summary>
        /// Synchronous and not login-gated: it opens an external web page through Device.OpenUri
        /// and then records the same two events. With no await in the method, FlagClick is false
        /// only for the duration of this call.
        /// </summary>
        private void Petition_Tapped(object sender, EventArgs e)
        {

            if (FlagClick)
            {
                FlagClick = false;

                Device.OpenUri(new Uri("https://portal.example/sites/customer/Pages/RequestPage.aspx"));

                eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-ยื่นคำร้อง", "my_info", null, null, null, null, null, null));

                EventTrackingModel myEvent = new Model.EventTrackingModel();

                myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                myEvent.FormFields = new EventPageViewModel()
                {
                    Menu = TrackMenuValue.petition_form.ToString(),
                    Action = TrackActionValue.click_from_my_profile.ToString(),
                };

                publicClassApi.EventTrackingApiAsync(myEvent);

                FlagClick = true;
            }

        }

        /// <summary>
        /// Follows the shared pattern with the destination key "DocElc".
        /// </summary>
        private async void DocElc_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "DocElc");

                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-เอกสารอิเล็กทรอนิกส์", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                    // The menu value is the literal "e-document" rather than a TrackMenuValue
                    // member.
                    myEvent.FormFields = new EventPageViewModel()
                    {
                        Menu = "e-document",
                        Action = TrackActionValue.click_from_my_profile.ToString(),
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }

        }

        /// <summary>
        /// Follows the shared pattern with the destination key "Claim" and the claim menu value.
        /// </summary>
        private async void Claim_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "Claim");

                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-เคลม", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                    myEvent.FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.claim.ToString(),
                        Action = TrackActionValue.click_from_my_profile.ToString(),
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }
        }

        /// <summary>
        /// Follows the shared pattern; note the destination key is the plural "Benefits", while the
        /// tile's recognizer is named Benefit.
        /// </summary>
        private async void Benefit_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "Benefits");

                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-ผลประโยชน์ตามกรมธรรม์", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                    myEvent.FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.policy_benefits.ToString(),
                        Action = TrackActionValue.click_from_my_profile.ToString(),
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }
        }

        /// <summary>
        /// Follows the shared pattern with the destination key "PayMent" and the payment menu
        /// value.
        /// </summary>
        private async void PayMent_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "PayMent");

                    // The analytics label joins the two label lines with "/" and no newline,
                    // unlike the tile text built in CreateMenuList.
                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-ชำระเงิน/ใบแจ้งเตือนชำระเบี้ย", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                    myEvent.FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.payment.ToString(),
                        Action = TrackActionValue.click_from_my_profile.ToString(),
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }
        }

        /// <summary>
        /// Follows the shared pattern with the destination key "Insurance" and the policy
        /// information menu value.
        /// </summary>
        private async void Insurance_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "Insurance");

                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-ข้อมูลกรมธรรม์", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                    myEvent.FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.policy_information.ToString(),
                        Action = TrackActionValue.click_from_my_profile.ToString(),
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }
        }

        /// <summary>
        /// Follows the shared pattern with the destination key "Profile" and the personal
        /// information menu value.
        /// </summary>
        private async void Profile_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "Profile");

                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-ข้อมูลส่วนตัว", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                    myEvent.FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.personal_information.ToString(),
                        Action = TrackActionValue.click_from_my_profile.ToString(),
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }

        }

        /// <summary>
        /// After the login-gated navigation to "Eloan", this handler also starts the policy lookup.
        /// Its server event uses a different event type and model from the other tiles.
        /// </summary>
        private async void ELoan_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;

                    FunctionLogin function = new FunctionLogin();

                    await function.ShowNavigationLoginAsync(Navigation, "Eloan");

                    // GetPolicy_Web is async void and is not awaited. This handler therefore
                    // continues to the analytics and the FlagClick reset as soon as the lookup
                    // reaches its first await, while the lookup and any popup carry on
                    // independently.
                    GetPolicy_Web();

                    eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam($"click-menu-กู้กรมธรรม์(E-Loan)", "my_info", null, null, null, null, null, null));

                    EventTrackingModel myEvent = new Model.EventTrackingModel();

                    // Uses the Eloan_Profile event with an EventEloanModel. Tags, nameId and
                    // Campaign are all sent as empty strings.
                    myEvent.Event = TrackEventValue.Eloan_Profile.ToString();
                    myEvent.Tags = "";
                    myEvent.FormFields = new EventEloanModel()
                    {
                        nameId = "",
                        Campaign = "",
                    };

                    publicClassApi.EventTrackingApiAsync(myEvent);

                    FlagClick = true;
                }
            }
        }

        /// <summary>
        /// Clears the grid's children first, so calling this again rebuilds the tiles instead of
        /// duplicating them.
        /// </summary>
        private void SetResponsive()
        {
            GridMainMenu.Children.Clear();
            var ItemsList = CreateMenuList();


            // On tablets, one more star-sized column is appended to whatever columns GridMainMenu
            // already defines.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                GridMainMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }


            // Index records each tile's position, 0 through 9 for the ten tiles, and is handed to
            // MenuBox through ItemsSource.
            int i = 0;
            foreach (var item in ItemsList)
            {

                item.Index = i;
                GridMainMenu.Children.Add(new Controls.MenuBox() { ItemsSource = item });
                i++;

            }
        }



        /// <summary>
        /// Shows the loading overlay and posts the current userToken to the "policys" endpoint of
        /// the E-Loan API. It shows PopupInformation only when the reply reports success and lists
        /// no policies. Any exception becomes an alert, and the overlay is hidden in every case.
        /// </summary>
        private async void GetPolicy_Web()
        {
            try
            {
                await Utilitys.Extensions.PopupExtension.ShowLoading();

                var paramPolicyId = new
                {
                    userToken = UserId.MyProperty
                };

                // The anonymous object supplies a single userToken field, taken from
                // UserId.MyProperty.
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiEloan, "policys", paramPolicyId);

                var jsonDoc = JObject.Parse(jsonDocs); // converted string to JObject

                // JObject.Parse throws rather than returning null on malformed text, so bad
                // responses reach the catch block instead of this check.
                if (jsonDoc != null) // checked jObject
                {
                    // Compares the token's string form. A JSON boolean true renders as "True",
                    // whereas a string value "true" would not match and is treated as failure.
                    if (jsonDoc["status"].ToString() == "True") // checked status
                    {
                        // Re-parsing the string form of "output" accepts either a nested object or
                        // a JSON string that contains an object.
                        JToken resource = JToken.Parse(jsonDoc["output"].ToString());
                        List<JToken> resource_Policy = JToken.Parse(resource["data"]["policys"].ToString()).ToList();   // list of policy

                        // Only an empty policy list triggers the information popup. A non-empty
                        // list ends the method with nothing shown.
                        if (resource_Policy.Count() == 0)
                        {
                            // Waits 1000 ms before pushing the popup, without animation.
                            await Task.Delay(1000);

                            await Navigation.PushPopupAsync(new PopupInformation(), false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure shows its exception message in an alert with an OK button, whether
                // it comes from the request, from parsing, or from a missing key whose null value
                // was dereferenced.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs after success, after the alert, and when the status check fails, so the
                // overlay shown at the start is always dismissed.
                await Utilitys.Extensions.PopupExtension.HideLoading();
            }
        }
    }
}
