/*
 * Builds a help page whose grid shows four tappable boxes, which open a hospital search, a branch
 * list, an agent office web page and an emergency call page. The constructor lays out the page and
 * fills the grid through SetResponsive, which takes its boxes from CreateMenuList, where each box
 * is paired with a tap handler. Each handler clears FlagClick, navigates or opens the browser,
 * sends one event to the backend tracking API and one analytics event, then sets FlagClick back.
 * OnAppearing and OnDisappearing run open and close animations against the top of the navigation
 * stack, and OnAppearing shows an offline popup when no connection is found.
 */
using System;
using System.Collections.Generic;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Helper : ContentPage
    {
        /// <summary>
        /// Assigned in the constructor and read in OnAppearing and in every tap handler, so it must
        /// be set before the page appears or any box is tapped.
        /// </summary>
        IEventTracker eventTracker;
        /// <summary>
        /// The web page that AgentOffice_Tapped opens in the in-app browser.
        /// </summary>
        private const string UrlAgentOffice = @"https://www.insurer.example/th/Contact/AgentOffice";
        /// <summary>
        /// Location permission result passed to the Branch and Hospital pages; it starts true and
        /// only the Android path overwrites it, so on other platforms those pages always receive
        /// true.
        /// </summary>
        private bool permisStatus = true;
        /// <summary>
        /// Single-tap guard shared by every handler: while one handler is still awaiting, a tap on
        /// any box finds false and does nothing; each handler sets it back to true only as its last
        /// step.
        /// </summary>
        private bool FlagClick = true;

        public Helper()
        {
            // Must run first, because it creates GridMainMenu, which SetResponsive fills two lines
            // later.
            InitializeComponent();
            // Makes iOS lay the page out inside the safe area.
            this.On<iOS>().SetUseSafeArea(true);
            // The current menu model is handed in with the navigation, the page key "Helper" and
            // this page, and is replaced by whatever SetResposiveMainMenu returns.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Helper", this, true);
            SetResponsive();

            eventTracker = DependencyService.Get<IEventTracker>();
        }


        /// <summary>
        /// Returns the four boxes in display order, each with its own TapGestureRecognizer. On
        /// phones three of the labels contain a line break so they wrap onto two lines; tablets get
        /// the single-line text.
        /// </summary>
        private List<MenuBoxModel> CreateMenuList()
        {
            var menuList = new List<MenuBoxModel>();

            var tapHospitalConHealth = new TapGestureRecognizer();
            tapHospitalConHealth.Tapped += Hospital_Tapped;
            menuList.Add(new MenuBoxModel
            {
                Text = Device.Idiom == TargetIdiom.Phone ? "โรงพยาบาล\nคู่สัญญา" : "โรงพยาบาลคู่สัญญา",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("SearchHospital.png"),
                BoxClick = tapHospitalConHealth,
            });

            var tapSalaBKGInsurance = new TapGestureRecognizer();
            tapSalaBKGInsurance.Tapped += Insurance_Tapped;
            menuList.Add(new MenuBoxModel
            {
                Text = Device.Idiom == TargetIdiom.Phone ? "สาขา\nบริษัทฯ" : "สาขาบริษัทฯ",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("iconmajor.png"),
                BoxClick = tapSalaBKGInsurance,
            });

            // Unlike the other three boxes, this label has no phone variant and stays on one line
            // on every idiom.
            var tapAgentOffice = new TapGestureRecognizer();
            tapAgentOffice.Tapped += AgentOffice_Tapped;
            menuList.Add(new MenuBoxModel
            {
                Text = "สำนักงานตัวแทนฯ",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("icon_agent_office.png"),
                BoxClick = tapAgentOffice,
            });

            var tapEmergencyCall = new TapGestureRecognizer();
            tapEmergencyCall.Tapped += EmergencyCall_Tapped;
            menuList.Add(new MenuBoxModel
            {
                Text = Device.Idiom == TargetIdiom.Phone ? "โทรด่วน/\nเบอร์ฉุกเฉิน" : "โทรด่วน/เบอร์ฉุกเฉิน",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("Tel.png"),
                BoxClick = tapEmergencyCall,
            });

            // List order becomes each box's Index in SetResponsive, from 0 for the hospital box to
            // 3 for the emergency box.
            return menuList;
        }

        private void RefreshData()
        {

        }

        /// <summary>
        /// Declared async void because it overrides a void lifecycle method, so exceptions after an
        /// await are not returned to any caller.
        /// </summary>
        protected async override void OnAppearing()
        {


            eventTracker.SetScreenName("other_menu_assistant");

            base.OnAppearing();
            // Passes the page on top of the navigation stack, together with this page, to the open
            // animation.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this); /*จัดการ animation*/

            // With no connection the offline popup is pushed over the page; otherwise RefreshData
            // runs.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                RefreshData();
            }

        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The count check avoids reading index Count - 1 on an empty stack, which would throw
            // ArgumentOutOfRangeException.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this,false);
        }

        /// <summary>
        /// Opens the Branch page, passing the location permission state.
        /// </summary>
        private async void Insurance_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // Only Android checks the location permission here; on other platforms the field
                // keeps its initial true.
                if (Device.RuntimePlatform == "Android")
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Location);
                }

                // Navigation animation is turned off here; the page's own animation runs from
                // AnimationFunction in the next page's lifecycle.
                await Navigation.PushAsync(new Branch(permisStatus), false);
                /*  Event Tracking Page View  Helper(ผู้ช่วยเหลือ)  */
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.lornevia_branch.ToString(),
                        Action = TrackActionValue.click_from_helper.ToString()
                    }
                };
                // Not awaited, so the analytics event and the FlagClick reset do not wait for this
                // call to finish.
                publicClassApi.EventTrackingApiAsync(myEvent);

                // The content string names the tapped box and the content type repeats the screen
                // name set in OnAppearing.
                eventTracker.SendEvent("other_menu_assistant", Utility.SetFirebaseAnalyticParam(Content: "click-assistant_menu-สาขาบริษัทฯ",
                                                                                                        ContentType: "other_menu_assistant"));

                FlagClick = true;
            }
        }

        /// <summary>
        /// Opens the agent office page in the in-app browser instead of pushing a page.
        /// </summary>
        private async void AgentOffice_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                try
                {
                    // Any exception from opening the browser is caught below, so the tracking
                    // events are still sent after a failure.
                    await Utility.OpenInAppBrowser(UrlAgentOffice);
                }
                catch
                {
                    // Awaiting the alert keeps FlagClick false until the user dismisses it, so no
                    // other box responds meanwhile.
                    await DisplayAlert("แจ้งเตือน", "ไม่สามารถเปิด WebBrowser ได้กรุณาลองใหม่อีกครั้ง", "ตกลง");
                }

                /*  Event Tracking Page View  Helper(ผู้ช่วยเหลือ)  */
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.agentoffice_branch.ToString(),
                        Action = TrackActionValue.click_from_helper.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);

                eventTracker.SendEvent("other_menu_assistant", Utility.SetFirebaseAnalyticParam(Content: "click-assistant_menu-สำนักงานตัวแทนฯ",
                                                                                                        ContentType: "other_menu_assistant"));

                FlagClick = true;
            }
        }

        /// <summary>
        /// Same pattern as the other handlers, pushing LorneviaEveryCare; none of the boxes in
        /// CreateMenuList subscribe to it.
        /// </summary>
        private async void HealthServices_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new LorneviaEveryCare(), false);

                /*  Event Tracking Page View  Helper(ผู้ช่วยเหลือ)  */
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.lornevia_every_care.ToString(),
                        Action = TrackActionValue.click_from_helper.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);

                eventTracker.SendEvent("other_menu_assistant", Utility.SetFirebaseAnalyticParam(Content: "click-assistant_menu-EveryCare",
                                                                                                        ContentType: "other_menu_assistant"));

                FlagClick = true;
            }
        }

        /// <summary>
        /// Same pattern, pushing OtherService and tracking it under other_services; no box in
        /// CreateMenuList subscribes to it.
        /// </summary>
        private async void OtherService_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new OtherService(), false);

                /*  Event Tracking Page View  Helper(ผู้ช่วยเหลือ)  */
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.other_services.ToString(),
                        Action = TrackActionValue.click_from_helper.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);

                eventTracker.SendEvent("other_menu_assistant", Utility.SetFirebaseAnalyticParam(Content: "click-assistant_menu-บริการอื่นๆ",
                                                                                                        ContentType: "other_menu_assistant"));

                FlagClick = true;
            }
        }

        /// <summary>
        /// Same pattern, pushing Note and tracking it under record_items; no box in CreateMenuList
        /// subscribes to it.
        /// </summary>
        private async void NoteService_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new Note(), false);

                /*  Event Tracking Page View  Helper(ผู้ช่วยเหลือ)  */
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.record_items.ToString(),
                        Action = TrackActionValue.click_from_helper.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);

                eventTracker.SendEvent("other_menu_assistant", Utility.SetFirebaseAnalyticParam(Content: "click-assistant_menu-รายการที่บันทึกไว้",
                                                                                                        ContentType: "other_menu_assistant"));

                FlagClick = true;
            }
        }

        /// <summary>
        /// Opens the EmergencyCall page and tracks it under emergency_contact.
        /// </summary>
        private async void EmergencyCall_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new EmergencyCall(), false);

                /*  Event Tracking Page View  Helper(ผู้ช่วยเหลือ)  */
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.emergency_contact.ToString(),
                        Action = TrackActionValue.click_from_helper.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);

                eventTracker.SendEvent("other_menu_assistant", Utility.SetFirebaseAnalyticParam(Content: "click-assistant_menu-โทรด่วน/เบอร์ฉุกเฉิน",
                                                                                                        ContentType: "other_menu_assistant"));

                FlagClick = true;
            }
        }

        /// <summary>
        /// Opens the Hospital page, passing the location permission state.
        /// </summary>
        private async void Hospital_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // On Android the permission is checked again on every tap, so a result left by an
                // earlier branch tap is overwritten. On iOS the field is never written, so
                // Hospital always gets true.
                if (Device.RuntimePlatform == "Android")
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Location);
                }
                await Navigation.PushAsync(new Hospital(permisStatus), false);

                /*  Event Tracking Page View  Helper(ผู้ช่วยเหลือ)  */
                var myEvent = new EventTrackingModel
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel
                    {
                        Menu = TrackMenuValue.hospital_contract.ToString(),
                        Action = TrackActionValue.click_from_helper.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);

                eventTracker.SendEvent("other_menu_assistant", Utility.SetFirebaseAnalyticParam(Content: "click-assistant_menu-โรงพยาบาลคู่สัญญา",
                                                                                                        ContentType: "other_menu_assistant"));

                FlagClick = true;
            }
        }


        private void SetResponsive()
        {
            // Clearing first means calling this again replaces the boxes instead of adding a
            // second set.
            GridMainMenu.Children.Clear();
            var menuList = CreateMenuList();
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets one star-width column is added to the grid's column definitions; on
                // phones the definitions are left as they are.
                GridMainMenu.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
            }
            var i = 0;
            foreach (var m in menuList)
            {
                // Index records each box's position; for example the emergency box, fourth in the
                // list, gets 3.
                m.Index = i;
                // Each box receives its model through ItemsSource; no Grid row or column is set on
                // it here.
                GridMainMenu.Children.Add(new MenuBox { ItemsSource = m });
                i++;
            }
        }
    }
}
