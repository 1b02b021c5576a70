/*
 * Builds the claim menu page, a grid of six tappable boxes, each opening its own claim page. The
 * constructor fills the grid through SetResponsive, which takes its entries from CreateMenuList.
 * Every tap handler first checks connectivity and shows an offline popup if there is none. It then
 * uses the shared FlagClick field so that only one navigation runs at a time, and logs analytics
 * once the push completes. OnAppearing plays an open animation and starts the login flow, and
 * OnDisappearing plays the close animation.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Views.CustomerProfile.Claims;
using CustomerApp.Views.CustomerProfile.Claims.ClaimCompensated;
using CustomerApp.Views.CustomerProfile.Claims.ClaimMedical;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Claim : ContentPage
    {
        /// <summary>
        /// Guards against double taps. Each handler sets it to false before awaiting the page push
        /// and sets it back to true after logging, so a second tap during the push is ignored
        /// rather than pushing a duplicate page.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Platform analytics service resolved through DependencyService. It is used for screen
        /// names and for the Firebase-style click events.
        /// </summary>
        private IEventTracker eventTracker;
        public Claim()
        {
            InitializeComponent();

            // Keeps content inside the iOS safe area so the menu is not hidden by the notch or
            // home indicator. On other platforms this has no effect.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // The shared tab menu is configured for this page, and the returned model replaces the
            // field. This runs before SetResponsive builds the claim boxes.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Claim", this, true, false, true);
            SetResponsive();

            // Resolved after layout setup. OnAppearing and the tap handlers all call into this
            // field, so it must be assigned in the constructor.
            eventTracker = DependencyService.Get<IEventTracker>();

        }

        #region Menu

        /// <summary>
        /// Returns the six menu entries in display order: medical claim history, compensation
        /// history, how to claim, form download, e-Claim, and FAQ. Each entry gets its own
        /// TapGestureRecognizer wired to the matching handler, so a tap on a box goes directly to
        /// that handler. Adding an entry here is enough for SetResponsive to show it.
        /// </summary>
        List<MenuBoxModel> CreateMenuList()
        {
            List<MenuBoxModel> ListMenu = new List<MenuBoxModel>();

            TapGestureRecognizer gsrStatusClaim = new TapGestureRecognizer();
            gsrStatusClaim.Tapped += StatusClaim_Tapped;

            ListMenu.Add(new MenuBoxModel()
            {
                Text = "ประวัติเคลมค่ารักษาพยาบาล",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("ClaimHospital.png"),
                BoxClick = gsrStatusClaim
            });

            TapGestureRecognizer gsrCompensationClaim = new TapGestureRecognizer();
            gsrCompensationClaim.Tapped += CompensationClaim_Tapped;

            ListMenu.Add(new MenuBoxModel()
            {
                Text = "ประวัติเคลมค่าชดเชย",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("CliamReply.png"),
                BoxClick = gsrCompensationClaim
            });

            TapGestureRecognizer gsrHowToClaim = new TapGestureRecognizer();
            gsrHowToClaim.Tapped += HowToClaim_Tapped;

            ListMenu.Add(new MenuBoxModel()
            {
                Text = "วิธีการ / ข้อแนะนำการเคลม",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("fineDemand.png"),
                BoxClick = gsrHowToClaim
            });

            #region

            TapGestureRecognizer gsrClaimDowload = new TapGestureRecognizer();
            gsrClaimDowload.Tapped += ClaimDowload_Tapped;

            ListMenu.Add(new MenuBoxModel()
            {
                Text = "ดาวน์โหลดฟอร์มเคลม",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("formDownload.png"),
                BoxClick = gsrClaimDowload
            });

            #endregion

            #region

            TapGestureRecognizer gsrEClaim = new TapGestureRecognizer();
            gsrEClaim.Tapped += EServiceClaim_Tapped;

            ListMenu.Add(new MenuBoxModel()
            {
                Text = "ส่งเคลม (e-Claim)",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("sendDoc.png"),
                BoxClick = gsrEClaim
            });

            #endregion

            #region

            TapGestureRecognizer gsrQuestionClaim = new TapGestureRecognizer();
            gsrQuestionClaim.Tapped += QuestionClaim_Tapped;

            ListMenu.Add(new MenuBoxModel()
            {
                Text = "คำถามที่พบบ่อย",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("ClaimQA.png"),
                BoxClick = gsrQuestionClaim
            });

            #endregion

            return ListMenu;

        }
        /// <summary>
        /// Opens the e-Claim web flow by adding "Claim" to the base e-Service URL. Unlike the other
        /// handlers, it sends only the Firebase event and makes no EventTrackingApiAsync call.
        /// </summary>
        private async void EServiceClaim_Tapped(object sender, EventArgs e)
        {
            // The connectivity check comes before the FlagClick check, so an offline tap always
            // shows the popup and leaves the flag untouched.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;
                // The push is awaited with animation off. The event below is sent only after the
                // new page is on the stack.
                await Navigation.PushAsync(new eServiceLanding(publicClassApi.UrleService + "Claim"), false);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_menu-ส่งเคลม (e-Claim)", "claim"));
                FlagClick = true;
            }

        }
        /// <summary>
        /// Opens BrowseClaim and records a page-view event through the API only. It sends no
        /// Firebase event.
        /// </summary>
        private async void BrowseClaim_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new BrowseClaim(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.send_claim.ToString(),
                        Action = TrackActionValue.click_from_claim.ToString()
                    }
                };
                // Called without await, so FlagClick is reset right away and does not wait for the
                // tracking request.
                publicClassApi.EventTrackingApiAsync(myEvent);
                FlagClick = true;
            }
        }
        /// <summary>
        /// Opens compensation claim history and logs both the API page-view event and the Firebase
        /// click event.
        /// </summary>
        private async void CompensationClaim_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new CompensationClaim(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.compensation_claim_history.ToString(),
                        Action = TrackActionValue.click_from_claim.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_menu-ประวัติเคลมค่าชดเชย", "claim"));
                FlagClick = true;
            }
        }
        /// <summary>
        /// Opens the claim form download page, then logs the download_form_claim page view and the
        /// matching Firebase click.
        /// </summary>
        private async void ClaimDowload_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new ClaimDowload(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.download_form_claim.ToString(),
                        Action = TrackActionValue.click_from_claim.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_menu-ดาวน์โหลดฟอร์มเคลม", "claim"));
                FlagClick = true;
            }

        }
        /// <summary>
        /// Opens the FAQ page, then logs the questions page view and the matching Firebase click.
        /// </summary>
        private async void QuestionClaim_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new QuestionClaim(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.questions.ToString(),
                        Action = TrackActionValue.click_from_claim.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_menu-คำถามที่พบบ่อย", "claim"));
                FlagClick = true;
            }

        }
        /// <summary>
        /// Opens medical claim history. It logs under medical_claim_history, matching the first box
        /// built in CreateMenuList.
        /// </summary>
        private async void StatusClaim_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new StatusClaim(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.medical_claim_history.ToString(),
                        Action = TrackActionValue.click_from_claim.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_menu-ประวัติเคลมค่ารักษาพยาบาล", "claim"));
                FlagClick = true;
            }
        }
        /// <summary>
        /// Opens the claim guidance page and logs it under claim_recommend.
        /// </summary>
        private async void HowToClaim_Tapped(object sender, EventArgs e)
        {
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new HowToClaim(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.claim_recommend.ToString(),
                        Action = TrackActionValue.click_from_claim.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_menu-วิธีการ / ข้อแนะนำการเคลม", "claim"));
                FlagClick = true;
            }
        }

        #endregion

        #region Responsive

        /// <summary>
        /// Rebuilds the menu grid from CreateMenuList. Each box receives its model with a running
        /// Index, so the first entry gets 0 and the sixth gets 5.
        /// </summary>
        void SetResponsive()
        {
            // Clearing first means a repeated call replaces the boxes instead of appending a
            // second set.
            GridMainMenu.Children.Clear();

            var MenuList = CreateMenuList();

            // On tablets one star-sized column is added to the grid. On phones the column
            // definitions are left as they are.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                GridMainMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            int Index = 0;
            foreach (var TabsItem in MenuList)
            {
                TabsItem.Index = Index;
                GridMainMenu.Children.Add(new MenuBox { ItemsSource = TabsItem });
                Index++;
            }
        }

        #endregion

        /// <summary>
        /// The screen name is set before base.OnAppearing. After that the page animates in, checks
        /// connectivity and then runs the login flow.
        /// </summary>
        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("cliam", null);
            base.OnAppearing();

            // Animates the topmost page on the navigation stack. This is the page itself when it
            // has just been pushed.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // When offline, the method returns after the popup, so the login flow and data refresh
            // are skipped until the page appears again with a connection.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            //start login flow

            var funtion = new FunctionLogin();
            // Hands the navigation stack to the login helper, which reports a boolean. The next
            // step depends on that result.
            bool response = funtion.ShowNavigationLogin(Navigation);

            // Data is refreshed only when the login helper returns true.
            if (response)
            {
                RefreshData();
            }
        }
        /// <summary>
        /// base.OnDisappearing runs first, then the close animation is played for the top page.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // The count check prevents indexing into an empty navigation stack, which would throw
            // when the page disappears with nothing left on the stack.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }

        void RefreshData()
        {

        }
    }
}
