// Missing members of MainControl: the shorter SetResposiveMainMenu(Em)/SetTierMainMenuPage forms the pages call, and the activity/exception logs.
using System;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Xamarin.Forms;

namespace CustomerApp.Controller
{
    partial class MainControl
    {
        public static MainMenuModel SetResposiveMainMenu(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page)
            => SetResposiveMainMenu(Model, Navigation, PageName, Page, PageName != "LandingPage", true, false);

        public static MainMenuModel SetResposiveMainMenu(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool isMain, bool isCall)
            => SetResposiveMainMenu(Model, Navigation, PageName, Page, isMain, isCall, false);

        public static MainMenuModel SetResposiveMainMenu(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool showBackButton = true, bool Showtabmenu = false,
            bool GetPoint = false, bool GetCompanion = false, bool isMoreTabShow = false, bool isProfileTabShow = false, bool isTutorial = false)
            => SetResposiveMainMenu(Model, Navigation, PageName, Page, showBackButton, Showtabmenu || isMoreTabShow, false);

        public static MainMenuModel SetResposiveMainMenuEm(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool ShowBackBtn = true)
            => SetResposiveMainMenuEm(Model, Navigation, PageName, Page, ShowBackBtn, false, true);

        public static MainMenuModel SetTierMainMenuPage(MainMenuModel Model, INavigation Navigation, string PageName, ContentPage Page, bool enInformMemberBar = true, bool enMemberBar = true, bool fab = false)
            => SetTierMainMenuPage(Model, Navigation, PageName, Page, true, true, true, enInformMemberBar, enMemberBar);

        public static void InsertActivityLog(string pageName, string action, string detail = "")
        {
            var myEvent = new EventTrackingModel
            {
                Event = TrackEventValue.happy_life_page_view.ToString(),
                Tags = detail,
                FormFields = new EventPageViewModel { Menu = pageName, Action = action }
            };
            publicClassApi.EventTrackingApiAsync(myEvent);
        }

        public static void InsertExceptionLog(Exception ex, string pageName = "")
        {
            publicClassApi.SendLogSentry(pageName, ex);
        }
    }
}
