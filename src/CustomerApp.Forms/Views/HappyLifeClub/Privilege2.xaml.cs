/*
 * Shows a grid of privileges filtered by category, with a horizontal strip of category tabs above
 * it and a favourite heart on each item for logged-in users. A constructor starts SetBinding,
 * which fetches the categories, builds one tab per category plus an all-categories tab with ID -1,
 * and then calls RefreshData. Tapping a tab recolours the strip, clears MainGrid and calls
 * RefreshData with that tab's ID. RefreshData fetches the privileges, merges in the customer's
 * favourites when logged in, stores the result in ListData and hands it to DisplayPrivilDesign,
 * which adds one cell per item through PrivilDesign. Later updates replace single cells by looking
 * up an item's position in ListData, so ListData and MainGrid.Children must keep the same order.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Privilege2 : ContentPage
    {
        /// <summary>
        /// Items currently shown, in the same order as the cells in MainGrid.Children; the
        /// favourite and return handlers use an index found here as a child index in the grid.
        /// </summary>
        List<PrivilegeModel> ListData = new List<PrivilegeModel>();
        List<PrivilegeModel> ListData_temp_show = new List<PrivilegeModel>();
        List<PrivilegeModel> ListData_temp = new List<PrivilegeModel>();
        /// <summary>
        /// Rebuilt from the category response on each SetBinding call, one entry per category ID
        /// and title.
        /// </summary>
        List<PrivilegeCategoriesModel> listTitle = new List<PrivilegeCategoriesModel>();
        Flag_detail FlagDetail = new Flag_detail();
        PrivilegeModel Response_Data = new PrivilegeModel();
        List<PrivilegeModel> ListResponse_Data = new List<PrivilegeModel>();

        /// <summary>
        /// time_start is set at the start of RefreshData and FavSelect_Clicked; the doubles below
        /// hold elapsed seconds measured from it at each stage.
        /// </summary>
        DateTime time_end, time_start;
        double time_api1 = 0, time_api2 = 0, time_data = 0, time_design = 0
            , time_ApiAdd = 0, time_DesignAdd = 0
            , time_ApiRemove = 0, time_DesignRemove = 0;

         string type = "";
        /// <summary>
        /// Cleared while a detail or favourites page is being pushed, so repeated taps during the
        /// push are ignored; set again once PushAsync returns.
        /// </summary>
        private bool FlagClick = true;

         int _check_Type = 0;
         /// <summary>
         /// Category currently loaded, -1 meaning all categories; passed to the favourites page and
         /// stamped on each favourite-merged item as Type_temp.
         /// </summary>
         int _Type = -1;

        Grid.IGridList<View> temp; 

        /// <summary>
        /// Starts SetBinding without awaiting it, so the constructor returns while categories and
        /// privileges are still loading; SetBinding handles its own failures.
        /// </summary>
        public Privilege2()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Privilege", this, true, false, true);
            SetBinding();
        }

        /// <summary>
        /// Opens with the tab for check_Type preselected; with -1 the preselection step is skipped
        /// and the all-categories tab keeps the highlight it is created with.
        /// </summary>
        public Privilege2(int check_Type)
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Privilege", this, true, false, true);
            _check_Type = check_Type;
            SetBinding(check_Type);
        }

        /// <summary>
        /// Runs the opening animation, then shows the no-internet popup when
        /// publicClassApi.CheckConnect reports no connection.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
        }

        /// <summary>
        /// Binding context of each header tab; ID holds the category ID as text, "-1" for the
        /// all-categories tab, and Tgr_Tapped parses it back with int.Parse.
        /// </summary>
        public class IdStkClick
        {
            public string ID { get; set; }
        }

        /// <summary>
        /// Builds the tab strip and loads every privilege. The all tab starts highlighted while
        /// each category tab starts with a transparent background and white text. Any exception,
        /// including one rethrown from RefreshData, shows a connection alert and pops this page;
        /// the loading popup is hidden in every case.
        /// </summary>
        private async Task SetBinding()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // A non-null response is read as an array of objects carrying ID and Title.
                JsonValue ObjData_cat = await PublicClass.publicClassApi.GetDataApiAsyncEddy((PublicClass.publicClassApi.UrlApiEddy + "api/v1/privilegecategories/list"));

                if (ObjData_cat != null)
                {
                    StackLayout stkTitleALL = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand
                        ,
                        BackgroundColor = Color.FromHex("#CAD400")
                        ,
                        BindingContext = new IdStkClick() { ID = "-1" }
                    };
                    Label lblTitleALL = new Label()
                    {
                        Text = "ทั้งหมด",
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                        ,
                        LineBreakMode = LineBreakMode.WordWrap
                        ,
                        Margin = new Thickness(15, 10)
                        ,
                        VerticalTextAlignment = TextAlignment.Center
                        ,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                    lblTitleALL.TextColor = Color.FromHex("#004D9D");
                    stkTitleALL.Children.Add(lblTitleALL);
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += Tgr_Tapped;
                    stkTitleALL.GestureRecognizers.Add(tgr);
                    stkHeaderMenu.Children.Add(stkTitleALL);

                    listTitle = new List<PrivilegeCategoriesModel>();
                    // One tab per category, in response order; an ID that does not parse as an int
                    // sends the whole load into the catch block.
                    for (int i = 0; i < ObjData_cat.Count; i++)
                    {
                        var Title = ObjData_cat[i];
                        string Title_str = PublicClass.publicClassApi.JsonValueToString(Title["Title"].ToString());
                        listTitle.Add(new PrivilegeCategoriesModel()
                        {
                            ID = int.Parse(Title["ID"].ToString()),
                            Title = Title_str
                        });

                        StackLayout stkTitle1 = new StackLayout()
                        {
                            HorizontalOptions = LayoutOptions.StartAndExpand
                            ,
                            BackgroundColor = Color.Transparent
                            ,
                            BindingContext = new IdStkClick() { ID = (Title["ID"].ToString()) }
                        };
                        Label lblTitle1 = new Label()
                        {
                            Text = PublicClass.publicClassApi.JsonValueToString(Title["Title"].ToString()),
                            Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                            ,
                            LineBreakMode = LineBreakMode.WordWrap
                            ,
                            Margin = new Thickness(15, 10)
                            ,
                            VerticalTextAlignment = TextAlignment.Center
                            ,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        lblTitle1.StyleId = Title_str.ToString();
                        lblTitle1.TextColor = Color.White;
                        stkTitle1.Children.Add(lblTitle1);
                        var tgr1 = new TapGestureRecognizer();
                        tgr1.Tapped += Tgr_Tapped;
                        stkTitle1.GestureRecognizers.Add(tgr1);
                        stkHeaderMenu.Children.Add(stkTitle1);
                    }

                    // Loads every privilege, matching the highlighted all tab.
                    await RefreshData(-1);
                }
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
        /// Handler shared by every tab. Highlights the tapped tab, resets the others to the
        /// unselected colours by comparing ID strings, clears the cells and reloads for the tapped
        /// category. Errors are shown with their own message and, unlike SetBinding, the page stays
        /// open.
        /// </summary>
        private async void Tgr_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();
                var stk_temp = sender as StackLayout;
                var selectedId = stk_temp.BindingContext as IdStkClick;

                // Neither scroll is awaited, so recolouring and the reload go on while the content
                // scrolls to the top and the tapped tab is centred in the strip.
                ScrollViewSS.ScrollToAsync(MainGrid, ScrollToPosition.Start, false);
                ScrollTop.ScrollToAsync(stk_temp, ScrollToPosition.Center, false);

                stk_temp.BackgroundColor = Color.FromHex("#CAD400");
                // Each tab holds exactly one Label, so Cast<Label> succeeds; a child of another
                // type would throw here.
                var labelTemp = stk_temp.Children.Cast<Label>().FirstOrDefault();
                if (labelTemp != null)
                {
                    labelTemp.TextColor = Color.FromHex("#004D9D");
                }

                // Every child of stkHeaderMenu must be a StackLayout whose BindingContext is an
                // IdStkClick, otherwise the cast or itemId.ID throws.
                List<StackLayout> Check_children = stkHeaderMenu.Children.Cast<StackLayout>().ToList();
                foreach (var items in Check_children)
                {
                    var itemId = items.BindingContext as IdStkClick;
                    if (itemId.ID != selectedId.ID)
                    {
                        items.BackgroundColor = Color.FromHex("#4fc3f7");
                        var labelTemp1 = items.Children.Cast<Label>().FirstOrDefault();
                        if (labelTemp1 != null)
                        {
                            labelTemp1.TextColor = Color.White;
                        }
                    }
                }

                // Cleared before reloading because DisplayPrivilDesign adds cells without removing
                // old ones.
                MainGrid.Children.Clear();

                await RefreshData(int.Parse(selectedId.ID));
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
        /// Same strip build as SetBinding(), then applies the requested preselection. It is async
        /// void, so the constructor cannot observe it; failures show the connection alert and pop
        /// the page here.
        /// </summary>
        async private void SetBinding(int check_Type)
        {
            _Type = check_Type;
            try
            {
                await PopupExtension.ShowLoading();
                JsonValue ObjData_cat = await PublicClass.publicClassApi.GetDataApiAsyncEddy((PublicClass.publicClassApi.UrlApiEddy + "api/v1/privilegecategories/list"));
                if (ObjData_cat != null)
                {
                    StackLayout stkTitleALL = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand
                        ,
                        BackgroundColor = Color.FromHex("#CAD400")
                        ,
                        BindingContext = new IdStkClick() { ID = "-1" }
                    };
                    Label lblTitleALL = new Label()
                    {
                        Text = "ทั้งหมด",
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                        ,
                        LineBreakMode = LineBreakMode.WordWrap
                        ,
                        Margin = new Thickness(15, 10)
                        ,
                        VerticalTextAlignment = TextAlignment.Center
                        ,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                    lblTitleALL.TextColor = Color.FromHex("#004D9D");
                    stkTitleALL.Children.Add(lblTitleALL);
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += Tgr_Tapped;
                    stkTitleALL.GestureRecognizers.Add(tgr);
                    stkHeaderMenu.Children.Add(stkTitleALL);

                    listTitle = new List<PrivilegeCategoriesModel>();
                    for (int i = 0; i < ObjData_cat.Count; i++)
                    {
                        var Title = ObjData_cat[i];
                        string Title_str = PublicClass.publicClassApi.JsonValueToString(Title["Title"].ToString());
                        listTitle.Add(new PrivilegeCategoriesModel()
                        {
                            ID = int.Parse(Title["ID"].ToString()),
                            Title = Title_str
                        });

                        StackLayout stkTitle1 = new StackLayout()
                        {
                            HorizontalOptions = LayoutOptions.StartAndExpand
                            ,
                            BackgroundColor = Color.Transparent
                            ,
                            BindingContext = new IdStkClick() { ID = (Title["ID"].ToString()) }
                        };
                        Label lblTitle1 = new Label()
                        {
                            Text = PublicClass.publicClassApi.JsonValueToString(Title["Title"].ToString()),
                            Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                            ,
                            LineBreakMode = LineBreakMode.WordWrap
                            ,
                            Margin = new Thickness(15, 10)
                            ,
                            VerticalTextAlignment = TextAlignment.Center
                            ,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        lblTitle1.StyleId = Title_str.ToString();
                        lblTitle1.TextColor = Color.White;
                        stkTitle1.Children.Add(lblTitle1);
                        var tgr1 = new TapGestureRecognizer();
                        tgr1.Tapped += Tgr_Tapped;
                        stkTitle1.GestureRecognizers.Add(tgr1);
                        stkHeaderMenu.Children.Add(stkTitle1);
                    }

                    // Recolours the strip for one category: the matching tab gets the selected
                    // colours and is scrolled to the centre, every other tab, including the all
                    // tab with ID -1, gets the unselected colours. If no tab's ID equals
                    // check_Type, nothing is highlighted but data is still requested for that
                    // type.
                    if (check_Type != -1)
                    {
                        // Hands control back to the UI loop once before the freshly added tabs are
                        // recoloured and scrolled to.
                        await Task.Yield();
                        var check_children = stkHeaderMenu.Children.Cast<StackLayout>().ToList();
                        foreach (var items in check_children)
                        {
                            var itemId = items.BindingContext as IdStkClick;
                            if (itemId.ID != check_Type.ToString())
                            {
                                items.BackgroundColor = Color.FromHex("#4fc3f7");
                                var labelTemp1 = items.Children.Cast<Label>().FirstOrDefault();
                                if (labelTemp1 != null)
                                {
                                    labelTemp1.TextColor = Color.White;
                                }
                            }
                            else
                            {
                                await ScrollTop.ScrollToAsync(items, ScrollToPosition.Center, false);

                                items.BackgroundColor = Color.FromHex("#CAD400");
                                var labelTemp1 = items.Children.Cast<Label>().FirstOrDefault();
                                if (labelTemp1 != null)
                                {
                                    labelTemp1.TextColor = Color.FromHex("#004D9D");
                                }
                            }
                        }
                    }
                    // Also runs for -1, loading the full list.
                    await RefreshData(check_Type);
                }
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
        /// Fills ListData for TypeSend (-1 for all) and draws it. Both branches fetch the privilege
        /// list, then, for a logged-in customer, post the customer token to fetch favourites and
        /// mark each privilege found there. Exceptions, including int.Parse failures on IDs,
        /// propagate to the caller, whose catch block reports them.
        /// </summary>
        async Task RefreshData(int TypeSend)
        {
            try
            {
                _Type = TypeSend;
                time_start = DateTime.Now;
                if (TypeSend == -1)
                {
                    ListData = new List<PrivilegeModel>();
                    // All privileges, requested with the range 0,10000.
                    JsonValue jsonData = await PublicClass.publicClassApi.GetDataApiAsyncEddy(publicClassApi.UrlApiEddy + "api/v1/privileges2/list/0,10000");
                    time_api1 = (DateTime.Now - time_start).TotalSeconds;
                    if (jsonData != null)
                    {
                        // Login here is judged by Utility.CheckCustomerLogin, while PrivilDesign
                        // uses UserId.MyProperty to decide whether hearts are shown.
                        if (Utility.CheckCustomerLogin())
                        {
                            var paramPolicyId = new { CustId = Utility.GetCustomerToken() };
                            string json_fav = await PublicClass.publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataFavouritePrivilegeByNameId/", paramPolicyId);
                            time_api2 = (DateTime.Now - time_start).TotalSeconds;
                            // A null or empty favourites response shows a generic alert and leaves
                            // ListData as the empty list created above, so the grid is drawn
                            // empty.
                            if (json_fav != null && json_fav != "")
                            {
                                ListData = new List<PrivilegeModel>();
                                JObject jsonDoc = JObject.Parse(json_fav);
                                // Any status other than "True" shows the server's textError and
                                // draws nothing, since ListData was just reset.
                                if (jsonDoc["status"].ToString() == "True")
                                {
                                    var Data = JsonValue.Parse(jsonDoc["output"].ToString());
                                    var Data_JsonArray = JsonValue.Parse(Data["Data"].ToString());

                                    // Each privilege is checked against every favourite row, so
                                    // the cost is privileges times favourites. A match fills Pri
                                    // as a favourite and records its ID in check_id; an unmatched
                                    // privilege leaves check_id at 0 and is added as a
                                    // non-favourite after the inner loop. Example: privileges [7,
                                    // 9] with favourites [9] give [7 not favourite, 9 favourite],
                                    // keeping the privilege order.
                                    for (int i = 0; i < jsonData.Count; i++)
                                    {
                                        int check_id = 0;
                                        PrivilegeModel Pri = new PrivilegeModel();
                                        // If the same PRIVILEGE_ID appears twice among the
                                        // favourites, the same Pri instance is added to ListData
                                        // twice.
                                        for (int ii = 0; ii < Data_JsonArray.Count; ii++)
                                        {
                                            if (int.Parse(jsonData[i]["ID"].ToString()) == int.Parse(Data_JsonArray[ii]["PRIVILEGE_ID"].ToString()))
                                            {
                                                Pri.Index = i;
                                                Pri.PrivilegesId = int.Parse(jsonData[i]["ID"].ToString());
                                                Pri.Type = int.Parse(jsonData[i]["Type"].ToString());
                                                Pri.Title = publicClassApi.JsonValueToString(jsonData[i]["Title"].ToString());
                                                Pri.Flag_Favourite = true;
                                                Pri.Type_temp = _Type;
                                                // Index_temp_All records the position in the full
                                                // list; the category branch records Index_temp_Type
                                                // instead.
                                                Pri.Index_temp_All = i;
                                                check_id = int.Parse(jsonData[i]["ID"].ToString());

                                                string Url = PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Photo"].ToString());
                                                Pri.ImageURL = (Url);

                                                ListData.Add(Pri);
                                            }
                                        }
                                        if (int.Parse(jsonData[i]["ID"].ToString()) != check_id)
                                        {
                                            Pri.Index = i;
                                            Pri.PrivilegesId = int.Parse(jsonData[i]["ID"].ToString());
                                            Pri.Type = int.Parse(jsonData[i]["Type"].ToString());
                                            Pri.Title = publicClassApi.JsonValueToString(jsonData[i]["Title"].ToString());
                                            Pri.Flag_Favourite = false;
                                            Pri.Type_temp = _Type;
                                            Pri.Index_temp_All = i;

                                            string Url = PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Photo"].ToString());
                                            Pri.ImageURL = (Url);

                                            ListData.Add(Pri);
                                        }
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                            }
                        }
                        else
                        {
                            // Logged-out path: plain mapping with no favourite flag, Index or
                            // Type_temp set.
                            for (int i = 0; i < jsonData.Count; i++)
                            {
                                PrivilegeModel Pri = new PrivilegeModel();
                                Pri.PrivilegesId = int.Parse(jsonData[i]["ID"].ToString());
                                Pri.Type = int.Parse(jsonData[i]["Type"].ToString());
                                Pri.Title = publicClassApi.JsonValueToString(jsonData[i]["Title"].ToString());

                                string Url = PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Photo"].ToString());
                                Pri.ImageURL = (Url);

                                ListData.Add(Pri);
                            }
                        }
                    }
                }
                else
                {
                    // Category list: the URL ends with the type and the range 0,999, so type 3
                    // requests list/3/0,999.
                    JsonValue jsonData = await PublicClass.publicClassApi.GetDataApiAsyncEddy(publicClassApi.UrlApiEddy + "api/v1/privileges2/list/" + TypeSend.ToString() + "/0,999");
                    if (jsonData != null)
                    {
                        if (Utility.CheckCustomerLogin())
                        {
                            var paramPolicyId = new { CustId = Utility.GetCustomerToken() };
                            string json_fav = await PublicClass.publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataFavouritePrivilegeByNameId/", paramPolicyId);
                            if (json_fav != null && json_fav != "")
                            {
                                ListData = new List<PrivilegeModel>();
                                JObject jsonDoc = JObject.Parse(json_fav);
                                if (jsonDoc["status"].ToString() == "True")
                                {
                                    var Data = JsonValue.Parse(jsonDoc["output"].ToString());
                                    var Data_JsonArray = JsonValue.Parse(Data["Data"].ToString());

                                    for (int i = 0; i < jsonData.Count; i++)
                                    {
                                        int check_id = 0;
                                        PrivilegeModel Pri = new PrivilegeModel();
                                        for (int ii = 0; ii < Data_JsonArray.Count; ii++)
                                        {
                                            if (int.Parse(jsonData[i]["ID"].ToString()) == int.Parse(Data_JsonArray[ii]["PRIVILEGE_ID"].ToString()))
                                            {
                                                Pri.Index = i;
                                                Pri.PrivilegesId = int.Parse(jsonData[i]["ID"].ToString());
                                                Pri.Type = int.Parse(jsonData[i]["Type"].ToString());
                                                Pri.Title = publicClassApi.JsonValueToString(jsonData[i]["Title"].ToString());
                                                Pri.Flag_Favourite = true;
                                                Pri.Type_temp = _Type;
                                                Pri.Index_temp_Type = i;
                                                check_id = int.Parse(jsonData[i]["ID"].ToString());

                                                string Url = PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Photo"].ToString());
                                                Pri.ImageURL = (Url);

                                                ListData.Add(Pri);
                                            }
                                        }
                                        if (int.Parse(jsonData[i]["ID"].ToString()) != check_id)
                                        {
                                            Pri.Index = i;
                                            Pri.PrivilegesId = int.Parse(jsonData[i]["ID"].ToString());
                                            Pri.Type = int.Parse(jsonData[i]["Type"].ToString());
                                            Pri.Title = publicClassApi.JsonValueToString(jsonData[i]["Title"].ToString());
                                            Pri.Flag_Favourite = false;
                                            Pri.Type_temp = _Type;
                                            Pri.Index_temp_Type = i;

                                            string Url = PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Photo"].ToString());
                                            Pri.ImageURL = (Url);

                                            ListData.Add(Pri);
                                        }
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                            }
                        }
                        else
                        {
                            // The logged-out category path resets ListData here, since this branch
                            // does not clear it at its start.
                            ListData = new List<PrivilegeModel>();
                            for (int i = 0; i < jsonData.Count; i++)
                            {
                                PrivilegeModel Pri = new PrivilegeModel();
                                Pri.PrivilegesId = int.Parse(jsonData[i]["ID"].ToString());
                                Pri.Type = int.Parse(jsonData[i]["Type"].ToString());
                                Pri.Title = publicClassApi.JsonValueToString(jsonData[i]["Title"].ToString());

                                string Url = PublicClass.publicClassApi.JsonValueToString(jsonData[i]["Photo"].ToString());
                                Pri.ImageURL = (Url);

                                ListData.Add(Pri);
                            }
                        }
                    }
                }
                // Total seconds spent fetching and merging, measured from time_start.
                time_data = (DateTime.Now - time_start).TotalSeconds;
                // Not awaited, but DisplayPrivilDesign contains no awaits, so every cell is added
                // before RefreshData returns.
                DisplayPrivilDesign(ListData);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resets the grid shape and adds one cell per item in list order, so cell i in
        /// MainGrid.Children matches ListData[i]. Phones get two equal columns and tablets three,
        /// with a new auto-height row started at every second or third item; five items on a phone
        /// add rows at items 0, 2 and 4, giving three rows. On any other idiom no rows are added.
        /// Existing children are not removed here.
        /// </summary>
        private async void DisplayPrivilDesign(List<PrivilegeModel> model)
        {
            int rc = 0;
            MainGrid.ColumnDefinitions.Clear();
            MainGrid.RowDefinitions.Clear();
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                MainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
            foreach (var items in model)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    if (rc % 2 == 0)
                    {
                        MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    }
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    if (rc % 3 == 0)
                    {
                        MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    }
                }
                MainGrid.Children.Add(PrivilDesign(items, rc));
                rc++;
            }

            // The three design timings all receive the same elapsed time since time_start.
            time_end = DateTime.Now;
            time_design = (time_end - time_start).TotalSeconds;
            time_DesignAdd = (time_end - time_start).TotalSeconds;
            time_DesignRemove = (time_end - time_start).TotalSeconds;
        }

        /// <summary>
        /// Builds one cell: the privilege image above its title, plus a favourite heart when a user
        /// ID is set. Index is the item's list position and fixes the cell's place, column Index %
        /// coln and row Index / coln. Tapping the cell opens the detail page. Each call also sets
        /// the page-level FavouriteBar visibility, so it follows the login state seen by the last
        /// cell built.
        /// </summary>
        private StackLayout PrivilDesign(PrivilegeModel Data, int Index)
        {
            // WidthDevice.MyProperty must hold a number as text; double.Parse throws otherwise.
            var width_device = double.Parse(WidthDevice.MyProperty);

            var st_main = new StackLayout()
            {
                Padding = new Thickness(0)
            };
            // The Uri constructor throws for a null, empty or relative ImageURL. On phones the
            // image height is half the device width minus 30, so a width of 400 gives 170.
            var img_Privil = new CachedImage()
            {
                Source = Xamarin.Forms.ImageSource.FromUri(new Uri(Data.ImageURL)),
                HeightRequest = ((width_device / 2) - 30),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0)
            };
            // Logged-out layout: no heart, and tapping the cell is the only action.
            if (CustomerApp.PublicClass.UserId.MyProperty == "")
            {
                FavouriteBar.IsVisible = false;

                var lbl_PrivilegeName = new Label()
                {
                    Text = Data.Title,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromRgb(0, 77, 157),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(0),
                };

                st_main.Children.Add(img_Privil);
                st_main.Children.Add(lbl_PrivilegeName);

                int coln = (Device.Idiom == TargetIdiom.Tablet ? 3 : 2);
                // Same as Index % coln: on a phone index 5 lands in column 1, row 2; on a tablet
                // in column 2, row 1.
                Grid.SetColumn(st_main, Index - (coln * (int)(Index / coln)));
                Grid.SetRow(st_main, (Index / coln));

                TapGestureRecognizer tgr_frameSelect = new TapGestureRecognizer();
                tgr_frameSelect.Tapped += (s, e) => FrameSelect_Clicked(Data);
                st_main.GestureRecognizers.Add(tgr_frameSelect);

                lbl_PrivilegeName.SizeChanged += LabelData1_SizeChanged;
            }
            else
            {
                // Logged-in layout: the title sits in a star column with the heart in an auto
                // column beside it.
                FavouriteBar.IsVisible = true;
                var grid_temp = new Grid()
                {
                    ColumnSpacing = Device.Idiom == TargetIdiom.Tablet ? 20 : 5
                };
                grid_temp.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                grid_temp.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                grid_temp.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                var lbl_PrivilegeName = new Label()
                {
                    Text = Data.Title,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromRgb(0, 77, 157),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(0),
                };

                var img_fav = new CachedImage()
                {
                    Source = (Data.Flag_Favourite == true ? "heart_T" : "heart_F"),
                    HeightRequest = 25,
                    WidthRequest = 25,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.Start
                };

                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    lbl_PrivilegeName.FontSize = 35;
                    // On tablets the image height is a third of the device width minus 40, so a
                    // width of 1200 gives 360.
                    img_Privil.HeightRequest = (width_device / 3) - 40;
                }

                grid_temp.Children.Add(new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) } },
                    Children =
                            {
                                lbl_PrivilegeName
                            }
                }, 0, 0);

                grid_temp.Children.Add(new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) } },
                    Children =
                            {
                                img_fav
                            }
                }, 1, 0);

                st_main.Children.Add(img_Privil);
                st_main.Children.Add(grid_temp);

                TapGestureRecognizer tgr_fav = new TapGestureRecognizer();
                // The returned Task is discarded; FavSelect_Clicked reports its own errors.
                tgr_fav.Tapped += (s, e) => FavSelect_Clicked(Data);
                img_fav.GestureRecognizers.Add(tgr_fav);

                int coln = (Device.Idiom == TargetIdiom.Tablet ? 3 : 2);
                Grid.SetColumn(st_main, Index - (coln * (int)(Index / coln)));
                Grid.SetRow(st_main, (Index / coln));

                TapGestureRecognizer tgr_frameSelect = new TapGestureRecognizer();
                tgr_frameSelect.Tapped += (s, e) => FrameSelect_Clicked(Data);
                st_main.GestureRecognizers.Add(tgr_frameSelect);

                lbl_PrivilegeName.SizeChanged += LabelData1_SizeChanged;
            }

            return st_main;
        }

        /// <summary>
        /// Copies each measured height into HeightRequest, so later layout passes request that
        /// height for the title.
        /// </summary>
        private void LabelData1_SizeChanged(object sender, EventArgs e)
        {
            var lbl_resize = sender as Label;
            lbl_resize.HeightRequest = lbl_resize.Height;
        }

        /// <summary>
        /// Copies the tapped item field by field into the shared Response_Data, so the detail page
        /// works on that copy rather than on the ListData item; fields such as Index_temp_All are
        /// not carried over. PrivilegeDetail2_page_Disappearing reads the copy back when the page
        /// closes.
        /// </summary>
        async void FrameSelect_Clicked(PrivilegeModel Data)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Response_Data.Index = Data.Index;
                Response_Data.PrivilegesId = Data.PrivilegesId;
                Response_Data.PrivilegesType = Data.PrivilegesType;
                Response_Data.Title = Data.Title;
                Response_Data.Type = Data.Type;
                Response_Data.ImageURL = Data.ImageURL;
                Response_Data.Flag_Favourite = Data.Flag_Favourite;
                Response_Data.flag_check = Data.flag_check;
                var PrivilegeDetailPage = new PrivilegeDetail2(Response_Data, ListResponse_Data);
                PrivilegeDetailPage.Disappearing += PrivilegeDetail2_page_Disappearing;
                await Navigation.PushAsync(PrivilegeDetailPage);
                FlagClick = true;
            }
        }

        /// <summary>
        /// Opens the favourites page with a fresh ListResponse_Data list and the current category;
        /// whatever entries that list holds when the page disappears are redrawn by
        /// PrivilegeFav_page_Disappearing.
        /// </summary>
        async void Fav_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                ListResponse_Data = new List<PrivilegeModel>();
                var FavPage = new PrivilegeFavourite(ListResponse_Data, _Type);
                FavPage.Disappearing += PrivilegeFav_page_Disappearing;
                await Navigation.PushAsync(FavPage);
                FlagClick = true;
            }
        }

        /// <summary>
        /// When flag_check is set, the cell at the item's ListData index is swapped for one built
        /// from Response_Data, relying on ListData and MainGrid.Children sharing order. The field
        /// is then pointed at a new model, so the rebuilt cell keeps its own reference to the
        /// returned data and the next tap starts from a blank model.
        /// </summary>
        private async void PrivilegeDetail2_page_Disappearing(object sender, EventArgs e)
        {
            if (Response_Data.flag_check == true)
            {
                Response_Data.flag_check = false;

                int temp_index = ListData.FindIndex(f => f.PrivilegesId == Response_Data.PrivilegesId);
                if (temp_index != -1)
                {
                    MainGrid.Children.RemoveAt(temp_index);
                    MainGrid.Children.Insert(temp_index, PrivilDesign(Response_Data, temp_index));
                }
            }
            Response_Data = new PrivilegeModel();
        }

        /// <summary>
        /// Redraws each returned item found in ListData; items outside the current category give -1
        /// and are skipped.
        /// </summary>
        private async void PrivilegeFav_page_Disappearing(object sender, EventArgs e)
        {
            foreach (var item in ListResponse_Data)
            {
                if (ListData.Count > 0)
                {
                    int temp_index = ListData.FindIndex(f => f.PrivilegesId == item.PrivilegesId);
                    if (temp_index != -1)
                    {
                        MainGrid.Children.RemoveAt(temp_index);
                        MainGrid.Children.Insert(temp_index, PrivilDesign(item, temp_index));
                    }
                }
            }
        }

        /// <summary>
        /// Toggles a favourite on the server by posting the privilege ID and UserId.MyProperty to
        /// the remove or add endpoint, chosen by the current Flag_Favourite. On IsSuccess the flag
        /// is flipped on the passed model and its cell is rebuilt in place; otherwise the server's
        /// ErrorMessage is shown. Parse errors, a missing output field or a non-boolean IsSuccess
        /// land in the catch and are shown as the exception message.
        /// </summary>
        async Task FavSelect_Clicked(PrivilegeModel DataDeatil)
        {
            try
            {
                await PopupExtension.ShowLoading();
                time_start = DateTime.Now;
                if (DataDeatil.Flag_Favourite == true) //ลบ
                {
                    var paramPolicyId = new { i_PrivilegeID = DataDeatil.PrivilegesId, i_CustomerID = CustomerApp.PublicClass.UserId.MyProperty };
                    string json_save = await PublicClass.publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/RemoveFavouritePrivilege/", paramPolicyId);
                    time_ApiRemove = (DateTime.Now - time_start).TotalSeconds;

                    if (json_save != null && json_save != "")
                    {
                        JObject jsonDoc = JObject.Parse(json_save);
                        var Data = JsonValue.Parse(jsonDoc["output"].ToString());
                        if ((bool)Data["IsSuccess"])
                        {
                            // For cells built by DisplayPrivilDesign, DataDeatil is the ListData
                            // item itself, so the list stays in step with the heart shown.
                            DataDeatil.Flag_Favourite = false;
                            int temp_index = ListData.FindIndex(f => f.PrivilegesId == DataDeatil.PrivilegesId);
                            if (temp_index != -1)
                            {
                                MainGrid.Children.RemoveAt(temp_index);
                                MainGrid.Children.Insert(temp_index, PrivilDesign(DataDeatil, temp_index));
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", Data["ErrorMessage"], "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                    }
                }
                else //เพิ่ม
                {
                    var paramPolicyId = new { i_PrivilegeID = DataDeatil.PrivilegesId, i_CustomerID = CustomerApp.PublicClass.UserId.MyProperty };
                    string json_save = await PublicClass.publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/AddFavouritePrivilege/", paramPolicyId);
                    time_ApiAdd = (DateTime.Now - time_start).TotalSeconds;

                    if (json_save != null && json_save != "")
                    {
                        JObject jsonDoc = JObject.Parse(json_save);
                        var Data = JsonValue.Parse(jsonDoc["output"].ToString());
                        if ((bool)Data["IsSuccess"])
                        {
                            // Same in-place rebuild as the remove path, now showing the filled
                            // heart.
                            DataDeatil.Flag_Favourite = true;

                            int temp_index = ListData.FindIndex(f => f.PrivilegesId == DataDeatil.PrivilegesId);
                            if (temp_index != -1)
                            {
                                MainGrid.Children.RemoveAt(temp_index);
                                MainGrid.Children.Insert(temp_index, PrivilDesign(DataDeatil, temp_index));
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", Data["ErrorMessage"], "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                    }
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
    }
}
