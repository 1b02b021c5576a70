/*
 * Builds a page that lists emergency call groups, with one tappable row per group showing its
 * name, its count and an arrow, and opens a detail page for the tapped group. The constructor
 * takes the menu model from Controller.MainControl, sizes the grid to the main page height and
 * fills it from EmergencyCallDetailModel.GetEmergencyCall(). FlagClick stops taps from pushing a
 * second page while a push is still awaited. OnAppearing and OnDisappearing run the open and close
 * animations, and scrolling hides the menu and rebinds the model.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmergencyCall : ContentPage
    {
        /// <summary>
        /// True when a tap may push a detail page; EmergencyCall_Tapped clears it while the push is
        /// awaited.
        /// </summary>
        bool FlagClick;

        public EmergencyCall()
        {
            FlagClick = true;
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
            // The returned model replaces TabMenuModel, which later steps and OnScrolled read.
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "EmergencyCall", this);

            var H = Application.Current.MainPage.Height;
            // Grid is 20 units taller than the main page, e.g. 800 gives 820.
            this.GridEmergencyCall.HeightRequest = H + 20;
            this.GridEmergencyCall.MinimumHeightRequest = H + 20;

            TabMenuModel.Showmenu = false;

            ScrollView.Scrolled += OnScrolled;

            List<MainEmergencyCallModel> TypeList = EmergencyCallDetailModel.GetEmergencyCall();

            // Each group takes two rows: content at even indexes and a 1-unit gray separator at
            // odd ones. Starting at -1 makes the first increment give row 0, so three groups fill
            // rows 0, 2 and 4 with separators at 1, 3 and 5. An empty list adds no rows.
            int iRow = -1;
            foreach (var item in TypeList)
            {
                iRow++;
                GridEmergencyCall.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                GridEmergencyCall.Children.Add(GetGridDesign(item), 0, iRow);

                iRow++;
                var BoxBlue = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
                GridEmergencyCall.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                GridEmergencyCall.Children.Add(BoxBlue, 0, iRow);
            }
        }

        /// <summary>
        /// Group name fills the star column; the count and the rotated arrow sit right-aligned in
        /// the fixed 60-unit column. Tablets get larger padding and a larger arrow.
        /// </summary>
        private Grid GetGridDesign(MainEmergencyCallModel item)
        {
            Grid TempGrid = new Grid()
            {
                Padding = new Thickness(25, 10, 25, 10)
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                TempGrid.Padding = new Thickness(45, 15, 45, 15);
            }
            TempGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            TempGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            TempGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

            TempGrid.Children.Add(new Label { Text = item.GroupName, TextColor = Color.FromHex("#0057a8"), Style = (Style)Application.Current.Resources["labelHeaderStyle"] }, 0, 0);

            var Box1 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
            TempGrid.Children.Add(Box1, 1, 0);

            var Lbl4 = new Label { Text = item.CountDetail.ToString(), TextColor = Color.Gray, Style = (Style)Application.Current.Resources["labelHeaderStyle"], HorizontalTextAlignment = TextAlignment.End };
            Box1.Children.Add(Lbl4);

            var img22 = new Image { Source = ImageSource.FromFile("ArrowBlue.png"), Rotation = 270, HeightRequest = Device.Idiom == TargetIdiom.Tablet ? 10 : 5 } ;
            Box1.Children.Add(img22);

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The lambda captures this row's item, so each row passes its own GroupID.
            tapGestureRecognizer.Tapped += (sender, arg) => EmergencyCall_Tapped(item.GroupID);
            TempGrid.GestureRecognizers.Add(tapGestureRecognizer);

            return TempGrid;
        }

        private async void EmergencyCall_Tapped(int Id)
        {
            if (FlagClick)
            {
                // Cleared before the await and set again after it, so taps made during the push
                // are ignored.
                FlagClick = false;
                await Navigation.PushAsync(new EmergencyCallDetaill(Id), false);
                FlagClick = true;
            }
        }

        void RefreshData()
        {
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Animates the top page of the navigation stack.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            // When the connection check fails, an internet popup is shown instead of calling
            // RefreshData.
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
            // Guard keeps the Count - 1 index from being -1 on an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }

        private void OnScrolled(object sender, ScrolledEventArgs e)
        {
            // Both branches hide the menu. A visible menu is hidden only at ScrollY 0, while a
            // hidden one is rebound on every scroll event. Setting BindingContext to null first
            // makes the bindings read the model again.
            if (TabMenuModel.Showmenu != false)
            {
                if (e.ScrollY == 0)
                {
                    TabMenuModel.Showmenu = false;
                    BindingContext = null;
                    BindingContext = TabMenuModel;
                }
            }
            else
            {
                TabMenuModel.Showmenu = false;
                BindingContext = null;
                BindingContext = TabMenuModel;
            }
        }
    }
}
