/*
 * Builds a claims help page that adds three tappable elements in code on top of its XAML layout: a
 * box that opens the document preparation guide, a box that opens the form download page, and a
 * call-centre phone label that starts a call. The hospital claim element from XAML opens the
 * hospital claim steps page. Each navigation handler uses the static FlagClick gate, so only one
 * push can run at a time, and sends an analytics event once the push completes. On appearing, the
 * page records its screen name and plays an open animation. It then shows a popup if there is no
 * connection and otherwise calls RefreshData.
 */
using System;
using CustomerApp.Utilitys;

using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.Controller;
using CustomerApp.PublicClass;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HowToClaim : ContentPage
    {
        /// <summary>
        /// Starts true and is only reassigned on Android, so on other platforms the call is never
        /// blocked by a permission check.
        /// </summary>
        bool permisStatus;
        IEventTracker eventTracker;
        /// <summary>
        /// InitializeComponent must run before the menu setup, Responsive and MainGrid use, because
        /// those use elements declared in the XAML.
        /// </summary>
        public HowToClaim()
        {
            permisStatus = true;
            InitializeComponent();


            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            // The returned model replaces TabMenuModel, and the menu is then hidden in the next
            // steps.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "HowToClaim", this, true, true);

            // Runs after InitializeComponent so that Stack1 to Stack4 exist when their margins are
            // set.
            Responsive();
            TabMenuModel.Showmenu = false;
            eventTracker = DependencyService.Get<IEventTracker>();

            // Builds a bordered, rounded box whose inner StackLayout has the same blue as the
            // border, so the label appears as white text on a filled blue button.
            Controls.GridRadius GridClaimProceLabel = new Controls.GridRadius() { BorderColor = Color.FromHex("#0057a8"), BorderWidth = 1 };
            GridClaimProceLabel.BackgroundColor = Color.Transparent;
            GridClaimProceLabel.RoundedCornerRadius = 5;
            GridClaimProceLabel.HorizontalOptions = LayoutOptions.Center;
            GridClaimProceLabel.Margin = new Thickness(10, 20, 10, 0);
            GridClaimProceLabel.Children.Add(
            new StackLayout()
            {
                Children =
                {
                    new Label()
                    {
                        Text="ข้อแนะนำการเตรียมเอกสาร",

                        HorizontalOptions=LayoutOptions.Start,
                        VerticalOptions=LayoutOptions.Center,
                        TextColor=Color.White,
                        HorizontalTextAlignment=TextAlignment.Center,
                        Margin= new Thickness(10, 10, 10, 10),
                        Style=(Style)Application.Current.Resources["labelStyle"]
                    }
                }
                ,
                BackgroundColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.Start
            }
            );

            // Placed in grid row 3 and spanning two columns, so it sits centred across the full
            // width of the page.
            MainGrid.Children.Add(GridClaimProceLabel, 0, 3);
            Grid.SetColumnSpan(GridClaimProceLabel, 2);

            // The second box uses the same styling and goes in row 4, with a larger bottom margin.
            Controls.GridRadius GridClaimHospitalLabel = new Controls.GridRadius() { BorderColor = Color.FromHex("#0057a8"), BorderWidth = 1 };
            GridClaimHospitalLabel.BackgroundColor = Color.Transparent;
            GridClaimHospitalLabel.RoundedCornerRadius = 5;
            GridClaimHospitalLabel.HorizontalOptions = LayoutOptions.Center;

            GridClaimHospitalLabel.Margin = new Thickness(10, 20, 10, 15);
            GridClaimHospitalLabel.Children.Add(
            new StackLayout()
            {
                Children =
                {
                    new Label()
                    {
                        Text="ดาวน์โหลดแบบฟอร์ม",

                        HorizontalOptions=LayoutOptions.Center,
                        VerticalOptions=LayoutOptions.Center,
                        TextColor=Color.White,
                        HorizontalTextAlignment=TextAlignment.Center,
                        VerticalTextAlignment=TextAlignment.Center,
                        Margin= new Thickness(10, 10, 10, 10),
                        Style=(Style)Application.Current.Resources["labelStyle"]
                    }
                }
                ,
                BackgroundColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.Start
            }
            );

            MainGrid.Children.Add(GridClaimHospitalLabel, 0, 4);
            Grid.SetColumnSpan(GridClaimHospitalLabel, 2);
            // Only the number label gets this recognizer, after the row is built, so tapping the
            // description text does nothing.
            Xamarin.Forms.TapGestureRecognizer tapGestureRecognizerClaimHospitalLabelSpeak = new Xamarin.Forms.TapGestureRecognizer()
            {
            };
            tapGestureRecognizerClaimHospitalLabelSpeak.Tapped += BtnCallPhone_Clicked;
           

            // A horizontal row of two labels: gray description text and the blue number, which is
            // the tap target for BtnCallPhone_Clicked.
            StackLayout GridLabelSpeak = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Label()
                    {
                        Text="สอบถามข้อมูล ติดต่อ Call center โทร.",
                        Style=(Style)Application.Current.Resources["labelStyle"],
                        HorizontalOptions=LayoutOptions.Start,
                        TextColor=Color.Gray,
                        Margin= new Thickness(0, 0, 0, 40)

                    },
                    new Label()
                    {
                        Text=" 02-555-0100",
                        Style=(Style)Application.Current.Resources["labelStyle"],

                        HorizontalOptions=LayoutOptions.Start,
                        TextColor=Color.FromHex("#0057a8"),
                        Margin= new Thickness(0, 0, 0, 40)
                    }
                }
            };

            MainGrid.Children.Add(GridLabelSpeak, 0, 6);
            Grid.SetColumnSpan(GridLabelSpeak, 2);
            ((Label) GridLabelSpeak.Children[1]).GestureRecognizers.Add(tapGestureRecognizerClaimHospitalLabelSpeak);
            #region ClickZone
            // The box taps use Command rather than Tapped handlers, but they go through the same
            // FlagClick gate as the other navigation methods.
            GridClaimProceLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command( OpenSuggestionClaim )
            }) ;

            GridClaimHospitalLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(OpenClaimDownload)
            });

            #endregion

            // On tablets, these margins replace the phone margins set when the boxes were created.
            if (Device.Idiom == TargetIdiom.Tablet)
            {

                GridClaimProceLabel.Margin = new Thickness(0, 40, 0, 40);
                GridClaimHospitalLabel.Margin = new Thickness(0, 40, 0, 40);




                GridClaimProceLabel.Margin = new Thickness(0, 20, 0, 0);
                GridClaimHospitalLabel.Margin = new Thickness(0, 20, 0, 20);
            }

            // ClaimHospital comes from the XAML and opens the hospital claim steps page.
            ClaimHospital.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(OpenHowToClaimHospital)
            });
        }
        /// <summary>
        /// Sends the analytics event before anything else, so a tap is logged even if no call is
        /// made.
        /// </summary>
        async void BtnCallPhone_Clicked(object sender, System.EventArgs e)
        {
      
            eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-call_center", "how_to_cliam", null, null, null, null, null, null));
            // A null or whitespace result skips the call completely.
            string tel = PhonewordTranslator.ToNumber("025550100");
            if (!String.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == "Android")
                {
                    // On Android, the result of this check replaces permisStatus on each tap. A
                    // refusal blocks the call until a later tap's check returns true.
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }

                if (permisStatus)
                {
                    // If no IDialer implementation is registered on the platform, the tap does
                    // nothing and no error is raised.
                    IDialer dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }
        private void RefreshData()
        {
        }

        /// <summary>
        /// Only tablets get larger vertical margins on the four XAML stacks. Phones keep the
        /// margins defined in XAML.
        /// </summary>
        void Responsive()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Stack1.Margin = new Thickness(0, 30, 0, 30);
                Stack4.Margin = new Thickness(0, 30, 0, 30);
                Stack2.Margin = new Thickness(0, 30, 0, 30);
                Stack3.Margin = new Thickness(0, 30, 0, 30);
            }
        }

        protected async override void OnAppearing()
        {
            eventTracker.SetScreenName("how_to_claim");
            base.OnAppearing();

            // Animates the top of the navigation stack, which is this page while it is being
            // shown.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // When offline, the page pushes a popup instead of refreshing. RefreshData only runs
            // when a connection is reported.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {

                RefreshData();
            }


        }

        protected async override void OnDisappearing()
        {


            base.OnDisappearing();
            // The count check keeps the top-of-stack lookup from indexing an empty stack when the
            // page is removed from the last position.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);


        }




        /// <summary>
        /// Shares the static FlagClick with the tap commands, so a double tap or a tap on another
        /// element is ignored until this push finishes.
        /// </summary>
        async void BtDowload_Clicked(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new ClaimDowload(), false);
                FlagClick = true;
            }
        }

        async void BtSuggestion_Clicked(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new SuggestionClaim(), false);
                FlagClick = true;
            }
        }

        /// <summary>
        /// Being static, the gate is shared by every HowToClaim instance, not just this page. It is
        /// reset to true only after a push completes.
        /// </summary>
        static bool FlagClick = true;


        #region ClickEventTab
        /// <summary>
        /// The event is sent after the awaited push, so it is logged once the guide page has been
        /// pushed. FlagClick is then reopened.
        /// </summary>
        private async void OpenSuggestionClaim()
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new SuggestionClaim(), false);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_by_myself_detail-ข้อแนะนำการเตรียมเอกสาร", "how_to_cliam", null,
                    null, null, null, null, null));
                FlagClick = true;
            }
        }
        /// <summary>
        /// Same flow as OpenSuggestionClaim, with the download page and its own event label.
        /// </summary>
        private async void OpenClaimDownload()
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new ClaimDowload(), false);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-claim_by_myself_detail-ดาวโหลดแบบฟอร์ม", "how_to_cliam", null,
                    null, null, null, null, null));
                FlagClick = true;
            }
        }

        /// <summary>
        /// Same gate-and-log flow, triggered by the ClaimHospital element from the XAML. The event
        /// label names the tab it came from.
        /// </summary>
        private async void OpenHowToClaimHospital()
        {
            
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new HowToClaimHospital(), false);

                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-how_to_claim_tab-ขั้นตอนการเคลมผ่านโรงพยาบาลคู่สัญญา", "how_to_cliam", null,
                     null, null, null, null, null));
                FlagClick = true;
            }
        }
        #endregion
    }
}
