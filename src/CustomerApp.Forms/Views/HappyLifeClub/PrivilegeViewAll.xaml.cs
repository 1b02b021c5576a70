/*
 * Builds a page that shows privilege cards, either grouped under categories or EveryCare groups
 * fetched from the privilege API, or as a flat list handed in by the caller. Each constructor
 * stores the tab name, plus either the flat list or a category id, and then starts SetBinding.
 * SetBinding shows a loader, posts NameId from UserId.MyProperty to the endpoint picked by the tab
 * name, parses the JSON reply into ListCateEve_Data and then calls SetDesign. SetDesign draws a
 * horizontal strip of group icons into GridMainMenu and fills GridShowSub with card grids, or with
 * the caller's flat list when the tab name is neither "Category" nor "EveryCare". Tapping a group
 * icon redraws GridShowSub from the cached ListCateEve_Data without a new request, and tapping a
 * card pushes a detail page, with FlagClick blocking a second push while one is under way.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using FFImageLoading.Forms;
using CustomerApp.PublicClass;
using CustomerApp.Controls;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeViewAll : ContentPage
    {
        //Declare
        List<PrivilegeByCategoryEveryCare> ListCateEve_Data = new List<PrivilegeByCategoryEveryCare>();
        /// <summary>
        /// Flat list from the first constructor, drawn by DisplayProdValidate only when the tab
        /// name is neither "Category" nor "EveryCare"; with the second constructor it stays the
        /// empty list created here.
        /// </summary>
        List<PrivilegeDataModel> _List_PordFav = new List<PrivilegeDataModel>();
        /// <summary>
        /// One shared object, overwritten on every category-card tap and passed to the detail page;
        /// the Disappearing handler reads its flag_check afterwards, so it must stay the same
        /// instance that the detail page received.
        /// </summary>
        PrivilegeDataModel _ResPri_Data = new PrivilegeDataModel();
        /// <summary>
        /// Shared tap guard for FrameCatSelect_Clicked and FrameSelect_Clicked: it is false while a
        /// PushAsync is awaited, so a fast double tap can't push two detail pages.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Rebuilt on each DesignGridPrivilegebyCategory call; holds one icon column per group in
        /// list order.
        /// </summary>
        StackLayout stackLayout_menu = new StackLayout();
        /// <summary>
        /// Picks both the endpoint in SetBinding and the layout branch in SetDesign; only the exact
        /// strings "Category" and "EveryCare" load from the API.
        /// </summary>
        string _TabName = "";
        /// <summary>
        /// Zero means show every group; any other value makes SetDesign show only groups with that
        /// id, or the not-found alert if none matches.
        /// </summary>
        int _CategoryId = 0;
        bool flagFirst = true;
        bool flagChange = false;
        /// <summary>
        /// Opens the page on a list the caller already has; _CategoryId stays 0, so an API tab
        /// shows all groups.
        /// </summary>
        public PrivilegeViewAll(string TabName, List<PrivilegeDataModel> List_PordFav)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // The page and its Navigation are passed in, and the returned value replaces
            // TabMenuModel, so this must run after InitializeComponent.
            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "PrivilegeViewAll", this, fab: true);
            _List_PordFav = List_PordFav;
            _TabName = TabName;
            // The returned Task is not awaited, so the constructor returns while the request and
            // drawing are still running; SetBinding handles its own errors and hides the loader on
            // every path.
            SetBinding(_TabName);
        }
        /// <summary>
        /// Opens the page on one group: the tab name chooses the endpoint and CategoryId chooses
        /// which group is drawn first; the icon strip still lists them all.
        /// </summary>
        public PrivilegeViewAll(string TabName, int CategoryId)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "PrivilegeViewAll", this, fab: true);
            _TabName = TabName;
            _CategoryId = CategoryId;
            // Not awaited, same as in the first constructor.
            SetBinding(_TabName);
        }

        /// <summary>
        /// Runs each time the page comes into view, including on return from a pushed detail page,
        /// so the connection check and the tier refresh repeat on every return.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // When offline, the popup is pushed and the method stops, so the tier data is not
                // refreshed.
                if (!CustomerApp.PublicClass.publicClassApi.CheckConnect())
                {
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                    return;
                }
                else
                {
                    await CustomerApp.Utilitys.Utility.GetDataCustomerTier();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the check, the popup or the tier refresh is shown to the user
                // with its message instead of escaping this async void method.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        //Bingding
        private async Task SetBinding(string _TabName)
        {
            // A missing JSON key, a bad int.Parse or bool.Parse, or a failed request all throw to
            // the catch below, which only hides the loader; SetDesign then doesn't run and both
            // grids keep their earlier content.
            try
            {
                await PopupExtension.ShowLoading();
                // Anonymous object sent as the request parameters; both API branches send the same
                // value.
                var paramPolicyId = new { NameId = UserId.MyProperty };

                // Category tab: reads Data.PrivilegeByCategory, where each entry has CategoryId,
                // CategoryName, CategoryIcon, SeqNo and a PrivilegeList array.
                if (_TabName == "Category")
                {
                    string Category_Data = await publicClassApi.PostDataApiAsyncDrarelia(publicClassApi.UrlApiDrarelia_Privilege, "api/privilege/privilegebycategory", paramPolicyId);
                    // The raw reply string is turned into a JsonValue, cast back to string and
                    // parsed, so data_docsCat ends up as the parsed JSON tree.
                    JsonValue data_docsCat = Category_Data;
                    data_docsCat = JsonValue.Parse((string)data_docsCat);
                    if (data_docsCat != null)
                    {
                        // Data must exist and not print as an empty string; otherwise
                        // ListCateEve_Data keeps its earlier contents and SetDesign still runs on
                        // it.
                        if (data_docsCat["Data"] != null && data_docsCat["Data"].ToString() != "")
                        {
                            // This JToken parse of the same text serves only as the null check
                            // below; all reading is done through the System.Json tree.
                            var sDataCat = JToken.Parse(data_docsCat["Data"].ToString());
                            if (sDataCat != null)
                            {
                                // The list is replaced, not appended to, so a repeated load never
                                // duplicates groups.
                                ListCateEve_Data = new List<PrivilegeByCategoryEveryCare>();
                                for (int i = 0; i < data_docsCat["Data"]["PrivilegeByCategory"].Count; i++)
                                {
                                    PrivilegeByCategoryEveryCare CatEve_Data = new PrivilegeByCategoryEveryCare();
                                    // Numbers are read through ToString and int.Parse; a null or
                                    // non-numeric value throws and ends the whole load in the
                                    // catch.
                                    CatEve_Data.CategoryEveryCareID = int.Parse(data_docsCat["Data"]["PrivilegeByCategory"][i]["CategoryId"].ToString());
                                    CatEve_Data.CategoryEveryCareName = (string)data_docsCat["Data"]["PrivilegeByCategory"][i]["CategoryName"];
                                    CatEve_Data.CategoryEveryCareIcon = (string)data_docsCat["Data"]["PrivilegeByCategory"][i]["CategoryIcon"];
                                    CatEve_Data.SeqNo = int.Parse(data_docsCat["Data"]["PrivilegeByCategory"][i]["SeqNo"].ToString());
                                    // Index is the position in the reply, not SeqNo; no sorting by
                                    // SeqNo happens here, so groups are drawn in reply order.
                                    CatEve_Data.Index = i;
                                    CatEve_Data.PrivilegeList = new List<PrivilegeDataModel>();
                                    for (int ii = 0; ii < data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"].Count; ii++)
                                    {
                                        PrivilegeDataModel Pri_Data = new PrivilegeDataModel();
                                        // Every card carries its group's name, id and icon, so the
                                        // detail page can be reached from a card alone.
                                        Pri_Data.PrivilegeMenuName = "PrivilegeByCategory";
                                        Pri_Data.MenuName = CatEve_Data.CategoryEveryCareName;
                                        Pri_Data.MenuId = CatEve_Data.CategoryEveryCareID;
                                        Pri_Data.MenuIcon = CatEve_Data.CategoryEveryCareIcon;
                                        Pri_Data.Index = ii;
                                        // NameId comes from the top of Data and is the same on
                                        // every card of the reply.
                                        Pri_Data.NameId = data_docsCat["Data"]["NameId"].ToString();
                                        Pri_Data.PrivilegeID = int.Parse(data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"][ii]["PrivilegeId"].ToString());
                                        Pri_Data.PrivilegeName = (string)data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"][ii]["PrivilegeName"];
                                        // Explicit JsonValue casts need real JSON booleans; a
                                        // string such as "true" would throw here, while IsFullCode
                                        // below goes through bool.Parse and accepts either.
                                        Pri_Data.isHot = (bool)data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"][ii]["IsHot"];
                                        Pri_Data.IsNew = (bool)data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"][ii]["IsNew"];
                                        Pri_Data.seqNo = int.Parse(data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"][ii]["SeqNo"].ToString());
                                        Pri_Data.PrivilegeImage = (string)data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"][ii]["PrivilegeImage"];
                                        // Cards built from the API always start as not favourite.
                                        Pri_Data.FlagFav = false;
                                        Pri_Data.IsFullCode = bool.Parse(data_docsCat["Data"]["PrivilegeByCategory"][i]["PrivilegeList"][ii]["IsFullCode"].ToString());

                                        CatEve_Data.PrivilegeList.Add(Pri_Data);
                                    }
                                    ListCateEve_Data.Add(CatEve_Data);
                                }
                            }
                        }
                    }
                }
                else if (_TabName == "EveryCare")
                {
                    // EveryCare tab: same shape as the Category branch, but the array is
                    // Data.EveryCare and the group fields are EveryCareId, EveryCareName and
                    // EveryCareIcon.
                    string Privilege_Data = await publicClassApi.PostDataApiAsyncDrarelia(publicClassApi.UrlApiDrarelia_Privilege, "api/privilege/everycare", paramPolicyId);
                    JsonValue data_docsPrivilege = Privilege_Data;
                    data_docsPrivilege = JsonValue.Parse((string)data_docsPrivilege);
                    if (data_docsPrivilege != null)
                    {
                        if (data_docsPrivilege["Data"] != null && data_docsPrivilege["Data"].ToString() != "")
                        {
                            var sDataPrivilege = JToken.Parse(data_docsPrivilege["Data"].ToString());
                            if (sDataPrivilege != null)
                            {
                                // Both branches fill the same list type, so SetDesign and the
                                // click handlers treat categories and EveryCare groups alike.
                                ListCateEve_Data = new List<PrivilegeByCategoryEveryCare>();
                                for (int i = 0; i < data_docsPrivilege["Data"]["EveryCare"].Count; i++)
                                {
                                    PrivilegeByCategoryEveryCare Eve_Data = new PrivilegeByCategoryEveryCare();
                                    Eve_Data.CategoryEveryCareID = int.Parse(data_docsPrivilege["Data"]["EveryCare"][i]["EveryCareId"].ToString());
                                    Eve_Data.CategoryEveryCareName = (string)data_docsPrivilege["Data"]["EveryCare"][i]["EveryCareName"];
                                    Eve_Data.CategoryEveryCareIcon = (string)data_docsPrivilege["Data"]["EveryCare"][i]["EveryCareIcon"];
                                    Eve_Data.SeqNo = int.Parse(data_docsPrivilege["Data"]["EveryCare"][i]["SeqNo"].ToString());
                                    Eve_Data.Index = i;
                                    Eve_Data.PrivilegeList = new List<PrivilegeDataModel>();
                                    for (int ii = 0; ii < data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"].Count; ii++)
                                    {
                                        PrivilegeDataModel Pri_Data = new PrivilegeDataModel();
                                        // PrivilegeMenuName records which tab built the card; the
                                        // Category branch sets "PrivilegeByCategory" here instead.
                                        Pri_Data.PrivilegeMenuName = "EveryCare";
                                        Pri_Data.MenuName = Eve_Data.CategoryEveryCareName;
                                        Pri_Data.MenuId = Eve_Data.CategoryEveryCareID;
                                        Pri_Data.MenuIcon = Eve_Data.CategoryEveryCareIcon;
                                        Pri_Data.Index = ii;
                                        Pri_Data.NameId = data_docsPrivilege["Data"]["NameId"].ToString();
                                        Pri_Data.PrivilegeID = int.Parse(data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"][ii]["PrivilegeId"].ToString());
                                        Pri_Data.PrivilegeName = (string)data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"][ii]["PrivilegeName"];
                                        Pri_Data.isHot = (bool)data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"][ii]["IsHot"];
                                        Pri_Data.IsNew = (bool)data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"][ii]["IsNew"];
                                        Pri_Data.seqNo = int.Parse(data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"][ii]["SeqNo"].ToString());
                                        Pri_Data.PrivilegeImage = (string)data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"][ii]["PrivilegeImage"];
                                        Pri_Data.FlagFav = false;
                                        Pri_Data.IsFullCode = bool.Parse(data_docsPrivilege["Data"]["EveryCare"][i]["PrivilegeList"][ii]["IsFullCode"].ToString());

                                        Eve_Data.PrivilegeList.Add(Pri_Data);
                                    }
                                    ListCateEve_Data.Add(Eve_Data);
                                }
                            }
                        }
                    }
                }
                else
                {   
                   
                }

                // Drawing runs only after a load succeeds; the loader stays up until the layout
                // has been built.
                await SetDesign(_TabName);
                await PopupExtension.HideLoading();
            }
            catch (Exception)
            {
                // Hides the loader on failure without any message, so a failed load leaves an
                // empty or stale page.
                await PopupExtension.HideLoading();
            }
        }


        private async Task SetDesign(string _TabName)
        {
            // API tabs draw the icon strip first, then the card area; other tabs skip the strip
            // and draw the flat list.
            if (_TabName == "Category" || _TabName == "EveryCare")
            {
                await DesignGridPrivilegebyCategory(ListCateEve_Data);
                if (_CategoryId != 0)
                {
                    // Where keeps every group with a matching id, so duplicate ids in the reply
                    // would all be drawn.
                    if (ListCateEve_Data != null && ListCateEve_Data.Where(s => s.CategoryEveryCareID == _CategoryId).Any())
                    {
                        List<PrivilegeByCategoryEveryCare> dataPrivilegeCategory = ListCateEve_Data.Where(s => s.CategoryEveryCareID == _CategoryId).ToList();
                        // Example: _CategoryId 7 with groups 3, 7 and 9 in the reply draws only
                        // group 7 in GridShowSub, while the strip above still shows all three
                        // icons.
                        await DisplayPrivilValidate(dataPrivilegeCategory);
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "Privilege NotFound", "OK");
                    }
                }
                else
                {
                    // With _CategoryId 0 every group is drawn one under another; an empty reply
                    // shows the not-found alert.
                    if (ListCateEve_Data != null && ListCateEve_Data.Any())
                    {
                        await DisplayPrivilValidate(ListCateEve_Data);
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "Privilege NotFound", "OK");
                    }
                }
            }
            else
            {
                // Not awaited; DisplayProdValidate is async void and builds its whole layout
                // before its first await, so the grid is filled by the time this returns.
                DisplayProdValidate(_List_PordFav);
            }
        }

        /// <summary>
        /// Attached only to detail pages pushed by FrameCatSelect_Clicked; it reads flag_check from
        /// the shared _ResPri_Data after that page goes away.
        /// </summary>
        private async void PrivilegeDetailV3_page_Disappearing(object sender, EventArgs e)
        {
            if (_ResPri_Data.flag_check)
            {
                flagChange = true;
            }
        }

        /// <summary>
        /// Draws the given groups into GridShowSub: each group takes two rows of an outer grid, a
        /// 40-unit header with icon and name and an Auto row with a two-column card grid on phones
        /// or a three-column one on tablets.
        /// </summary>
        private async Task DisplayPrivilValidate(List<PrivilegeByCategoryEveryCare> List_Cat)
        {
            int i = 0;

            // Clearing columns, rows and children first lets an icon tap replace the previous
            // group view rather than add to it.
            GridShowSub.ColumnDefinitions.Clear();
            GridShowSub.RowDefinitions.Clear();
            GridShowSub.Children.Clear();

            Grid Grid_CategoryPrivilege = new Grid();            
            Grid_CategoryPrivilege.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            foreach (var item in List_Cat)
            {
                // Two rows per group, matched by i stepping by 2 below: with three groups the
                // headers go to rows 0, 2 and 4 and the card grids to rows 1, 3 and 5.
                Grid_CategoryPrivilege.RowDefinitions.Add(new RowDefinition { Height = 40 });
                Grid_CategoryPrivilege.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                StackLayout StackCategoryTitle = DisplayPrivilDesignHeader(item);

                Grid Grid_PrivilegeItem = new Grid
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    RowSpacing = 10,
                    ColumnSpacing = 10
                };
                Grid_PrivilegeItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Grid_PrivilegeItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // The third column exists only on tablets, which matches the divisor of 3 that
                // PrivilDesign uses for column placement.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    Grid_PrivilegeItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }

                int countItem = 0;
                foreach (PrivilegeDataModel item_product in item.PrivilegeList)
                {
                    // A new Auto row starts at each multiple of the column count; example on a
                    // phone with 5 cards: rows are added at cards 0, 2 and 4, giving 3 rows with
                    // the last one half full. On idioms that are neither phone nor tablet no rows
                    // are added.
                    if (Device.Idiom == TargetIdiom.Phone && countItem % 2 == 0)
                    {
                        Grid_PrivilegeItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet && countItem % 3 == 0)
                    {
                        Grid_PrivilegeItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    }
                    // PrivilDesign sets the card's own row and column from countItem, so
                    // Children.Add needs no position here.
                    Grid_PrivilegeItem.Children.Add(PrivilDesign(item_product, countItem));
                    countItem++;
                }

                // Header and cards are each wrapped in a plain Grid before going into rows i and i
                // + 1.
                Grid_CategoryPrivilege.Children.Add(new Grid { Children = { StackCategoryTitle } }, 0, i);
                Grid_CategoryPrivilege.Children.Add(new Grid { Children = { Grid_PrivilegeItem } }, 0, i + 1);
                GridShowSub.Children.Add(Grid_CategoryPrivilege);
                i += 2;
            }
        }

        /// <summary>
        /// Builds the row header for one group: a 15 by 15 icon loaded from CategoryEveryCareIcon
        /// next to the bold group name.
        /// </summary>
        private StackLayout DisplayPrivilDesignHeader(PrivilegeByCategoryEveryCare Data)
        {
            double screenWidth  = double.Parse(WidthDevice.MyProperty);

            StackLayout oStackLayout = new StackLayout { 
                Padding = new Thickness(0, 0, 0, 0), 
                Orientation = StackOrientation.Horizontal, 
                Spacing = 10 
            };

            CachedImage Icon = new CachedImage { 
                Source = ImageSource.FromUri(new Uri(Data.CategoryEveryCareIcon)),
                HeightRequest = 15,
                WidthRequest = 15,
                Margin = new Thickness(0, 0, 0, 0) 
            };

            Label Label_Title = new Label
            {
                Text = Data.CategoryEveryCareName,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#52C2F3"),
                StyleId = Data.CategoryEveryCareID.ToString()
            };

            oStackLayout.Children.Add(Icon);
            oStackLayout.Children.Add(Label_Title);

            return oStackLayout;
        }

        /// <summary>
        /// Fills GridMainMenu with one horizontal row of group icons in list order; each icon, when
        /// tapped, redraws GridShowSub for its group only.
        /// </summary>
        public async Task DesignGridPrivilegebyCategory(List<PrivilegeByCategoryEveryCare> ListCat)
        {
            // Column and row definitions are reset to a single star column and a single Auto row
            // before the new strip is added.
            GridMainMenu.ColumnDefinitions.Clear();
            GridMainMenu.RowDefinitions.Clear();
            GridMainMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            GridMainMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            stackLayout_menu = new StackLayout { 
                Padding = new Thickness(0, 0, 0, 0), 
                Orientation = StackOrientation.Horizontal, 
                Spacing = 15, 
                Margin = new Thickness(10, 10, 10, 0) 
            };
            int j = 0;
            foreach (var item in ListCat)
            {
                stackLayout_menu.Children.Add(PrivilCategoryDesign(item, ListCat, j));
                j++;
            }
            GridMainMenu.Children.Add(stackLayout_menu);
        }


        /// <summary>
        /// Builds one card for a grouped privilege: the image in a rounded bordered frame, an
        /// optional full-code overlay, a New or Hot badge, and a tap that opens the detail page
        /// with the shared _ResPri_Data.
        /// </summary>
        private StackLayout PrivilDesign(PrivilegeDataModel Data, int Index)
        {
            double screenWidth  = double.Parse(WidthDevice.MyProperty);

            StackLayout oStackLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 0) };

            Grid oGrid = new Grid { Padding = new Thickness(0, 0, 0, 0) };

            // Badge container; the top margin of -10 lifts it above the card's top edge, and End
            // alignment keeps it at the right.
            GridRadius ImageNew = new GridRadius
            {
                WidthRequest = 50,
                HeightRequest = 20,
                BorderWidth = 2,
                BorderColor = Color.White,
                RoundedCornerRadius = 15,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, -10, 8, 0)
            };

            Label Label_New = new Label
            {
                Text = "New",
                Style = (Style)Application.Current.Resources["labelStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#055eac"),
                BackgroundColor = Color.FromHex("#52C2F3"),
            };

            Label Label_Hot = new Label
            {
                Text = "Hot",
                Style = (Style)Application.Current.Resources["labelStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#f2f2f2"),
                BackgroundColor = Color.OrangeRed,
            };

            GridRadius oStackLayout_ImgGrid = new GridRadius
            {
                BorderWidth = 2,
                BorderColor = Color.FromHex("#52C2F3"),
                RoundedCornerRadius = 15,
                   Margin = new Thickness(0, 0, 0, 0)
               };


            // Square image sized to half the screen width minus 15 on phones; example with screen
            // width 375: 375 / 2 - 15 = 172.5. Aspect fit keeps the whole picture inside that
            // square.
            CachedImage Image = new CachedImage {                
                Source = ImageSource.FromUri(new Uri(Data.PrivilegeImage)), 
                HeightRequest = screenWidth / 2 - 15, 
                WidthRequest = screenWidth / 2 - 15, 
                Aspect = Aspect.AspectFit, 
                Margin = new Thickness(0, 0, 0, 0) 
            };
            if(Device.Idiom == TargetIdiom.Tablet) {
                // Tablets use a third of the width to match three columns; example with width 768:
                // 768 / 3 - 15 = 241.
                Image.WidthRequest = screenWidth / 3 - 15;
                Image.HeightRequest = screenWidth / 3 - 15;
            }

            oStackLayout_ImgGrid.Children.Add(Image);
            // Full-code cards get a local badge image of the same size, placed at row 0, column 0
            // so it lies over the privilege image.
            if (Data.IsFullCode)
            {
                CachedImage IsFullCode = new CachedImage
                {
                    Source =  "code_gone_badge_t.png" ,
                    HeightRequest = screenWidth / 2 - 15,
                    WidthRequest = screenWidth / 2 - 15,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    IsFullCode.WidthRequest = screenWidth / 3 - 15;
                    IsFullCode.HeightRequest = screenWidth / 3 - 15;
                }
                Grid.SetColumn(IsFullCode, 0);
                Grid.SetRow(IsFullCode, 0);
                oStackLayout_ImgGrid.Children.Add(IsFullCode);
            }

            oGrid.Children.Add(new Grid { Children = { oStackLayout_ImgGrid } }, 0, 0);
            // IsNew wins over isHot, so a card flagged both shows only New; neither flag means no
            // badge.
            if (Data.IsNew)
            {
                ImageNew.Children.Add(Label_New);
                oGrid.Children.Add(new Grid { Children = { ImageNew } }, 0, 0);
            }
            else if (Data.isHot)
            {
                ImageNew.Children.Add(Label_Hot);
                oGrid.Children.Add(new Grid { Children = { ImageNew } }, 0, 0);
            }

            // index is the column count, 3 on tablets and 2 elsewhere, matching the column
            // definitions built by the caller.
            int index = 0;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                index = 3;
            }
            else
            {
                index = 2;
            }
            // Index - index * (Index / index) is the remainder Index % index; example on a phone,
            // Index 5: column 5 - 2 * 2 = 1, row 5 / 2 = 2. On a tablet Index 5 gives column 2,
            // row 1.
            Grid.SetColumn(oStackLayout, Index - index * (Index / index));
            Grid.SetRow(oStackLayout, Index / index);

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The lambda captures this card's Data, so each card opens its own privilege.
            tapGestureRecognizer.Tapped += (s, e) => FrameCatSelect_Clicked(Data);
            oStackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            oStackLayout.Children.Add(oGrid);
            return oStackLayout;
        }
        /// <summary>
        /// Builds one strip item, one fifth of the screen wide, with a 55 by 55 icon over the group
        /// name; list and index are accepted but not read here.
        /// </summary>
        public StackLayout PrivilCategoryDesign(PrivilegeByCategoryEveryCare Cat_Data, List<PrivilegeByCategoryEveryCare> List_Cat, int index)
        {
            double screenWidth  = double.Parse(WidthDevice.MyProperty);

            // Example with screen width 375: each item asks for 75 units, so five fit across
            // before the strip runs past the edge.
            StackLayout oStackLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 0), Orientation = StackOrientation.Vertical, WidthRequest = screenWidth / 5 };

            CachedImage Icon = new CachedImage { Source = ImageSource.FromUri(new Uri(Cat_Data.CategoryEveryCareIcon)),
                HeightRequest = 55,
                WidthRequest = 55,
                Margin = new Thickness(0, 0, 0, 0) };


            // Names with '&' are split over two labels so that the line breaks right after the
            // ampersand.
            if (!Cat_Data.CategoryEveryCareName.Contains('&'))
            {
                Label Label_Title = new Label
                {
                    Text = Cat_Data.CategoryEveryCareName,
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Cat_Data.CategoryEveryCareID.ToString()
                };
                oStackLayout.Children.Add(Icon);
                oStackLayout.Children.Add(Label_Title);
            }
            else
            {
                Label Label_Title1 = new Label
                {
                    Text = Cat_Data.CategoryEveryCareName.Split('&')[0] + "&",
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Cat_Data.CategoryEveryCareID.ToString()
                };

                Label Label_Title2 = new Label
                {
                    Text = Cat_Data.CategoryEveryCareName.Split('&')[1],
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(0, -15, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Cat_Data.CategoryEveryCareID.ToString()
                };

                oStackLayout.Children.Add(Icon);
                oStackLayout.Children.Add(Label_Title1);
                oStackLayout.Children.Add(Label_Title2);
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The returned Task is discarded by the lambda, so errors from the redraw are not
            // observed here.
            tapGestureRecognizer.Tapped += (s, e) => CategoryIconSelect_Clicked(Cat_Data.CategoryEveryCareID);
            oStackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            return oStackLayout;
        }

        /// <summary>
        /// Copies the tapped card's fields into the shared _ResPri_Data and pushes the detail page
        /// with both objects, hooking Disappearing so flag_check can be read once that page goes
        /// away.
        /// </summary>
        private async void FrameCatSelect_Clicked(PrivilegeDataModel Data)
        {
            if (FlagClick)
            {
                FlagClick = false;
                _ResPri_Data.PrivilegeMenuName = Data.PrivilegeMenuName;
                _ResPri_Data.MenuId = Data.MenuId;
                _ResPri_Data.MenuName = Data.MenuName;
                _ResPri_Data.Index = Data.Index;
                _ResPri_Data.PrivilegeID = Data.PrivilegeID;
                _ResPri_Data.PrivilegeName = Data.PrivilegeName;
                _ResPri_Data.PrivilegeName_Show = Data.PrivilegeName_Show;
                _ResPri_Data.PrivilegeImage = Data.PrivilegeImage;
                _ResPri_Data.isHot = Data.isHot;
                _ResPri_Data.NameId = Data.NameId;
                _ResPri_Data.IsNew = Data.IsNew;
                _ResPri_Data.seqNo = Data.seqNo;
                _ResPri_Data.FlagFav = Data.FlagFav;
                _ResPri_Data.flag_check = Data.flag_check;
                PrivilegeDetailV3 PrivilegeDetailV3_page = new PrivilegeDetailV3(Data, _ResPri_Data);
                PrivilegeDetailV3_page.Disappearing += PrivilegeDetailV3_page_Disappearing;
                // FlagClick comes back to true only after the push finishes; if PushAsync throws,
                // it stays false and later card taps do nothing.
                await Navigation.PushAsync(PrivilegeDetailV3_page);
                FlagClick = true;
            }
        }



        /// <summary>
        /// Draws the caller's flat list into GridShowSub as one grid, two columns on phones and
        /// three on tablets, with rows added the same way as in DisplayPrivilValidate.
        /// </summary>
        private async void DisplayProdValidate(List<PrivilegeDataModel> List_Prod)
        {
            int i = 0;
            int item_index = 0;

            // Clearing GridShowSub first lets this replace whatever was drawn there before.
            GridShowSub.ColumnDefinitions.Clear();
            GridShowSub.RowDefinitions.Clear();
            GridShowSub.Children.Clear();

            Grid Grid_ItemPrivilege = new Grid();            
            Grid_ItemPrivilege.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid_ItemPrivilege.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            StackLayout stackLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 0) , Spacing = 10};

            Grid Grid_Data = new Grid { ColumnSpacing = 10, RowSpacing = 10 };
            Grid_Data.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid_Data.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            if (Device.Idiom == TargetIdiom.Tablet)
                Grid_Data.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            foreach (PrivilegeDataModel item_product in List_Prod)
            {
                // Example on a tablet with 7 items: rows are added at items 0, 3 and 6, giving 3
                // rows with one card in the last.
                if (Device.Idiom == TargetIdiom.Phone && i % 2 == 0)
                {
                    Grid_Data.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                }
                else if (Device.Idiom == TargetIdiom.Tablet && i % 3 == 0)
                {
                    Grid_Data.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                }
                // PrivilegeDesign places each card by i, so list order fills the grid row by row
                // from the left.
                Grid_Data.Children.Add(PrivilegeDesign(item_product, i));
                i++;
            }

            Grid_ItemPrivilege.Children.Add(new Grid { Children = { Grid_Data } }, 0, 0);
            GridShowSub.Children.Add(Grid_ItemPrivilege);
        }

        /// <summary>
        /// Builds the same card as PrivilDesign for the flat list, but the tap goes to
        /// FrameSelect_Clicked and the recognizer sits on the inner grid rather than the outer
        /// stack.
        /// </summary>
        private StackLayout PrivilegeDesign(PrivilegeDataModel Data, int Index)
        {
            double screenWidth = double.Parse(WidthDevice.MyProperty);
            // The image sizes below are computed again from screenWidth rather than taken from
            // giveItem.
            double giveItem = screenWidth / 2;

            StackLayout oStackLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 0) };

            Grid oGrid = new Grid { Padding = new Thickness(0, 0, 0, 0) };

            GridRadius ImageNew = new GridRadius
            {
                WidthRequest = 50,
                HeightRequest = 20,
                BorderWidth = 2,
                BorderColor = Color.White,
                RoundedCornerRadius = 15,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, -10, 8, 0)
            };

            Label Label_New = new Label
            {
                Text = "New",
                Style = (Style)Application.Current.Resources["labelStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#055eac"),
                BackgroundColor = Color.FromHex("#52C2F3"),
            };

            Label Label_Hot = new Label
            {
                Text = "Hot",
                Style = (Style)Application.Current.Resources["labelStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#f2f2f2"),
                BackgroundColor = Color.OrangeRed,
            };

            GridRadius oStackLayout_ImgGrid = new GridRadius
            {
                BorderWidth = 2,
                BorderColor = Color.FromHex("#52C2F3"),
                RoundedCornerRadius = 15,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // Phone size is half the screen width minus 15 and the tablet size below is a third
            // minus 15, as in PrivilDesign.
            CachedImage Image = new CachedImage { 
                Source = ImageSource.FromUri(new Uri(Data.PrivilegeImage)), 
                HeightRequest = screenWidth / 2 - 15, 
                WidthRequest = screenWidth / 2 - 15, 
                Aspect = Aspect.AspectFit, 
                Margin = new Thickness(0, 0, 0, 0) 
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Image.WidthRequest = screenWidth / 3 - 15;
                Image.HeightRequest = screenWidth / 3 - 15;
            }

            oStackLayout_ImgGrid.Children.Add(Image);
            // The full-code badge is a local image of the same size as the picture, stacked at row
            // 0, column 0 of the frame.
            if (Data.IsFullCode)
            {
                CachedImage IsFullCode = new CachedImage
                {
                    Source = "code_gone_badge_t.png",
                    HeightRequest = screenWidth / 2 - 15,
                    WidthRequest = screenWidth / 2 - 15,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    IsFullCode.WidthRequest = screenWidth / 3 - 15;
                    IsFullCode.HeightRequest = screenWidth / 3 - 15;
                }
                Grid.SetColumn(IsFullCode, 0);
                Grid.SetRow(IsFullCode, 0);
                oStackLayout_ImgGrid.Children.Add(IsFullCode);
            }

            oGrid.Children.Add(new Grid { Children = { oStackLayout_ImgGrid } }, 0, 0);
            // As in PrivilDesign, New is chosen before Hot and at most one badge shows.
            if (Data.IsNew)
            {
                ImageNew.Children.Add(Label_New);
                oGrid.Children.Add(new Grid { Children = { ImageNew } }, 0, 0);
            }
            else if (Data.isHot)
            {
                ImageNew.Children.Add(Label_Hot);
                oGrid.Children.Add(new Grid { Children = { ImageNew } }, 0, 0);
            }

            int index = 0;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                index = 3;
            }
            else
            {
                index = 2;
            }
            // Same remainder placement as PrivilDesign: column is Index % columns and row is Index
            // / columns.
            Grid.SetColumn(oStackLayout, Index - index * (Index / index));
            Grid.SetRow(oStackLayout, Index / index);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => FrameSelect_Clicked(Data);
            // Attached to oGrid, so only the image-and-badge area responds to taps.
            oGrid.GestureRecognizers.Add(tapGestureRecognizer);

            oStackLayout.Children.Add(oGrid);
            return oStackLayout;
        }

        /// <summary>
        /// Pushes the detail page with the card alone and no animation; no shared object or
        /// Disappearing handler is used on this path.
        /// </summary>
        private async void FrameSelect_Clicked(PrivilegeDataModel Data)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // FlagClick is reset only after the push finishes, blocking double pushes; an
                // exception from the push leaves it false.
                await Navigation.PushAsync(new PrivilegeDetailV3(Data), false);
                FlagClick = true;
            }
        }

        /// <summary>
        /// Redraws GridShowSub with only the tapped group, taken from the data already loaded, with
        /// no new request.
        /// </summary>
        private async Task CategoryIconSelect_Clicked(int CategoryId)
        {
            // The check and the filter below run the same Where, so an id missing from the current
            // list shows the alert instead of an empty grid.
            if (ListCateEve_Data != null && ListCateEve_Data.Where(s => s.CategoryEveryCareID == CategoryId).Any())
            {
                await DisplayPrivilValidate(ListCateEve_Data.Where(s => s.CategoryEveryCareID == CategoryId).ToList());
            }
            else
            {
                await DisplayAlert("แจ้งเตือน", "Privilege Not Found", "OK");
            }
        }
    }
}
