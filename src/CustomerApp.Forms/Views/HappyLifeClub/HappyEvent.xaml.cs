/*
 * Shows a list of activities as tappable cards. Each time the page appears it checks connectivity,
 * then fetches the activity list from the API and turns each JSON entry into a HappyEventModel.
 * Each model becomes a card placed in the MainStack grid: one column on phones, two on other
 * idioms. Tapping a card pushes the detail page for that activity's ID and logs an analytics
 * event. The event tracker is resolved in the constructor because both OnAppearing and the click
 * handler use it.
 */
using System;
using System.Globalization;
using CustomerApp.PublicClass;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System.Json;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;

namespace CustomerApp.Views.HappyLifeClub
{
    public partial class HappyEvent : ContentPage
    {
        /// <summary>
        /// Resolved once through DependencyService and shared by the screen-name call in
        /// OnAppearing and the click analytics in HappyEvent_Click.
        /// </summary>
        private IEventTracker eventTracker;
        private bool FlagClick = true;
        public HappyEvent()
        {
            eventTracker = DependencyService.Get<IEventTracker>();
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "HappyEvent", this, true);
            // The responsive menu model returned by MainControl is kept, but its menu is hidden on
            // this page.
            TabMenuModel.Showmenu = false;
        }
                
        /// <summary>
        /// Runs as async void, so callers cannot await it. Any failure in the fetch or the card
        /// building is caught here and shown as an alert. The finally block hides the loading popup
        /// on success and on failure alike.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                
                JsonValue jsonData = await CustomerApp.PublicClass.publicClassApi.GetDataApiAsync(CustomerApp.PublicClass.publicClassApi.UrlApiEddy + "api/v1/activities/list/0,10000");

                if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
                {
                    MainStack.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                }
                // Clearing the old cards keeps a repeat OnAppearing from stacking a second copy of
                // the list under the first.
                MainStack.Children.Clear();
                int rowCount = -1;
                System.Globalization.CultureInfo cultures = new System.Globalization.CultureInfo("TH-th");

