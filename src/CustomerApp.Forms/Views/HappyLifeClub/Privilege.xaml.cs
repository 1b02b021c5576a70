/*
 * Shows a page of privileges grouped by category. Each constructor starts SetBinding, which
 * fetches the category list and builds a horizontal header of tappable tabs: a first tab bound to
 * ID -1 (all privileges), then one tab per category. It then calls RefreshData to load privileges
 * for the chosen category. DisplayPrivilDesign and PrivilDesign lay those out as image-and-title
 * cards in MainGrid, two columns on phones and three on tablets. Tapping a tab re-highlights the
 * header and reloads through Tgr_Tapped, and tapping a card opens PrivilegeDetail for that
 * privilege's ID.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Privilege : ContentPage
    {
        /// <summary>
        /// Privileges currently shown; RefreshData replaces this list on every load before passing
        /// it to DisplayPrivilDesign.
        /// </summary>
        List<CustomerApp.Model.PrivilegeModel> ListData;
        /// <summary>
        /// Categories parsed from the category response, in response order; SetBinding rebuilds
        /// this list each time it runs.
        /// </summary>
        List<CustomerApp.Model.PrivilegeCategoriesModel> listTitle;
        /// <summary>
        /// Used as the BindingContext of each header tab to carry its category ID as a string; "-1"
        /// marks the all-privileges tab, and Tgr_Tapped parses the ID back to an int.
        /// </summary>
        public class IdStkClick
        {
            public string ID { get; set; }
        }
        string type = "";
        /// <summary>
        /// Counter that lets only the newest RefreshData call render. Each call takes the next
        /// value before awaiting the network and returns without rendering if the counter has moved
        /// on. For example, tapping tab A (version 1) then tab B (version 2): if A's response
        /// arrives last, it sees 1 != 2 and is dropped.
        /// </summary>
        int refreshVersion = 0;
        /// <summary>
        /// Opens the page on the all-privileges view.
        /// </summary>
        public Privilege()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Privilege", this, true, false, true);
            // SetBinding is async void, so the constructor returns before any data arrives; the
            // loading popup covers the wait.
            SetBinding();
        }

        /// <summary>
        /// Opens the page with the tab whose ID equals check_Type highlighted and that category's
        /// privileges loaded; passing -1 skips the highlighting step.
        /// </summary>
        public Privilege(int check_Type)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Privilege", this, true, false, true);
            SetBinding(check_Type);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs the opening animation, passing the topmost page of the navigation stack
            // together with this page.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            // The connectivity check comes after the animation. Data loading starts from the
            // constructor, not from here, so an offline result only shows the popup and does not
            // stop a request already under way.
            bool isConnected = publicClassApi.CheckConnect();
            if (!isConnected)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }

        }



        /// <summary>
        /// Builds the header tabs and then starts the privilege load. Any failure while fetching or
        /// parsing, such as a non-numeric ID, shows an alert and pops this page. The finally block
        /// always hides the loading popup.
        /// </summary>
        private async void SetBinding()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The response is indexed by position and then by the "ID" and "Title" keys, so it
                // must be a JSON array of objects.
                var Jdata = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/privilegecategories/list");

                //Button Menu

                var tgr = new TapGestureRecognizer();
                tgr.Tapped += Tgr_Tapped;
                // The all-privileges tab starts in the selected colours (#CAD400 background,
                // #004D9D text), the same pair Tgr_Tapped applies to a tapped tab. Adding it
                // before the loop keeps it as the first header child.
                StackLayout stkid_one = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = Color.FromHex("#CAD400"),
                    BindingContext = new IdStkClick() { ID = "-1" }
                };
                var lbStk11 = new Label()
                {
                    Text = "ทั้งหมด",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(15, 10),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                lbStk11.TextColor = Color.FromHex("#004D9D");

                stkid_one.Children.Add(lbStk11);
                stkid_one.GestureRecognizers.Add(tgr);
                stkHeaderMenu.Children.Add(stkid_one);

                lbStk11 = null;
                stkid_one = null;
                tgr = null;
                listTitle = new List<CustomerApp.Model.PrivilegeCategoriesModel>();

                for (int i = 0; i < Jdata.Count; i++)
                {
                    var idgg = publicClassApi.JsonValueToString((Jdata[i]["Title"]).ToString());
                    var Pre = new CustomerApp.Model.PrivilegeCategoriesModel();
                    // int.Parse throws on an ID that is not an integer; the catch below turns that
                    // into the alert-and-pop path.
                    Pre.ID = int.Parse(((Jdata[i]["ID"])).ToString());
                    Pre.Title = idgg;

                    listTitle.Add(Pre);

                    var tgrs = new TapGestureRecognizer();
                    // Category tabs start transparent. After the first tap, Tgr_Tapped gives every
                    // unselected tab #4fc3f7 instead.
                    StackLayout stkid_two = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        BackgroundColor = Color.Transparent,
                        BindingContext = new IdStkClick() { ID = (Jdata[i]["ID"]).ToString() }
                    };
                    // The label's StyleId is set to the category title.
                    var lbStk22 = new Label()
                    {
                        Text = publicClassApi.JsonValueToString((Jdata[i]["Title"]).ToString()),
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        LineBreakMode = LineBreakMode.WordWrap,
                        Margin = new Thickness(15, 10),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        StyleId = idgg.ToString()
                    };
                    lbStk22.TextColor = Color.White;
                    stkid_two.Children.Add(lbStk22);
                    // Every tab shares Tgr_Tapped; the handler tells them apart by the IdStkClick
                    // in the sender's BindingContext.
                    tgrs.Tapped += Tgr_Tapped;

                    stkid_two.GestureRecognizers.Add(tgrs);
                    stkHeaderMenu.Children.Add(stkid_two);

                }

                // Not awaited because RefreshData is async void. The finally block below hides the
                // loading popup before the privileges have arrived.
                RefreshData(-1);

                Jdata = null;

            }

            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "ไม่สามารถเชื่อมต่อระบบได้\nกรุณาลองใหม่อีกครั้ง", "OK");
                await Navigation.PopAsync();
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Same header construction as the parameterless overload, followed by a pass that
        /// highlights the requested category before loading it.
        /// </summary>
        private async void SetBinding(int check_Type)
        {
            try
            {
                await PopupExtension.ShowLoading();
                var Jdata = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/privilegecategories/list");

                //Button Menu

                var tgr = new TapGestureRecognizer();
                tgr.Tapped += Tgr_Tapped;
                StackLayout stkid_one = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = Color.FromHex("#CAD400"),
                    BindingContext = new IdStkClick() { ID = "-1" }
                };
                var lbStk11 = new Label()
                {
                    Text = "ทั้งหมด",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(15, 10),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                lbStk11.TextColor = Color.FromHex("#004D9D");

                stkid_one.Children.Add(lbStk11);
                stkid_one.GestureRecognizers.Add(tgr);
                stkHeaderMenu.Children.Add(stkid_one);

                lbStk11 = null;
                stkid_one = null;
                tgr = null;
                listTitle = new List<CustomerApp.Model.PrivilegeCategoriesModel>();

                for (int i = 0; i < Jdata.Count; i++)
                {
                    var idgg = publicClassApi.JsonValueToString((Jdata[i]["Title"]).ToString());
                    var Pre = new CustomerApp.Model.PrivilegeCategoriesModel();
                    Pre.ID = int.Parse(((Jdata[i]["ID"])).ToString());
                    Pre.Title = idgg;

                    listTitle.Add(Pre);

                    var tgrs = new TapGestureRecognizer();
                    StackLayout stkid_two = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        BackgroundColor = Color.Transparent,
                        BindingContext = new IdStkClick() { ID = (Jdata[i]["ID"]).ToString() }
                    };
                    var lbStk22 = new Label()
                    {
                        Text = publicClassApi.JsonValueToString((Jdata[i]["Title"]).ToString()),
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        LineBreakMode = LineBreakMode.WordWrap,
                        Margin = new Thickness(15, 10),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        StyleId = idgg.ToString()
                    };
                    lbStk22.TextColor = Color.White;
                    stkid_two.Children.Add(lbStk22);
                    tgrs.Tapped += Tgr_Tapped;

                    stkid_two.GestureRecognizers.Add(tgrs);
                    stkHeaderMenu.Children.Add(stkid_two);

                }

                if (check_Type != -1)
                {
                    // Returns control to the dispatcher once before scrolling, so the tabs just
                    // added can be laid out before ScrollToAsync looks for them.
                    await Task.Yield();
                    // The cast relies on every header child being a StackLayout, which holds
                    // because both SetBinding overloads add only StackLayouts.
                    var allstk = stkHeaderMenu.Children.Cast<StackLayout>().ToList();

                    foreach (var item in allstk)
                    {
                        var IdStkClick = (item as StackLayout).BindingContext as IdStkClick;
                        // The comparison is on strings, so check_Type 5 becomes "5" and matches
                        // the tab whose ID is "5". If no tab matches, every tab, including the all
                        // tab, gets the unselected colours, and RefreshData still runs with
                        // check_Type.
                        if (IdStkClick.ID == check_Type.ToString())
                        {
                            await ScrollTop.ScrollToAsync((StackLayout)item, ScrollToPosition.Center, false);

                            (item as StackLayout).BackgroundColor = Color.FromHex("#CAD400");
                            var lbStk = (item as StackLayout).Children.Cast<Label>().ToList().FirstOrDefault();
                            if (lbStk != null)
                            {
                                lbStk.TextColor = Color.FromHex("#004D9D");
                            }


                        }
                        else
                        {

                            (item as StackLayout).BackgroundColor = Color.FromHex("#4fc3f7");
                            var lbStk = (item as StackLayout).Children.Cast<Label>().ToList().FirstOrDefault();
                            if (lbStk != null)
                            {
                                lbStk.TextColor = Color.White;
                            }

                        }
                    }
                }

                // The same fire-and-forget call as in the other overload; the loading popup hides
                // before this load finishes.
                RefreshData(check_Type);

                Jdata = null;

            }

            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "ไม่สามารถเชื่อมต่อระบบได้\nกรุณาลองใหม่อีกครั้ง", "OK");
                await Navigation.PopAsync();
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// The sender is the tab StackLayout, because each recognizer is attached to its tab. The
        /// handler scrolls the content back to the top, centres and highlights the tapped tab, dims
        /// the others, empties the card grid and reloads for the tab's ID.
        /// </summary>
        private async void Tgr_Tapped(object sender, EventArgs e)
        {
            try
            {
                var StkTapped = sender as StackLayout;
                var IdStkClick = (sender as StackLayout).BindingContext as IdStkClick;

                await ScrollViewSS.ScrollToAsync(MainGrid, ScrollToPosition.Start, false);
                await ScrollTop.ScrollToAsync((StackLayout)sender, ScrollToPosition.Center, false);
                (sender as StackLayout).BackgroundColor = Color.FromHex("#CAD400");
                var lbStk = (sender as StackLayout).Children.Cast<Label>().ToList().FirstOrDefault();
                if (lbStk != null)
                {
                    lbStk.TextColor = Color.FromHex("#004D9D");
                }


                var allstk = stkHeaderMenu.Children.Cast<StackLayout>().ToList();

                foreach (var item in allstk)
                {
                    var IdStkClickItem = (item as StackLayout).BindingContext as IdStkClick;
                    // Matching by ID skips the tapped tab, so it keeps the selected colours set
                    // just above.
                    if (IdStkClickItem.ID != IdStkClick.ID)
                    {

                        (item as StackLayout).BackgroundColor = Color.FromHex("#4fc3f7");
                        var lbStk2 = (item as StackLayout).Children.Cast<Label>().ToList().FirstOrDefault();
                        if (lbStk2 != null)
                        {
                            lbStk2.TextColor = Color.White;
                        }

                    }
                }

                // Clears the old category's cards at once, so they do not stay visible while the
                // new request is pending.
                MainGrid.Children.Clear();

                // The all tab's "-1" parses to -1, which RefreshData treats as all privileges.
                RefreshData(int.Parse(IdStkClick.ID));

            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Fetches privileges, with -1 meaning every category and any other value meaning that
        /// category ID, and then renders them. Both branches parse the same four fields. An
        /// exception here shows its message, including one thrown during rendering, such as an
        /// invalid photo URL.
        /// </summary>
        private async void RefreshData(int TypeSend)
        {
            int version = ++refreshVersion;
            try
            {
                if (TypeSend == -1)
                {

                    ListData = new List<Model.PrivilegeModel>();
                    var jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/privileges2/list/0,10000");
                    // Discards this response if a newer RefreshData call started while it was
                    // awaiting.
                    if (version != refreshVersion) return;

                    for (int i = 0; i < jsonData.Count; i++)
                    {

                        var Pri = new Model.PrivilegeModel()
                        {
                            PrivilegesId = int.Parse((jsonData[i]["ID"]).ToString()),
                            Type = int.Parse((jsonData[i]["Type"]).ToString()),
                            Title = publicClassApi.JsonValueToString((jsonData[i]["Title"]).ToString()),

                        };
                        // The photo string is stored unchanged; PrivilDesign builds a Uri from it
                        // when the card is created.
                        string Url = publicClassApi.JsonValueToString((jsonData[i]["Photo"]).ToString());

                        Pri.ImageURL = Url;
                        ListData.Add(Pri);


                    }

                    DisplayPrivilDesign(ListData);

                }
                else
                {

                    var jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/privileges2/list/" + TypeSend.ToString() + "/0,999");
                    // The same staleness check as the all-privileges branch. In this branch
                    // ListData is replaced only after it passes.
                    if (version != refreshVersion) return;
                    ListData = new List<Model.PrivilegeModel>();


                    for (int i = 0; i < jsonData.Count; i++)
                    {
                        var Pri = new Model.PrivilegeModel()
                        {
                            PrivilegesId = int.Parse((jsonData[i]["ID"]).ToString()),
                            Type = int.Parse((jsonData[i]["Type"]).ToString()),
                            Title = publicClassApi.JsonValueToString((jsonData[i]["Title"]).ToString()),

                        };
                        string Url = publicClassApi.JsonValueToString((jsonData[i]["Photo"]).ToString());
                        Pri.ImageURL = Url;
                        ListData.Add(Pri);
                    }

                    DisplayPrivilDesign(ListData);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Resets MainGrid's rows and columns, but not its children, then adds equal star columns:
        /// two, or three on a tablet. An Auto-height row is added at the start of each new line of
        /// cards. For example, five cards on a phone add rows at counts 0, 2 and 4, giving three
        /// rows.
        /// </summary>
        private void DisplayPrivilDesign(List<CustomerApp.Model.PrivilegeModel> model)
        {
            int count = 0;
            MainGrid.ColumnDefinitions.Clear();
            MainGrid.RowDefinitions.Clear();

            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            if (Device.Idiom == TargetIdiom.Tablet)
                MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            foreach (var Data in model)
            {

                if (Device.Idiom == TargetIdiom.Phone)
                {
                    if (count % 2 == 0)
                    {
                        MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    }
                }

                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    if (count % 3 == 0)
                    {
                        MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    }
                }
                // The running count is the card's index, from which PrivilDesign derives its row
                // and column.
                MainGrid.Children.Add(PrivilDesign(Data, count));
                count++;
            }


        }

        /// <summary>
        /// Builds one card: an image above a title, placed in the grid by index and wired to open
        /// its detail page. The column is the index modulo the column count, written as Index -
        /// colum * (Index / colum). For example, index 5 on a phone gives column 1 and row 2; on a
        /// tablet it gives column 2 and row 1.
        /// </summary>
        private StackLayout PrivilDesign(CustomerApp.Model.PrivilegeModel Data, int Index)
        {

            // The screen width is stored as a string, and double.Parse throws if it is not
            // numeric.
            double widthScreen = double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);

            StackLayout stk = new StackLayout()
            {
                Padding = new Thickness(0),
            };

            // Image height follows the screen width: half the width minus 30 on phones, replaced
            // on tablets below with a third of the width minus 40, so each image roughly fits its
            // column.
            var Image1 = new CachedImage()
            {
                Source = ImageSource.FromUri(new Uri(Data.ImageURL)),
                HeightRequest = widthScreen / 2 - 30,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0)

            };

            var Label1 = new Label()
            {
                Text = Data.Title,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromRgb(0, 77, 157),
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(0),

            };

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Label1.FontSize = 35;
                Image1.HeightRequest = widthScreen / 3 - 40;

            }

            stk.Children.Add(Image1);
            stk.Children.Add(Label1);

            int colum = Device.Idiom == TargetIdiom.Phone ? 2 : 3;
            Grid.SetColumn(stk, Index - (colum * (Index / colum)));
            Grid.SetRow(stk, Index / colum);


            TapGestureRecognizer tgr = new TapGestureRecognizer();
            // The lambda captures this card's Data, so each card opens its own privilege ID.
            tgr.Tapped += (s, e) => FrameSelect_Clicked(Data.PrivilegesId);
            stk.GestureRecognizers.Add(tgr);

            // Pins the title's height once it has been measured; see LabelData1_SizeChanged.
            Label1.SizeChanged += LabelData1_SizeChanged;


            return stk;
        }


        /// <summary>
        /// Copies the label's measured Height into HeightRequest, so later layouts keep the height
        /// from the first measurement.
        /// </summary>
        void LabelData1_SizeChanged(object sender, EventArgs e)
        {
            Label Label = (sender as Label);

            Label.HeightRequest = Label.Height;
        }

        /// <summary>
        /// Tap guard for FrameSelect_Clicked. While it is false, further card taps are ignored.
        /// </summary>
        bool FlagClick = true;

        async void FrameSelect_Clicked(int id)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // PushAsync completes once the push finishes, not when the detail page closes. The
                // flag therefore blocks repeated taps only during the transition, preventing the
                // same detail page from being pushed twice.
                await Navigation.PushAsync(new PrivilegeDetail(id), false);
                FlagClick = true;
            }
        }

    }
}
