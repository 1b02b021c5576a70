/*
 * Builds the shared header and tab-bar model (MainMenuModel) that pages bind to. It fills in the
 * title, visibility flags and icons, and wires the commands for the tab buttons, back, home, bell
 * and tier card. Each Set* variant sets its own flags and then hands the model to one of the two
 * SetDefaultMenu overloads, which add the page-dependent commands and the badge text. The click
 * handlers share the static tapped flag, so only one navigation runs at a time; they send
 * analytics, push or pop pages or go through the login flow, and post a tracking event. Three
 * parallel static lists record the model, page and name of each entry, and the ChangeBadge*
 * methods rewrite the badge on one entry and rebind its page.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Views;
using CustomerApp.Views.HappyLifeClub;
using CustomerApp.Views.Notification;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Controller
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    partial class MainControl : ContentPage
    {
        /// <summary>
        /// These three lists run in parallel: position i in each describes the same entry.
        /// ChangeBadgeBackSwipe indexes thisContentPage and thisPageName with thisModel.Count - 2,
        /// so all three must always have the same length.
        /// </summary>
        public static List<MainMenuModel> thisModel = new List<MainMenuModel>();
        public static List<ContentPage> thisContentPage = new List<ContentPage>();
        public static List<string> thisPageName = new List<string>();
        /// <summary>
        /// Shared tap gate for every handler below. Each handler proceeds only while this is true,
        /// clears it, and sets it back after its awaited navigation. A second tap made while a push
        /// or pop is still pending is therefore dropped rather than queued. It starts true so the
        /// first tap works.
        /// </summary>
        public static bool tapped = true;
        /// <summary>
        /// Forces the back button and the tab menu on and the bell off, then defers to
        /// SetDefaultMenu. For PageName "LandingPage" that call turns the bell back on and hides
        /// the home button. This overload wires no bell command and does not touch the history
        /// lists.
        /// </summary>
        public static MainMenuModel SetResposiveMainMenu(object tabMenuModel, MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page)
        {
            Model.Title = Page.Title;
            Model.ShowBackBtn = true;
            Model.Showmenu = true;
            Model.ShowBell = false;
            Model.RotateBack = 90;
            Model.IconSource = ImageSource.FromFile("bell.png");
            // SetDefaultMenu runs last, so its page-dependent choices for home button, bell and
            // badge override the values set above.
            Model = SetDefaultMenu(Model, Navigation, PageName, Page);
            return Model;
        }

        public static MainMenuModel SetResposiveMainMenu(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool ShowBackBtn, bool Showtabmenu, bool ShowBell )
        {
            Model.Title = Page.Title;
            Model.ShowBackBtn = ShowBackBtn;
            // The toolbar follows ShowBackBtn, so a page built without a back button also gets no
            // toolbar.
            Model.Showtoolbar = ShowBackBtn;
            // The bell stays hidden whatever ShowBell says, unless SetDefaultMenu below turns it
            // on for LandingPage.
            Model.ShowBell = false;
            Model.Showmenu = Showtabmenu;
            Model.RotateBack = 90;
            Model.IconSource = ImageSource.FromFile("bell.png");
            // The lambda captures this page's Navigation, so tapping the bell pushes the
            // notifications page onto the stack of the page that built the model.
            Model.tapSnowBallCommand = new Command((() => SnowBall_Clicked(Navigation)));
            Model = SetDefaultMenu(Model, Navigation, PageName, Page);

            // The landing page resets the history to a single entry. ChangeBadgeGoToHome relies on
            // First() being that page, and ChangeBadge relies on Last() being the current entry.
            if (PageName == "LandingPage")
            {
                thisModel.Clear();
                thisContentPage.Clear();
                thisPageName.Clear();

                thisModel.Add(Model);
                thisContentPage.Add(Page);
                thisPageName.Add(PageName);
            }
            return Model;
        }

        /// <summary>
        /// Header variant showing the member's name and tier, with a help icon and a fixed
        /// member-card image. Only ShowBackBtn among the flags is taken from the caller; toolbar,
        /// menu, bell and tier are forced on. SetDefaultMenu then shows the home button on every
        /// page except LandingPage.
        /// </summary>
        public static MainMenuModel SetTierMainMenuPage2(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool ShowBackBtn, bool Showtabmenu, bool ShowBell, bool ShowFullName, bool ShowTier)
        {
            var temp = PublicClass.FullName.MyProperty.Length > 15 ? (PublicClass.FullName.MyProperty.Substring(0, 15) + "...") : PublicClass.FullName.MyProperty;
            // The name shown is the full stored name behind a fixed prefix.
            Model.FullName = "คุณ" + PublicClass.FullName.MyProperty;
            Model.ShowBackBtn = ShowBackBtn;
            Model.Showtoolbar = true;
            Model.ShowBell = false;
            Model.Showmenu = true;
            Model.RotateBack = 90;
            Model.ShowHomeBtn = false;
            // The bell ends up shown, and SetDefaultMenu only ever sets it to true, so it stays
            // on.
            Model.ShowBell = true;
            // This false is provisional: SetDefaultMenu recomputes ShowBadge and shows it only on
            // LandingPage with a non-zero count.
            Model.ShowBadge = false;
            Model.ShowHomeBtn = false;
            Model.ShowTier = true;
            Model.TierName = PublicClass.TierName.MyProperty;
            Model.IconTierSource = ImageSource.FromFile("Help.png");
            Model.TierSource = ImageSource.FromFile("membercard.png");
            Model = SetDefaultMenu(Model, Navigation, PageName, Page);
            return Model;
        }

        /// <summary>
        /// Same as SetTierMainMenuPage2, except the tier icon comes from
        /// Utility.ImageCustomerTier_TierName instead of a fixed file. TierSource is not set, so it
        /// keeps whatever the model already held.
        /// </summary>
        public static MainMenuModel SetTierMainMenuPage(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool ShowBackBtn, bool Showtabmenu, bool ShowBell, bool ShowFullName, bool ShowTier)
        {
            var temp = PublicClass.FullName.MyProperty.Length > 15 ? (PublicClass.FullName.MyProperty.Substring(0, 15) + "...") : PublicClass.FullName.MyProperty;
            Model.FullName = "คุณ" + PublicClass.FullName.MyProperty;
            Model.ShowBackBtn = ShowBackBtn;
            Model.Showtoolbar = true;
            Model.ShowBell = false;
            Model.Showmenu = true;
            Model.RotateBack = 90;
            Model.ShowHomeBtn = false;
            Model.ShowBell = true;
            Model.ShowBadge = false;
            Model.ShowHomeBtn = false;
            Model.TierName = PublicClass.TierName.MyProperty;
            Model.ShowTier = true;
            Model.IconTierSource = Utility.ImageCustomerTier_TierName();
            Model = SetDefaultMenu(Model, Navigation, PageName, Page);
            return Model;
        }

        /// <summary>
        /// Same as SetTierMainMenuPage2, but without a back-button argument, so ShowBackBtn keeps
        /// its previous value on the model.
        /// </summary>
        public static MainMenuModel SetTierMainMenuPageMain(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool Showtabmenu, bool ShowBell, bool ShowFullName, bool ShowTier)
        {
            var temp = PublicClass.FullName.MyProperty.Length > 15 ? (PublicClass.FullName.MyProperty.Substring(0, 15) + "...") : PublicClass.FullName.MyProperty;
            Model.FullName = "คุณ" + PublicClass.FullName.MyProperty;
            Model.Showtoolbar = true;
            Model.ShowBell = false;
            Model.Showmenu = true;
            Model.RotateBack = 90;
            Model.ShowHomeBtn = false;
            Model.ShowBell = true;
            Model.ShowBadge = false;
            Model.ShowHomeBtn = false;
            Model.ShowTier = true;
            Model.TierName = PublicClass.TierName.MyProperty;
            Model.IconTierSource = ImageSource.FromFile("Help.png");
            Model.TierSource = ImageSource.FromFile("membercard.png");
            Model = SetDefaultMenu(Model, Navigation, PageName, Page);
            return Model;
        }
        /// <summary>
        /// Replaces the page and model of the newest history entry while keeping its recorded name,
        /// so later ChangeBadge calls rebind the replacement page. The lists must not be empty, or
        /// the index Count - 1 is -1 and the assignment throws.
        /// </summary>
        internal static void SetNewContent(MainMenuModel tabMenuModel, ContentPage popupLoginPage)
        {
            thisContentPage[thisContentPage.Count - 1] = popupLoginPage;
            thisModel[thisModel.Count - 1] = tabMenuModel;

        }
        /// <summary>
        /// Like the history-resetting overload, but the toolbar is always shown and RotateBack is 0
        /// instead of 90. The bell is again left to SetDefaultMenu.
        /// </summary>
        public static MainMenuModel SetResposiveMainMenuPage(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool ShowBackBtn, bool Showtabmenu, bool ShowBell)
        {
            Model.Title = Page.Title;
            Model.ShowBackBtn = ShowBackBtn;
            Model.Showtoolbar = true;
            Model.ShowBell = false;
            Model.Showmenu = Showtabmenu;
            Model.RotateBack = 0;
            Model.IconSource = ImageSource.FromFile("bell.png");
            Model.tapSnowBallCommand = new Command((() => SnowBall_Clicked(Navigation)));
            Model = SetDefaultMenu(Model, Navigation, PageName, Page);
            return Model;
        }

        /// <summary>
        /// Uses a share icon in place of the bell image and honours the caller's ShowBell.
        /// Showtoolbar still follows ShowBackBtn.
        /// </summary>
        public static MainMenuModel SetResposiveMainMenuEm(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool ShowBackBtn, bool Showtabmenu, bool ShowBell)
        {
            Model.Title = Page.Title;
            Model.ShowBackBtn = ShowBackBtn;
            Model.Showtoolbar = ShowBackBtn;
            Model.ShowBell = ShowBell;
            Model.Showmenu = Showtabmenu;
            Model.RotateBack = 90;
            Model.IconSource = ImageSource.FromFile("shareicon.png");
            Model.tapSnowBallCommand = new Command((() => SnowBall_Clicked(Navigation)));
            Model = SetDefaultMenu(Model, Navigation, PageName, Page);
            // Set after SetDefaultMenu so it overrides the badge visibility computed there; this
            // variant never shows a badge.
            Model.ShowBadge = false;
            return Model;
        }


        /// <summary>
        /// Takes a plain title string instead of a page and so calls the string overload of
        /// SetDefaultMenu. That overload's back button always pops one page and shows the badge on
        /// most pages.
        /// </summary>
        public static MainMenuModel SetResposiveMainMenuBadge(MainMenuModel Model, INavigation Navigation, string PageName, string PageTitle, bool ShowBackBtn, bool Showtabmenu, bool ShowBell)
        {
            Model.Title = PageTitle;
            Model.ShowBackBtn = ShowBackBtn;
            Model.Showtoolbar = ShowBackBtn;
            Model.Showmenu = Showtabmenu;
            Model.ShowBell = ShowBell;
            Model.RotateBack = 90;
            Model.IconSource = ImageSource.FromFile("bell.png");
            Model.tapSnowBallCommand = new Command((() => SnowBall_Clicked(Navigation)));
            Model = SetDefaultMenu(Model, Navigation, PageName, PageTitle);
            return Model;
        }

        /// <summary>
        /// Bell handler. A logged-in user, meaning UserId is not blank, gets the notifications page
        /// pushed directly. Anyone else is sent through FunctionLogin with the target name
        /// "Notification".
        /// </summary>
        private static async void SnowBall_Clicked(INavigation navigation)
        {
            if (tapped)
            {
                tapped = false;

                var eventTracker = DependencyService.Get<IEventTracker>();
                eventTracker.SendEvent("menu_navigation", Utility.SetFirebaseAnalyticParam("click-menu-notification", "homepage"));

                if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
                {
                    await navigation.PushAsync(new Notification(), false);
                }
                else
                {
                    var function = new PublicClass.FunctionLogin();
                    await function.ShowNavigationLoginAsync(navigation, "Notification");
                }
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.notification.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString()
                    }
                };
                // The tracking call is not awaited, so tapped is released without waiting for the
                // request to finish.
                publicClassApi.EventTrackingApiAsync(myEvent);
                tapped = true;
            }
        }

        private static void Image_Clicked()
        {

        }

        /// <summary>
        /// Applies the page-dependent part of the header. The menu image height is 25, or 40 on
        /// tablets, and any other idiom keeps 25. It then wires the tab, tier, home and back
        /// commands, and finally computes the badge from the global count.
        /// </summary>
        public static MainMenuModel SetDefaultMenu(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page)
        {
            Model.imageMenuHeight = 25;
            // Only the landing page hides the home button and forces the bell on. On other pages
            // the bell keeps whatever the caller set.
            if (PageName == "LandingPage")
            {
                Model.ShowHomeBtn = false;
                Model.ShowBell = true;
                Model.ShowBadge = false;
            }
            else
            {
                Model.ShowHomeBtn = true;
            }

            if (Device.Idiom == TargetIdiom.Phone)
            {

            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                Model.imageMenuHeight = 40;
            }

            // A tab command is not assigned when PageName names that tab's own page, so the model
            // keeps its previous command for it. Tapping the current tab then does not push a
            // second copy of the page.
            if (PageName != "NewMenuPage")
                Model.tap1Command = new Command((() => NewMenu_Clicked(Navigation)));

            if (PageName != "insured")
                Model.tap2Command = new Command((() => insuredMenu_Clicked(Navigation)));

            if(PageName != "Privilege")
                Model.tap3Command = new Command((() => Privilege_Clicked(Navigation)));

            if(PageName != "Insurance")
                Model.tap4Command = new Command((() => Insurance_Clicked(Navigation)));

            if (PageName != "PrivilegeCardTier")
                Model.tapTierCommand = new Command((() => Tier_Clicked(Navigation)));

            Model.tapHomeCommand = new Command((() => Home_Clicked(Navigation, PageName)));

            // The two privilege "view all" pages use the string Back_Clicked overload, which
            // rebuilds the privilege page underneath. Back on Privilege itself behaves like Home,
            // and every other page simply pops.
            if (PageName == "PrivilegeViewAll" || PageName == "PrivilegeViewCouponAll")
            {
                Model.BackCommand = new Command((() => Back_Clicked(Navigation, PageName)));
            }
            else if (PageName == "Privilege")
            {
                Model.BackCommand = new Command((() => Home_Clicked(Navigation, PageName)));
            }
            else
            {
                Model.BackCommand = new Command((() => Back_Clicked(Navigation, Page)));
            }
            // For a logged-out user the global badge count is also reset to 0, so a stale count is
            // not shown after logout.
            int BadgeNumber = 0;
            if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
            {
                BadgeNumber = PublicClass.BadgeNumber.MyProperty;
            }
            else
            {
                PublicClass.BadgeNumber.MyProperty = 0;
            }
            // Counts up to 9 show as the number and larger ones collapse to "9+": 0 gives "0", 7
            // gives "7", 12 gives "9+".
            Model.BadgeNumber = (string.IsNullOrWhiteSpace(BadgeNumber.ToString()) ? "" : (BadgeNumber <= 9 ? BadgeNumber.ToString() : "9+"));
            // The badge is visible only on LandingPage with a non-zero count. For example, a count
            // of 3 on Privilege leaves it hidden.
            Model.ShowBadge = (PageName == "LandingPage" ? ((BadgeNumber==0?false:true)) : false);
            return Model;
        }

        /// <summary>
        /// Title-based variant used by SetResposiveMainMenuBadge. It shows the bell on LandingPage
        /// and NewMenuPage and leaves ShowHomeBtn untouched there. It wires no tier command, and
        /// its badge is visible on any page except the three reading pages checked below.
        /// </summary>
        public static MainMenuModel SetDefaultMenu(MainMenuModel Model, INavigation Navigation, string PageName, string PageTitle)
        {
            Model.imageMenuHeight = 25;
            if (PageName == "LandingPage" || PageName == "NewMenuPage")
            {
                Model.ShowBell = true;
            }
            else
            {
                Model.ShowHomeBtn = true;
            }
            if (Device.Idiom == TargetIdiom.Phone)
            {

            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                Model.imageMenuHeight = 40;
            }
            if (PageName != "NewMenuPage")
                Model.tap1Command = new Command((() => NewMenu_Clicked(Navigation)));

            if (PageName != "insured")
                Model.tap2Command = new Command((() => insuredMenu_Clicked(Navigation)));

            if (PageName != "Privilege")
                Model.tap3Command = new Command((() => Privilege_Clicked(Navigation)));

            if (PageName != "Insurance")
                Model.tap4Command = new Command((() => Insurance_Clicked(Navigation)));

            // With no page to pass, back here always pops exactly one page.
            Model.BackCommand = new Command((() => Back_Clicked(Navigation)));
            Model.tapHomeCommand = new Command((() => Home_Clicked(Navigation, PageName)));

            int BadgeNumber = 0;
            if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
            {
                BadgeNumber = PublicClass.BadgeNumber.MyProperty;
            }
            else
            {
                PublicClass.BadgeNumber.MyProperty = 0;
            }
            Model.BadgeNumber = (string.IsNullOrWhiteSpace(BadgeNumber.ToString()) ? "" : (BadgeNumber <= 9 ? BadgeNumber.ToString() : "9+"));
            // Notification, Note and WebShowPDF never show the badge. Every other page shows it
            // whenever the count is non-zero.
            if (PageName == "Notification" || PageName == "Note" || PageName == "WebShowPDF")
                Model.ShowBadge = false;
            else
                Model.ShowBadge = (BadgeNumber == 0 ? false : true);
            return Model;
        }


        /// <summary>
        /// Pushes NewMenuPage without animation, then logs a main-menu tracking event.
        /// </summary>
        private static async void NewMenu_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;

                var eventTracker = DependencyService.Get<IEventTracker>();
                eventTracker.SendEvent("menu_navigation", Utility.SetFirebaseAnalyticParam("click-menu-เมนูอื่นๆ", "homepage"));

                await Navigation.PushAsync(new NewMenuPage(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.main_menu.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                tapped = true;
            }
        }
        /// <summary>
        /// Pushes the helper page and logs a helper tracking event. No analytics event is sent
        /// through IEventTracker here.
        /// </summary>
        private static async void HelpMenu_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;

                await Navigation.PushAsync(new Views.Helper.Helper(), false);
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.helper.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                tapped = true;
            }
        }

        /// <summary>
        /// The insured-card tab always goes through FunctionLogin with target "insured", which
        /// decides on login or navigation. No tracking event is posted for it.
        /// </summary>
        private static async void insuredMenu_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;

                var eventTracker = DependencyService.Get<IEventTracker>();
                eventTracker.SendEvent("menu_navigation", Utility.SetFirebaseAnalyticParam("click-menu-บัตรผู้เอาประกัน", "homepage"));

                var function = new PublicClass.FunctionLogin();
                await function.ShowNavigationLoginAsync(Navigation, "insured");
                tapped = true;
            }
        }



        /// <summary>
        /// Routes through FunctionLogin with target "Privilege", then logs a privilege tracking
        /// event. The event is posted whether or not the user completed login.
        /// </summary>
        private static async void Privilege_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;

                var eventTracker = DependencyService.Get<IEventTracker>();
                eventTracker.SendEvent("menu_navigation", Utility.SetFirebaseAnalyticParam("click-menu-สิทธิพิเศษ", "homepage"));

                var function = new PublicClass.FunctionLogin();
                await function.ShowNavigationLoginAsync(Navigation, "Privilege");
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.privilege.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                tapped = true;
            }
        }


        /// <summary>
        /// Same pattern as Privilege_Clicked, using target "Insurance" and the policy-information
        /// tracking value.
        /// </summary>
        private static async void Insurance_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;

                var eventTracker = DependencyService.Get<IEventTracker>();
                eventTracker.SendEvent("menu_navigation", Utility.SetFirebaseAnalyticParam("click-menu-ข้อมูลกรมธรรม์", "homepage"));

                var function = new PublicClass.FunctionLogin();
                await function.ShowNavigationLoginAsync(Navigation, "Insurance");
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.policy_information.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                tapped = true;
            }
        }
        

        /// <summary>
        /// Login-gated navigation with target "InsuranceEloanEwithdraw". It sends no analytics or
        /// tracking.
        /// </summary>
        private static async void InsuranceEloanEwithdraw_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;

                var function = new PublicClass.FunctionLogin();
                await function.ShowNavigationLoginAsync(Navigation, "InsuranceEloanEwithdraw");
                tapped = true;
            }
        }
        /// <summary>
        /// Pops one page without animation. The Page argument only selects this overload.
        /// </summary>
        private static async void Back_Clicked(INavigation Navigation, ContentPage Page)
        {
            if (tapped)
            {
                tapped = false;

                await Navigation.PopAsync(false);
                tapped = true;
            }
        }
        /// <summary>
        /// On the two view-all pages, a fresh PrivilegeV3 is inserted just beneath the top page of
        /// the app's main navigation stack before popping. The user therefore lands on a newly
        /// built privilege page rather than whatever lay below. This expects the Navigation passed
        /// in to act on that same main stack.
        /// </summary>
        private static async void Back_Clicked(INavigation Navigation, string PageName)
        {
            if (tapped)
            {
                tapped = false;

                if (PageName == "PrivilegeViewAll" || PageName == "PrivilegeViewCouponAll")
                {
                    Application.Current.MainPage.Navigation.InsertPageBefore(new PrivilegeV3(), Application.Current.MainPage.Navigation.NavigationStack.Last());
                    await Navigation.PopAsync(false);
                }
                else
                {
                    await Navigation.PopAsync(false);
                }
                tapped = true;
            }
        }
        /// <summary>
        /// Plain one-page pop, used by the title-based SetDefaultMenu.
        /// </summary>
        private static async void Back_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;
                await Navigation.PopAsync(false);
                tapped = true;
            }
        }
        /// <summary>
        /// Returns to the root of the app's main navigation stack, closes every open popup page,
        /// and then posts a "home" tracking event whose action names the page the tap came from.
        /// Any exception from these steps is caught and discarded, and tapped is still restored.
        /// </summary>
        private static async void Home_Clicked(INavigation Navigation, string _pageName)
        {
            if (tapped)
            {
                tapped = false;
                try
                {
                    var eventTracker = DependencyService.Get<IEventTracker>();
                    eventTracker.SendEvent("menu_navigation", Utility.SetFirebaseAnalyticParam("click-menu-homepage", "homepage"));
                    // The pop acts on Application.Current.MainPage's stack, not on the Navigation
                    // argument, so home works even from a page pushed elsewhere.
                    await Application.Current.MainPage.Navigation.PopToRootAsync();

                    // Popups live outside the normal stack, so they are closed separately after
                    // the pop.
                    await Navigation.PopAllPopupAsync();

                    // Page names with no case below leave the action as "". For example,
                    // "BenefitAll" maps to click_from_policy_benefits, while "Privilege" sends an
                    // empty action.
                    var action = "";
                    switch (_pageName)
                    {
                        case "Hospital":
                            action = TrackActionValue.click_from_search_hospital.ToString();
                            break;
                        case "Benefits":
                        case "BenefitAll":
                            action = TrackActionValue.click_from_policy_benefits.ToString();
                            break;
                        case "InsuranceMain":
                            action = TrackActionValue.click_from_products.ToString();
                            break;
                        case "HappyLifeClub":
                            action = TrackActionValue.click_from_happy_life_club.ToString();
                            break;
                        case "DocElc":
                            action = TrackActionValue.click_from_certificate_payment.ToString();
                            break;
                        case "Helper":
                            action = TrackActionValue.click_from_helper.ToString();
                            break;
                        case "Claim":
                            action = TrackActionValue.click_from_claim.ToString();
                            break;
                        case "CustomerProfile":
                            action = TrackActionValue.click_from_my_profile.ToString();
                            break;
                        case "Notification":
                            action = TrackActionValue.click_from_notification.ToString();
                            break;
                        case "Contact":
                            action = TrackActionValue.click_from_contact_us.ToString();
                            break;
                        case "SendMessage":
                            action = TrackActionValue.click_from_send_message.ToString();
                            break;
                        case "NewMenuPage":
                            action = TrackActionValue.click_from_main_menu.ToString();
                            break;
                    }

                    // The inner try keeps a failure while building or posting the tracking event
                    // inside its own scope, separate from the navigation steps above.
                    try
                    {
                        var myEvent = new EventTrackingModel
                        {
                            Event = TrackEventValue.happy_life_page_view.ToString(),
                            FormFields = new EventPageViewModel
                            {
                                Menu = TrackMenuValue.home.ToString(),
                                Action = action
                            }
                        };
                        publicClassApi.EventTrackingApiAsync(myEvent);
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
                tapped = true;
            }
        }
        /// <summary>
        /// Sets the analytics screen to "privilege", logs the card click, and pushes the tier card
        /// page. SetDefaultMenu does not wire this handler when the current page is
        /// PrivilegeCardTier itself.
        /// </summary>
        private static async void Tier_Clicked(INavigation Navigation)
        {
            if (tapped)
            {
                tapped = false;

                var eventTracker = DependencyService.Get<IEventTracker>();
                eventTracker.SetScreenName("privilege");
                eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-privilege_card", "privilege"));

                await Navigation.PushAsync(new PrivilegeCardTier(), false);
                tapped = true;
            }
        }
        /// <summary>
        /// Refreshes the badge on the newest history entry. It then clears and re-sets that page's
        /// BindingContext, because setting the same model object again alone would not count as a
        /// change and the bindings would not re-read it. Last() throws if the history lists are
        /// empty.
        /// </summary>
        public static void ChangeBadge()
        {
            int BadgeNumber = 0;
            if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
            {
                BadgeNumber = PublicClass.BadgeNumber.MyProperty;
            }
            else
            {
                PublicClass.BadgeNumber.MyProperty = 0;
            }
            thisModel.Last().BadgeNumber = (string.IsNullOrWhiteSpace(BadgeNumber.ToString()) ? "" : (BadgeNumber <= 9 ? BadgeNumber.ToString() : "9+"));
            if (thisPageName.Last() == "Notification" || thisPageName.Last() == "Note" || thisPageName.Last() == "WebShowPDF")
                thisModel.Last().ShowBadge = false;
            else
                thisModel.Last().ShowBadge = (BadgeNumber == 0 ? false : true);
            thisContentPage.Last().ClearValue(BindingContextProperty);
            thisContentPage.Last().SetValue(BindingContextProperty, thisModel.Last());
        }
        /// <summary>
        /// Used when the top page has been removed by a back swipe. It applies the current count to
        /// the entry below the top (index Count - 2), rebinds that page, and then drops the top
        /// entry from all three lists. For example, 3 entries means entry 1 is refreshed and the
        /// lists shrink to 2. With one entry or none, all lists are simply cleared.
        /// </summary>
        public static void ChangeBadgeBackSwipe()
        {
            if (thisModel.Count > 1 && thisContentPage.Count > 1 && thisPageName.Count > 1)
            {
                var BadgeNumber = PublicClass.BadgeNumber.MyProperty;
                thisModel[thisModel.Count - 2].BadgeNumber = (string.IsNullOrWhiteSpace(BadgeNumber.ToString()) ? "" : (BadgeNumber <= 9 ? BadgeNumber.ToString() : "9+"));
                if (thisPageName[thisModel.Count - 2] == "Notification" || thisPageName[thisModel.Count - 2] == "Note" || thisPageName[thisModel.Count - 2] == "WebShowPDF")
                    thisModel[thisModel.Count - 2].ShowBadge = false;
                else
                    thisModel[thisModel.Count - 2].ShowBadge = (BadgeNumber == 0 ? false : true);
                thisContentPage[thisModel.Count - 2].ClearValue(BindingContextProperty);
                thisContentPage[thisModel.Count - 2].SetValue(BindingContextProperty, thisModel[thisModel.Count - 2]);
                thisContentPage.Remove(thisContentPage.Last());
                thisModel.Remove(thisModel.Last());
                thisPageName.Remove(thisPageName.Last());
            }
            else
            {
                thisContentPage.Clear();
                thisModel.Clear();
                thisPageName.Clear();
            }
        }

        /// <summary>
        /// Used when returning home. It refreshes and rebinds the first entry, then cuts every list
        /// back to that entry alone. With exactly one entry, RemoveRange(1, 0) removes nothing, and
        /// First() throws on empty lists.
        /// </summary>
        public static void ChangeBadgeGoToHome()
        {
            var BadgeNumber = PublicClass.BadgeNumber.MyProperty;
            thisModel.First().BadgeNumber = (string.IsNullOrWhiteSpace(BadgeNumber.ToString()) ? "" : (BadgeNumber <= 9 ? BadgeNumber.ToString() : "9+"));
            if (thisPageName.First() == "Notification" || thisPageName.First() == "Note" || thisPageName.First() == "WebShowPDF")
                thisModel.First().ShowBadge = false;
            else
                thisModel.First().ShowBadge = (BadgeNumber == 0 ? false : true);
            thisContentPage.First().ClearValue(BindingContextProperty);
            thisContentPage.First().SetValue(BindingContextProperty, thisModel.First());
            thisContentPage.RemoveRange(1, thisContentPage.Count - 1);
            thisModel.RemoveRange(1, thisModel.Count - 1);
            thisPageName.RemoveRange(1, thisPageName.Count - 1);
        }
    }
}
