/*
 * Builds a Xamarin.Forms page that explains hospital claims and links to three actions: the
 * partner-hospital list, the self-claim steps page and a call-center phone call. Most of the
 * layout is added in code to MainGrid in rows 3 to 6, beside controls declared in XAML. The tap
 * handlers share the FlagClick flag, so only one navigation can run at a time. They also share
 * permisStatus, which holds the latest Android permission result and is passed on to the Hospital
 * page or used to decide whether to dial.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Views.Helper;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HowToClaimHospital : ContentPage
    {
        /// <summary>
        /// Set to false while a tap handler awaits navigation and set back to true afterwards, so a
        /// second tap during that time does nothing.
        /// </summary>
        bool FlagClick;
        /// <summary>
        /// Starts as true and is reassigned only on Android, so on other platforms the hospital
        /// page and the dialer always see true.
        /// </summary>
        bool permisStatus;
        IEventTracker eventTracker;

        public HowToClaimHospital()
        {
            FlagClick = true;
            permisStatus = true;
            InitializeComponent();
            // Keeps the content inside the iOS safe area, so it stays clear of the notch and the
            // home indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // Takes the menu model returned by MainControl for this page and then hides the menu
            // on this screen.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "HowToClaimHospital", this, true, true, false);
            TabMenuModel.Showmenu = false;

            eventTracker = DependencyService.Get<IEventTracker>();

            // Tappable header frame with a blue border and rounded corners, holding the
            // partner-hospital title label.
            var FrameTitle = new GridRadius() { BorderColor = Color.FromHex("#0057a8"), BorderWidth = 1 };
            FrameTitle.BackgroundColor = Color.Transparent;
            FrameTitle.RoundedCornerRadius = 5;
            FrameTitle.HorizontalOptions = LayoutOptions.Center;
            FrameTitle.Margin = new Thickness(10, 20, 10, 0);

            FrameTitle.Children.Add(new StackLayout()
            {
                BackgroundColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.Start,
            
                Children = {
                    new Label {
                        Text = "รายชื่อโรงพยาบาลคู่สัญญา",
                        HorizontalOptions =  LayoutOptions.Start,
                        VerticalOptions =  LayoutOptions.Center,
                        TextColor = Color.White,
                        HorizontalTextAlignment=TextAlignment.Center,
                        Margin = new Thickness(10,10, 10, 10),
                        Style = (Style)Application.Current.Resources["labelStyle"]
                    }
                  }
            });

            // Puts the frame in column 0, row 3, spanning both columns; the labels and the call
            // row below fill rows 4 to 6 the same way.
            MainGrid.Children.Add(FrameTitle,0,3);
            Grid.SetColumnSpan(FrameTitle, 2);

            var label15 = new Label
            {
                Text = "*โปรดตรวจสอบรายชื่อโรงพยาบาลคู่สัญญาที่ให้บริการแฟกซ์เคลมผู้ป่วยใน(IPD),ผู้ป่วยนอก(OPD) หรืออุบัติเหตุุส่วนบุคคล(PA) ก่อนการใช้สิทธิ์ทุกครั้ง",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#B22222"),
                Margin = new Thickness(15, 15, 0, 0),
            };
            MainGrid.Children.Add(label15, 0, 4);
            Grid.SetColumnSpan(label15, 2);
            var label16 = new Label
            {
                Text = "**เวลาทำการของแฟกซ์เคลม 08.30 - 20.00 น. ทุกวัน",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#B22222"),
                Margin = new Thickness(10, 0, 0, 10),
            };
            MainGrid.Children.Add(label16, 0, 5);
            Grid.SetColumnSpan(label16, 2);

            // A tap on the header frame opens the Hospital page.
            FrameTitle.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        // The location permission is checked only on Android; other platforms keep
                        // the current permisStatus value.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Location);
                        }
                        // Passes the permission result to the Hospital page and pushes it without
                        // the platform animation.
                        await Navigation.PushAsync(new Hospital(permisStatus), false);
                        // The analytics event is sent only after the pushed page has been awaited.
                        eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_by_hospital_detail-รายชื่อโรงพยาบาลคู่สัญญา", "how_to_cliam"));
                        FlagClick = true;
                    }

                })
            });

            // Opens the self-claim steps page, guarded by the same FlagClick flag as the hospital
            // tap.
            btnHowToClaim.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;

                        await Navigation.PushAsync(new HowToClaim(), false);
                        eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-how_to_claim_tab-ขั้นตอนการเคลมด้วยตัวเอง", "how_to_cliam"));
                        FlagClick = true;
                    }

                })
            });

            // A horizontal row that joins the grey call-center prompt and the blue phone number.
            var StackMsg2 = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0, HorizontalOptions = LayoutOptions.CenterAndExpand, };
            var Label2 = new Label { Text = "สอบถามข้อมูล ติดต่อ Call center โทร.", HorizontalOptions = LayoutOptions.Start, TextColor = Color.Gray, Margin = new Thickness(0, 0, 0, 40), Style = (Style)Application.Current.Resources["labelStyle"] };
            var Label3 = new Label { Text = " 02-555-0100", HorizontalOptions = LayoutOptions.Start, TextColor = Color.FromHex("#0057a8"), Margin = new Thickness(0, 0, 0, 40), Style = (Style)Application.Current.Resources["labelStyle"] };
           
            StackMsg2.Children.Add(Label2);
            StackMsg2.Children.Add(Label3);
            MainGrid.Children.Add(StackMsg2,0,6);
            Grid.SetColumnSpan(StackMsg2, 2);

            // Only the number label can be tapped, not the prompt text beside it.
            TapGestureRecognizer TapGesture = new TapGestureRecognizer();
            TapGesture.Tapped += BtnCallPhone_Clicked;
            Label3.GestureRecognizers.Add(TapGesture);

            Responsive();
        }

        #region Call Phone

        /// <summary>
        /// Logs the tap, then dials the call-center number if permission allows.
        /// </summary>
        async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            //Analystic
            eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-call_center", "how_to_cliam"));

            // If the conversion returns null or whitespace, nothing further happens.
            var tel = PhonewordTranslator.ToNumber("025550100");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the phone permission result overwrites permisStatus, so a later
                    // hospital tap checks location again before using it.
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }

                if (permisStatus)
                {
                    IDialer dialer = DependencyService.Get<IDialer>();
                    // If no dialer is registered for the platform, the tap silently does nothing.
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }

        #endregion

        void RefreshData()
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs the open animation on the page at the top of the navigation stack, then checks
            // connectivity.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (!publicClassApi.CheckConnect())
            {
                // When offline, an internet popup is shown instead of refreshing.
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
            // The count check stops an out-of-range index when the stack is empty.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }

        void Responsive()
        {
            // Tablets only: adds 30 units of top and bottom margin to Stack1 and Stack2.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Stack1.Margin = new Thickness(0, 30, 0, 30);
                Stack2.Margin = new Thickness(0, 30, 0, 30);
            }
        }

        /// <summary>
        /// Follows the same guard-and-permission flow as the header frame tap, but sends no
        /// analytics event.
        /// </summary>
        async void BtHospital_Clicked(object sender, EventArgs e)
        {
            if (FlagClick == true)
            {
                FlagClick = false;
                if (Device.RuntimePlatform == Device.Android)
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Location);
                }
                await Navigation.PushAsync(new Hospital(permisStatus), false);
                FlagClick = true;
            }
        }
    }
}