                for (int i = 0; i < jsonData.Count; i++)
                {
                    MainStack.ColumnDefinitions.Clear();
                    MainStack.RowDefinitions.Clear();
                    // The photo value is later passed to new Uri. A relative or empty value throws
                    // there, the outer catch shows the message, and no entries after that one are
                    // added.
                    string Url = CustomerApp.PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Photo"].ToString());
                    string DateEvent = "";
                    // A missing or unparsable ActivityDate is swallowed here, leaving DateEvent
                    // empty, so that card shows a blank time line instead of aborting the whole
                    // list.
                    try
                    {
                        DateTime DtEvent = DateTime.Parse(CustomerApp.PublicClass.publicClassApi.JsonValueToString(jsonData[i]["ActivityDate"].ToString()));
                        DateEvent = PublicClassConvert.ConvertDateNumThaiYear(DtEvent);
                    }
                    catch { }
                    Model.HappyEventModel Pri = new Model.HappyEventModel
                    {
                        ID = int.Parse(jsonData[i]["ID"].ToString()),
                        LabelHeader = CustomerApp.PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Title"].ToString()),
                        LabelTime = DateEvent,
                        LabelLocation = CustomerApp.PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Location"].ToString()),
                        Image = ImageSource.FromUri(new Uri(Url))
                    };
                    
                    // On phones every card gets its own Auto row. Otherwise a row is added only at
                    // even indexes, so indexes 0 and 1 share row 0 and index 2 opens row 1.
                    if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone || (i % 2) == 0)
                    {
                        MainStack.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Auto)
                        });
                    }
                    // HappyEventDesign sets the card's grid row and column from i, so the row
                    // added just above must already exist for that index.
                    MainStack.Children.Add(HappyEventDesign(Pri, i));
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
        private void SetResponsive()
        {
            double SS18 = 16, SS19 = 32;
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
            }
            else if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
            {
                SS18 = Xamarin.Forms.Device.GetNamedSize(NamedSize.Large, typeof(Label));
            } 
        }
        StackLayout HappyEventDesign(Model.HappyEventModel Data, int Index)
        {
            // WidthDevice.MyProperty is stored as a string, so a non-numeric value throws
            // FormatException here and ends the whole refresh through the caller's catch.
            double widths = double.Parse(PublicClass.WidthDevice.MyProperty);
            StackLayout Sp = new StackLayout
            {
                Spacing = 0,
            };
            if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet)
            {                
            }
            CachedImage DataImg = new CachedImage
            {
                Source = Data.Image,
                Aspect = Aspect.AspectFit
            };
            DataImg.SizeChanged += DataImg_SizeChanged;
            // Splitting on backslash and joining the pieces removes every backslash from the
            // displayed title, so "A\B" shows as "AB". The tap handler still receives the raw
            // header.
            string[] Val = Data.LabelHeader.Split('\\');
            string Titel = "";
            foreach (var item in Val) Titel += item;
            Label LabelHeader = new Label
            {
                Text = Titel,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromRgb(0, 77, 157),
            };
            // Two-by-two layout: the first column is auto-sized for the icons, and the star column
            // gives the text the rest of the width. Row 0 holds the time and row 1 holds the
            // location.
            Grid GLabelTimeDetail = new Grid
            {
                ColumnSpacing = 8,
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Padding = new Thickness(0, 0, 0, 10)
            };
            GLabelTimeDetail.Children.Add(new Image { Source = "HappyEventClock", HeightRequest = 13, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(0, 2, 0, 0) }, 0, 0);
            GLabelTimeDetail.Children.Add(new Label
            {
                Text = Data.LabelTime,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.FromHex("#708090"),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
            }, 1, 0);
            GLabelTimeDetail.Children.Add(new Image { Source = "HappyEventPin", HeightRequest = 13, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(0, 2, 0, 0) }, 0, 1);
            GLabelTimeDetail.Children.Add(new Label
            {
                Text = Data.LabelLocation,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.FromHex("#708090"),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
            }, 1, 1);
            // The one-unit padding over a grey background draws a thin grey border around the
            // image.
            StackLayout DataShow = new StackLayout
            {
                Spacing = 0,
                Padding = 1,
                BackgroundColor = Color.FromHex("#cccccc"),
                Children = { DataImg }
            };
            Sp.Children.Add(DataShow);
            Sp.Children.Add(LabelHeader);           
            Sp.Children.Add(GLabelTimeDetail);

            TapGestureRecognizer tap_press = new TapGestureRecognizer();
            // The lambda captures this card's Data, so each card navigates with its own ID even
            // though all cards share one handler method.
            tap_press.Tapped += (s, e) => HappyEvent_Click(Data.ID, Data.LabelHeader);
            Sp.GestureRecognizers.Add(tap_press);
            int Size = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 1 : 2;
            // Index minus Size times the integer quotient is Index modulo Size. For example, with
            // Index 5 and Size 2 the card goes to column 1 and row 2, and with Size 1 every card
            // stays in column 0.
            Grid.SetColumn(Sp, Index-(Size*(Index/Size)));
            Grid.SetRow(Sp, (Index/ Size));

            return Sp;
        }
        void DataImg_SizeChanged(object sender, EventArgs e)
        {
            var image = sender as CachedImage;
            // Sets the height to half the current width, giving a 2:1 box. For example, a width of
            // 300 gives a height of 150. This reruns on every size change, so rotation or a resize
            // keeps the ratio.
            image.HeightRequest = (image.Width / 2);
        }
        async void HappyEvent_Click(int id, string LabelHeader)
        {
            // Navigation is awaited first, so the analytics event is sent only after the detail
            // page has been pushed.
            await Navigation.PushAsync(new HappyEventDetail(id), false);
            eventTracker.SendEvent("happy_life_club", Utility.SetFirebaseAnalyticParam("click-topic-" + LabelHeader, "happy_life_club_happy_activity", null));
        }
        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("happy_life_club_happy_activity");
            base.OnAppearing();
            // When the page appears it is the last entry of the navigation stack, so the open
            // animation targets this page.
            await CustomerApp.PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (Utility.CheckInternetConnection())
            {
                // Not awaited, because RefreshData is async void. OnAppearing returns while the
                // fetch and card building carry on.
                RefreshData();
            }
            else
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
        }
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The count check guards the index against an empty navigation stack during teardown,
            // which would otherwise throw.
            if (Navigation.NavigationStack.Count > 0) await CustomerApp.PublicClass.AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
        }
    }
}
