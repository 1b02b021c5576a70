/*
 * Shows the signed-in customer's insurance policies as a list of tappable cards. Each time the
 * page appears it clears the list and checks the connection, then asks ShowNavigationLogin whether
 * the user may see data. Only when that returns true does RefreshData post the user id, parse the
 * JSON reply into BenefitModel items and build one card per item with CreateDesignGridRadius.
 * Tapping a card or LabelPayMent pushes another page and sends tracking events, and both taps
 * share FlagClick. When the passcode popup closes, Nav_Disappearing repeats the login check
 * without navigating and reloads if it passes.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.LogIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Benefits : ContentPage
    {
        /// <summary>
        /// Parsed policies, replaced with a new list on every RefreshData call before the cards are
        /// built from it.
        /// </summary>
        List<BenefitModel> DataBenefits;
        public class objId
        {
            public int Id { get; set; }
        }
        /// <summary>
        /// Shared tap guard for the label and every card: it is set false before the awaited push
        /// and back to true afterwards, so a second tap arriving while a page is being pushed is
        /// ignored.
        /// </summary>
        bool FlagClick = true;

        /// <summary>
        /// Resolved once when the page is constructed and reused for every analytics event sent
        /// from this page.
        /// </summary>
        IEventTracker eventTracker = DependencyService.Get<IEventTracker>();
        public Benefits()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // Replaces TabMenuModel with the menu object MainControl returns for this page and its
            // navigation.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Benefits",this, true);
            Responsive();

            // Tapping the label opens BenefitAll, then records a page-view event and an analytics
            // event.
            LabelPayMent.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {

                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new BenefitAll(), false);
                        EventTrackingModel myEvent = new EventTrackingModel();
                        myEvent.Event = TrackEventValue.happy_life_page_view.ToString();
                        EventPageViewModel eventTrackingModel = new EventPageViewModel();
                        eventTrackingModel.Menu = TrackMenuValue.policy_contract_details.ToString();
                        eventTrackingModel.Action = TrackActionValue.click_from_policy_benefits.ToString();
                        myEvent.FormFields = eventTrackingModel;
                        // Not awaited, so the tracking request runs on its own and does not delay
                        // resetting FlagClick.
                        publicClassApi.EventTrackingApiAsync(myEvent);

                        eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam(screenName: "click-policy_benefit_tab-รวมผลประโยชน์ของสัญญาเพิ่มเติม", screenClass: "insurance_benefits"));
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// Only tablets change the row height and spacings; on phones the values from the XAML stay
        /// as they are.
        /// </summary>
        private void Responsive()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                RowTitle.Height = 65;
                stackMain.Spacing = 15;
                MainStack.Spacing = 27;
            }
        }
        

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Cleared on every appearance because RefreshData only appends cards, so returning to
            // the page would otherwise show each policy twice.
            if (MainStack.Children != null)
            {
                MainStack.Children.Clear();
            }
            // When offline, the popup is shown and the list stays empty until the next appearance.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                // The check returns false whenever it has already opened a login popup or left the
                // page, and no data is loaded in that case.
                if (ShowNavigationLogin(Navigation))
                {
                    RefreshData();
                }
            }


        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Emptying the list here means cards are always rebuilt from fresh data the next time
            // the page appears.
            if (MainStack.Children != null) MainStack.Children.Clear();
        }
        /// <summary>
        /// Opens BenefitDetail for the tapped policy id and sends the policy name as the payment
        /// parameter, with an empty string when it is null.
        /// </summary>
        async void FrameSelect_Clicked(int policY_ID, string policyname)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new BenefitDetail(policY_ID), false);
                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam(screenName: "click-policy_benefit_tab-รวมผลประโยชน์ของสัญญาเพิ่มเติม", payment: policyname ?? ""));
                FlagClick = true;
            }
        }
        /// <summary>
        /// A loading overlay is shown first and hidden in finally, on success and on failure alike.
        /// Any exception from the request, the JSON parsing or a missing key is shown to the user
        /// as an alert carrying the exception message.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                var paramNameId = new { Id = UserId.MyProperty };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetCustomerPolicy/", paramNameId);

                JObject jsonDoc = JObject.Parse(jsonDocs);
                DataBenefits = new List<BenefitModel>();
                if (jsonDoc != null)
                {
                    // Newtonsoft prints a JSON boolean true as "True", so a lowercase string
                    // "true" would not match and would leave the list empty.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // The output value is turned into text and parsed again, which works
                        // whether it arrives as a nested object or as a JSON string.
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        if (resourceSer != null)
                        {

                            // If CUSTOMER_POLICY_DATA is absent, resource is null and the Count
                            // call below throws into the catch block.
                            JToken resource = resourceSer["CUSTOMER_POLICY_DATA"];
                            for (int i = 0; i < resource.Count(); i++)
                            {

                                // POLICY_ID must parse as an int, or the whole load fails. An
                                // empty POLICY or TITLE becomes "-", so
                                // {"POLICY_ID":"12","POLICY":"","TITLE":"Plan A"} gives Title "-"
                                // and TitleDetail "Plan A".
                                DataBenefits.Add(new BenefitModel()
                                {
                                    policY_ID = int.Parse(resource[i]["POLICY_ID"].ToString()),
                                    Title = resource[i]["POLICY"].ToString() != "" ? resource[i]["POLICY"].ToString() : "-",
                                    TitleDetail = resource[i]["TITLE"].ToString() != "" ? resource[i]["TITLE"].ToString() : "-"
                                });
                            }
                        }
                    }
                }
                // Cards are added in the order the response lists them, and an empty list adds
                // none.
                foreach (var item in DataBenefits)
                {
                    MainStack.Children.Add(CreateDesignGridRadius(item));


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
        /// Builds one card as a 2×2 grid. Row 0 holds a blue header with the policy number in the
        /// star column and an arrow in the auto-width column. Row 1 holds a white band with the
        /// title detail. Each BoxView is added before the view in the same cell so it is drawn
        /// underneath as that cell's background.
        /// </summary>
        private GridRadius CreateDesignGridRadius(BenefitModel Data)
        {

            GridRadius gridRadius = new GridRadius()
            {

                BorderColor = Color.Transparent,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8
            };


            Grid grid1 = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,

                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto) },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                }
            };
            gridRadius.Children.Add(grid1);



            grid1.Children.Add(new BoxView()
            {
                BackgroundColor = Color.FromHex("#4fc3f7")

            }, 0, 0);
            grid1.Children.Add(new Label
            {
                Text = "กรมธรรม์เลขที่ " + Data.Title,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.White,
                Margin = new Thickness(15, 0, 5, 0),
                VerticalTextAlignment = TextAlignment.Center,

            }, 0, 0);
            grid1.Children.Add(new BoxView()
            {
                BackgroundColor = Color.FromHex("#4fc3f7")

            }, 1, 0);


            grid1.Children.Add(new Image()
            {
                Source = ImageSource.FromFile("ArrowWhite.png"),
                Margin = new Thickness(10, 0, 10, 0),

                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,

            }, 1, 0);


            var boxType1 = new BoxView()
            {
                BackgroundColor = Color.White
            };
            grid1.Children.Add(boxType1, 0, 1);
            // Spanning both columns lets the white background also cover the arrow column in the
            // second row.
            Grid.SetColumnSpan(boxType1, 2);
            var labelT1 = new Label
            {
                Text = Data.TitleDetail,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(15, 0, 5, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,

            };

            grid1.Children.Add(labelT1, 0, 1);

            TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer();
            // The lambda captures this card's Data, so each card opens its own policy, and
            // TitleDetail is passed as the policy name.
            tapGestureRecognizer1.Tapped += (s, e) => FrameSelect_Clicked(Data.policY_ID, Data.TitleDetail);

            gridRadius.GestureRecognizers.Add(tapGestureRecognizer1);

            return gridRadius;
        }
        /// <summary>
        /// Resets ExFlag to "0". An empty or "C" user type is treated as a customer: with no user
        /// id the login popup opens, and when a passcode check is due the PIN popup opens.
        /// Otherwise it stamps UserLoginTime with the current UTC ticks and returns true. Any other
        /// user type is sent to UserIsP. It returns true only in the stamping branch.
        /// </summary>
        public bool ShowNavigationLogin(INavigation Navigation)
        {
            ExFlag.MyProperty = "0";
            if ((UserType.MyProperty == "" || UserType.MyProperty == "C"))
            {
                if (UserId.MyProperty == "")
                {
                    GotoLogin(Navigation, "");
                    return false;
                }
                else
                {
                    if (Utility.CheckRequestPasscodeVerify())
                    {

                        GotoLoginPin(Navigation, "");
                        return false;
                    }
                    else
                    {
                        UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }

                }
            }
            else
            {
                GotoUserIsP(Navigation);
                return false;
            }
        }
        /// <summary>
        /// Same decision as ShowNavigationLogin but without opening anything, used after the PIN
        /// popup closes so a failed check does not open the popup again.
        /// </summary>
        public bool ShowNavigationLogin_FLAG()
        {
            ExFlag.MyProperty = "0";
            if ((UserType.MyProperty == "" || UserType.MyProperty == "C"))
            {
                if (UserId.MyProperty == "")
                {
                    return false;
                }
                else
                {
                    if (Utility.CheckRequestPasscodeVerify())
                    {
                        return false;
                    }
                    else
                    {
                        UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }

                }
            }
            else
            {
                return false;
            }
        }
        private async void GotoLogin(INavigation Navigation, string NamePage)
        {

            // Any open popups are closed before the login popup is pushed.
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            PopupLoginPage Nav = new PopupLoginPage(0, NamePage);
            await Navigation.PushPopupAsync(Nav);
        }
        private async void GotoLoginPin(INavigation Navigation, string NamePage)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            PopupLoginPin Nav = new PopupLoginPin(0, NamePage);
            // When the PIN popup closes, Nav_Disappearing rechecks the login state and loads the
            // policies if the check now passes.
            Nav.Disappearing += Nav_Disappearing;
            await Navigation.PushPopupAsync(Nav);
        }
        private async void Nav_Disappearing(object sender, EventArgs e)
        {
            if (ShowNavigationLogin_FLAG())
            {
                RefreshData();
            }
        }
        /// <summary>
        /// Puts UserIsP under the top page of the stack and pops the top page without animation, so
        /// UserIsP takes its place. An empty stack leaves navigation unchanged.
        /// </summary>
        private async void GotoUserIsP(INavigation Navigation)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            UserIsP Nav = new UserIsP();
            if (Navigation.NavigationStack.Count > 0)
            {
                var PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                Navigation.InsertPageBefore(Nav, PageBeforeNav);
                await Navigation.PopAsync(false);

            }

        }

        /// <summary>
        /// Static, so it can be called with any navigation object; the parameter itself is not
        /// used.
        /// </summary>
        public static async void CloseAllPopUp(INavigation Navigation)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

    }
}
