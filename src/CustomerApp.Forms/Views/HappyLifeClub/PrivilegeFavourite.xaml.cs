/*
 * Shows the signed-in user's favourite privileges as a grid of cards, and lets the user
 * unfavourite or refavourite each one or open its details. RefreshData fetches the full privilege
 * list and the user's favourite ids, keeps the matches, sorts them by title under Thai culture
 * rules, and passes them to DisplayPrivilDesign, which lays out one card per item through
 * PrivilDesign. Each card's Index is both its sorted position and its slot in MainGrid.Children,
 * so FavSelect_Clicked and the detail page's Disappearing handler can swap a single card in place
 * with RemoveAt and Insert. The caller's list in _ListResponse_Data is shared with each detail
 * page and edited when a favourite is toggled.
 */
using System;
using System.Collections.Generic;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

using FFImageLoading.Forms;
using System.Net.Http;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Json;
using CustomerApp.Utilitys;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using System.Linq;

namespace CustomerApp.Views.HappyLifeClub
{

    public partial class PrivilegeFavourite : ContentPage
    {

        /// <summary>
        /// Unsorted favourites collected by RefreshData, in the order they appear in the full
        /// privilege list; rebuilt on each refresh.
        /// </summary>
        List<PrivilegeModel> _ListData = new List<PrivilegeModel>();
        /// <summary>
        /// Favourites after the Thai-culture title sort; this order sets each card's Index and its
        /// place in the grid.
        /// </summary>
        List<PrivilegeModel> Sorting_Data = new List<PrivilegeModel>();
        List<PrivilegeModel> ListData_temp = new List<PrivilegeModel>();
        /// <summary>
        /// List handed in by the caller, passed on to each opened detail page and edited in place
        /// by FavSelect_Clicked, so every holder of this list sees the same additions and removals.
        /// </summary>
        List<PrivilegeModel> _ListResponse_Data = new List<PrivilegeModel>();
        /// <summary>
        /// Copy of the card most recently opened: FrameSelect_Clicked fills it, the detail page
        /// receives it, and the Disappearing handler reads its flag_check and Index before
        /// replacing it with a fresh model.
        /// </summary>
        PrivilegeModel Response_Data = new PrivilegeModel();

        /// <summary>
        /// Guard that stops a second tap from pushing another detail page while one is being
        /// pushed; it is set back to true when PushAsync completes.
        /// </summary>
        bool FlagClick = true;


        /// <summary>
        /// Category passed to the constructor; -1 selects the branch that reads only the full list,
        /// and any other value also requests that category's list.
        /// </summary>
        int _Type;

        /// <summary>
        /// Builds the page without data: RefreshData is not called here, so MainGrid gets no cards.
        /// </summary>
        public PrivilegeFavourite()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "PrivilegeFavourite", this, true, false, true);

            SetBinding();
        }

        /// <summary>
        /// Main entry point: stores the caller's list and category, then starts the load.
        /// SetBinding and RefreshData are async void, so the constructor returns before either
        /// finishes, and RefreshData starts as soon as SetBinding reaches its first await.
        /// </summary>
        public PrivilegeFavourite(List<PrivilegeModel> ListResponse_Data, int Type)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "PrivilegeFavourite", this, true, false, true);
            _ListResponse_Data = ListResponse_Data;
            _Type = Type;
            SetBinding();
            RefreshData(_Type);
        }

        /// <summary>
        /// Runs on every appearance, including the return from a detail page; with no connection an
        /// offline popup is pushed over the page, and nothing is reloaded.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, new PopUpInternetPage(), true);
            }
        }

        /// <summary>
        /// Builds a two-column header in code: an Auto-width cell whose tap pops this page, and a
        /// star-width cell with a fixed label. Any exception shows a connection alert and pops the
        /// page, and the loading popup is hidden on every path.
        /// </summary>
        async void SetBinding()
        {
            try
            {
                await PopupExtension.ShowLoading();

                #region Header
                Grid Grid_Header_GridEmagazine = new Grid
                {
                    ColumnDefinitions =
                        {
                            new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                            new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                        },
                    RowDefinitions =
                        {
                           new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                      },
                };

                //side_menu
                StackLayout stk_side_menu = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = Color.FromHex("#CAD400"),
                    BindingContext = new IdStkClick() { ID = "-1" },
                };

                Label lbl_stk_menu = new Label { Text = "ทั้งหมด" };
                lbl_stk_menu.Style = (Style)Application.Current.Resources["labelHeaderStyle"];
                lbl_stk_menu.LineBreakMode = LineBreakMode.WordWrap;
                lbl_stk_menu.Margin = new Thickness(15, 10);
                lbl_stk_menu.VerticalTextAlignment = TextAlignment.Center;
                lbl_stk_menu.HorizontalTextAlignment = TextAlignment.Center;
                lbl_stk_menu.TextColor = Color.FromHex("#004D9D");

                stk_side_menu.Children.Add(lbl_stk_menu);

                var gridGesture_refresh_side_menu = new TapGestureRecognizer();
                gridGesture_refresh_side_menu.Tapped += Tgr_Tapped;
                stk_side_menu.GestureRecognizers.Add(gridGesture_refresh_side_menu);

                //favourite btn
                StackLayout stk_refresh = new StackLayout { 
                    BackgroundColor = Color.FromHex("#00a7e7"), 
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };

                Label lbl_stk_refresh = new Label { Text = "รายการโปรด" };
                lbl_stk_refresh.Style = (Style)Application.Current.Resources["labelHeaderStyle"];
                lbl_stk_refresh.LineBreakMode = LineBreakMode.WordWrap;
                lbl_stk_refresh.Margin = new Thickness(15, 10);
                lbl_stk_refresh.VerticalTextAlignment = TextAlignment.Center;
                lbl_stk_refresh.HorizontalTextAlignment = TextAlignment.Center;
                lbl_stk_refresh.TextColor = Color.FromHex("#FFFFFF");

                stk_refresh.Children.Add(lbl_stk_refresh);

                Grid_Header_GridEmagazine.Children.Add(stk_side_menu, 0, 0);
                Grid_Header_GridEmagazine.Children.Add(stk_refresh, 1, 0);
                #endregion
            }
            catch (Exception ex)
            {
                // Both calls are awaited, so the alert is dismissed before the page is popped.
                await DisplayAlert("แจ้งเตือน", "ไม่สามารถเชื่อมต่อระบบได้\nกรุณาลองใหม่อีกครั้ง", "OK");
                await Navigation.PopAsync();
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// PopAsync is not awaited, so the catch sees only exceptions thrown before it returns its
        /// task.
        /// </summary>
        private void Tgr_Tapped(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Holder set as the BindingContext of the first header cell; SetBinding gives it the ID
        /// "-1".
        /// </summary>
        public class IdStkClick
        {
            public string ID { get; set; }
        }

        public class temp_test
        {
            public string data { get; set; }
        }

        /// <summary>
        /// Loads the favourites and draws them. Both branches do the same work: fetch the full
        /// privilege list, post the user name to the favourite service, keep every full-list entry
        /// whose ID appears among the returned PRIVILEGE_ID values, sort, and display. They differ
        /// only in which field records the full-list position i (Index_temp_All for -1,
        /// Index_temp_Type otherwise) and in the extra category request. If the full list is null
        /// or the user id is empty, nothing is drawn and no alert is shown.
        /// </summary>
        async void RefreshData(int _Type)
        {
            try
            {
                await PopupExtension.ShowLoading();

               // Reset so a repeated call does not append to an earlier result.
               _ListData = new List<PrivilegeModel>();

                if (_Type == -1)
                {
                  
                    // The range 0 to 10000 is built into the path; the reply is a JsonValue array
                    // indexed by i below.
                    JsonValue jsonData_All = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/privileges2/list/0," + 10000);
                  
                    if (jsonData_All != null)
                    {

                        if (UserId.MyProperty != "")
                        {
                            var paramPolicyId = new
                            {
                                IS_USER_NAME = UserId.MyProperty
                            };

                            // The service replies with a JSON string; a null or empty reply falls
                            // through to the generic error alert in the else branch.
                            string json_fav = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataFavouritePrivilegeByNameId/", paramPolicyId);
                            if (json_fav != null && json_fav != "")
                            {


                                _ListData = new List<PrivilegeModel>();
                                JObject jsonDoc = JObject.Parse(json_fav);
                                // "output" is parsed before "status" is checked, so a reply
                                // without "output" throws here and ends in the catch alert
                                // whatever its status.
                                JsonValue Data = JsonValue.Parse(jsonDoc["output"].ToString());
                                // The status is compared as text, so it must serialize exactly as
                                // "True"; any other value shows the service's textError.
                                if (jsonDoc["status"].ToString() == "True")
                                {
                                    JsonValue Data_JsonArray = JsonValue.Parse(Data["Data"].ToString());
                                    // The "Data" array is serialized again as text and
                                    // deserialized into typed favourite records that carry
                                    // PRIVILEGE_ID.
                                    List<PrivilegeResponseModel> obj_favId = JsonConvert.DeserializeObject<List<PrivilegeResponseModel>>(Data_JsonArray.ToString());
                                    int index_temp = 0;
                                    // Nested loop that compares each of the N full-list entries
                                    // with each of the M favourites, N×M checks in total. For
                                    // example, with full-list IDs 7, 9, 12 and favourites 12 and
                                    // 7, the matches are added in full-list order, 7 then 12, with
                                    // Index 0 and 1 and Index_temp_All 0 and 2. A favourite id
                                    // listed twice adds the same Pri object twice.
                                    for (int i = 0; i < jsonData_All.Count; i++)
                                    {
                                        int check_id = 0;
                                        PrivilegeModel Pri = new PrivilegeModel();
                                        foreach (PrivilegeResponseModel item in obj_favId)
                                        {

                                            // The ID is read as text and parsed, so a value that
                                            // is not a valid int throws and sends the whole load
                                            // to the catch alert.
                                            if (int.Parse(jsonData_All[i]["ID"].ToString()) == item.PRIVILEGE_ID)
                                            {
                                                Pri.Index = index_temp;
                                                Pri.PrivilegesId = int.Parse(jsonData_All[i]["ID"].ToString());
                                                Pri.Type = int.Parse(jsonData_All[i]["Type"].ToString());
                                                Pri.Title = publicClassApi.JsonValueToString(jsonData_All[i]["Title"].ToString());
                                                Pri.Flag_Favourite = true;
                                                Pri.Type_temp = _Type;
                                                Pri.Index_temp_All = i;
                                                check_id = int.Parse(jsonData_All[i]["ID"].ToString());

                                                string Url = publicClassApi.JsonValueToString(jsonData_All[i]["Photo"].ToString());


                                                Pri.ImageURL = Url;
                                                _ListData.Add(Pri);
                                                index_temp++;
                                            }
                                        }
                                    }

                                    // Sorts by Title with a case-insensitive comparer for the
                                    // th-TH culture, so Thai titles follow that culture's
                                    // collation instead of raw code-point order. OrderBy is
                                    // stable, so equal titles keep their full-list order.
                                    System.Globalization.CultureInfo thCulture = System.Globalization.CultureInfo.GetCultureInfo("th-TH");
                                    bool ignoreCase = true;
                                    var comp = StringComparer.Create(thCulture, ignoreCase);
                                    Sorting_Data = _ListData.OrderBy(o => o.Title, comp).ToList();
                                    foreach (var itemm in Sorting_Data)
                                    {
                                        // Index is rewritten to the sorted position, which must
                                        // match the card's slot in MainGrid.Children for the
                                        // in-place card swaps. IndexOf returns the first match, so
                                        // each item gets its own position unless the same object
                                        // appears twice.
                                        itemm.Index = Sorting_Data.IndexOf(itemm);
                                        itemm.PrivilegesId = itemm.PrivilegesId;
                                        itemm.Type = itemm.Type;
                                        itemm.Title = itemm.Title;
                                        itemm.Flag_Favourite = itemm.Flag_Favourite;
                                        itemm.ImageURL = itemm.ImageURL;
                                        itemm.Type_temp = _Type;
                                        itemm.Index_temp_All = itemm.Index_temp_All;
                                        itemm.Index_temp_Type = itemm.Index_temp_Type;
                                    }

                                    DisplayPrivilDesign(Sorting_Data);
                                }
                                else
                                {
                                    // textError is shown as sent; a reply without it throws, and
                                    // the catch alert appears instead.
                                    await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                            }
                        }

                    }
                }
                else
                {
                    
                    // The matching below iterates this full list, as in the -1 branch.
                    JsonValue jsonData_All = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/privileges2/list/0," + 10000);
                    JsonValue jsonData_Type = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/privileges2/list/" + _Type.ToString() + "/0," + 999);

                    if (jsonData_All != null)
                    {

                        if (UserId.MyProperty != "")
                        {
                            var paramPolicyId = new
                            {
                                IS_USER_NAME = UserId.MyProperty
                            };

                            string json_fav = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataFavouritePrivilegeByNameId/", paramPolicyId);
                            if (json_fav != null && json_fav != "")
                            {


                                _ListData = new List<PrivilegeModel>();
                                JObject jsonDoc = JObject.Parse(json_fav);
                                JsonValue Data = JsonValue.Parse(jsonDoc["output"].ToString());
                                if (jsonDoc["status"].ToString() == "True")
                                {
                                    JsonValue Data_JsonArray = JsonValue.Parse(Data["Data"].ToString());
                                    List<PrivilegeResponseModel> obj_favId = JsonConvert.DeserializeObject<List<PrivilegeResponseModel>>(Data_JsonArray.ToString());
                                    int index_temp = 0;
                                    for (int i = 0; i < jsonData_All.Count; i++)
                                    {
                                        int check_id = 0;
                                        PrivilegeModel Pri = new PrivilegeModel();
                                        foreach (PrivilegeResponseModel item in obj_favId)
                                        {

                                            if (int.Parse(jsonData_All[i]["ID"].ToString()) == item.PRIVILEGE_ID)
                                            {
                                                Pri.Index = index_temp;
                                                Pri.PrivilegesId = int.Parse(jsonData_All[i]["ID"].ToString());
                                                Pri.Type = int.Parse(jsonData_All[i]["Type"].ToString());
                                                Pri.Title = publicClassApi.JsonValueToString(jsonData_All[i]["Title"].ToString());
                                                Pri.Flag_Favourite = true;
                                                Pri.Type_temp = _Type;
                                                // This branch stores the full-list position in
                                                // Index_temp_Type and does not set Index_temp_All.
                                                Pri.Index_temp_Type = i;
                                                check_id = int.Parse(jsonData_All[i]["ID"].ToString());

                                                string Url = publicClassApi.JsonValueToString(jsonData_All[i]["Photo"].ToString());


                                                Pri.ImageURL = Url;
                                                _ListData.Add(Pri);
                                                index_temp++;
                                            }
                                        }
                                    }

                                    System.Globalization.CultureInfo thCulture = System.Globalization.CultureInfo.GetCultureInfo("th-TH");
                                    bool ignoreCase = true;
                                    var comp = StringComparer.Create(thCulture, ignoreCase);
                                    Sorting_Data = _ListData.OrderBy(o => o.Title, comp).ToList();
                                    foreach (var itemm in Sorting_Data)
                                    {
                                        itemm.Index = Sorting_Data.IndexOf(itemm);
                                        itemm.PrivilegesId = itemm.PrivilegesId;
                                        itemm.Type = itemm.Type;
                                        itemm.Title = itemm.Title;
                                        itemm.Flag_Favourite = itemm.Flag_Favourite;
                                        itemm.ImageURL = itemm.ImageURL;
                                        itemm.Type_temp = _Type;
                                        itemm.Index_temp_All = itemm.Index_temp_All;
                                        itemm.Index_temp_Type = itemm.Index_temp_Type;
                                    }

                                    DisplayPrivilDesign(Sorting_Data);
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

                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure in the network calls, the parsing or the card building ends here
                // with the exception text.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs on every path, so the loading popup shown at the start is always dismissed.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Clears the column and row definitions, then lays out the cards row by row: two star
        /// columns on phones, three on tablets. A new Auto row is added whenever the running
        /// position starts a row, so on a phone five cards add rows at positions 0, 2 and 4, three
        /// rows in all. Cards are added in list order, so each card's child position matches its
        /// Index when MainGrid starts with no children, since Children is not cleared here.
        /// </summary>
        private void DisplayPrivilDesign(List<PrivilegeModel> model)
        {
            int row_main = 0;
            MainGrid.ColumnDefinitions.Clear();
            MainGrid.RowDefinitions.Clear();
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Row definitions below are added only for Phone and Tablet; any other idiom gets two
            // columns and no added rows.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            foreach (var i in model)
            {
                if ((Device.Idiom == TargetIdiom.Phone) && ((row_main % 2) == 0))
                {
                    MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                }
                else if ((Device.Idiom == TargetIdiom.Tablet) && ((row_main % 3) == 0))
                {
                    MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                }

                // PrivilDesign sets the card's own Grid column and row from row_main before it is
                // added.
                MainGrid.Children.Add(PrivilDesign(i, row_main));
                row_main++;


            }

        }

        /// <summary>
        /// Builds one card: a cached image on top and, below it, a grid holding the wrapped title
        /// in a star column and a 25×25 heart in an Auto column. Tapping the heart toggles the
        /// favourite, and tapping elsewhere on the card opens the detail page. Index places the
        /// card at column Index mod 2 on phones (3 on tablets) and row Index divided by that count.
        /// </summary>
        private StackLayout PrivilDesign(PrivilegeModel Data, int Index)
        {
            // WidthDevice.MyProperty must hold a number as text; double.Parse throws otherwise.
            double width_device = double.Parse(WidthDevice.MyProperty);
            StackLayout stk_stk_PriAll = new StackLayout { Padding = new Thickness(0) };

            // new Uri throws for an empty or relative ImageURL. The image height is half the
            // device width minus 30, so a width of 360 gives 150.
            FFImageLoading.Forms.CachedImage img_img_PriAll = new FFImageLoading.Forms.CachedImage
            {
                Source = ImageSource.FromUri(new Uri(Data.ImageURL)),
                HeightRequest = width_device / 2 - 30,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0),
            };

            // The heart reflects Flag_Favourite at build time only; a toggle rebuilds the whole
            // card to change it.
            FFImageLoading.Forms.CachedImage img_star2 = new FFImageLoading.Forms.CachedImage
            {
                Source = (Data.Flag_Favourite ? "heart_T" : "heart_F"),
                HeightRequest = 25,
                WidthRequest = 25,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Start,
            };

            // Tablets fit three columns, so the image height becomes a third of the width minus
            // 40; a width of 900 gives 260.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                img_img_PriAll.HeightRequest = width_device / 3 - 40;
            }


            Grid stk_Data_Card = new Grid
            {
                ColumnSpacing = Device.Idiom == TargetIdiom.Tablet ? 20 : 5,
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        },
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                          },
            };


            Label lbl_stk_PriAll = new Label { Text = Data.Title };
            lbl_stk_PriAll.Style = (Style)Application.Current.Resources["labelHeaderStyle"];
            lbl_stk_PriAll.LineBreakMode = LineBreakMode.WordWrap;
            lbl_stk_PriAll.Margin = new Thickness(0);
            lbl_stk_PriAll.TextColor = Color.FromRgb(0, 77, 157);


            if (Device.Idiom == TargetIdiom.Tablet)
            {
                lbl_stk_PriAll.FontSize = 35;
            }

            Grid grid_Grid_Favourite = new Grid();
            grid_Grid_Favourite.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid_Grid_Favourite.Children.Add(lbl_stk_PriAll);

            Grid grid_star = new Grid();
            grid_star.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid_star.Children.Add(img_star2);


            stk_Data_Card.Children.Add(grid_Grid_Favourite, 0, 0);
            stk_Data_Card.Children.Add(grid_star, 1, 0);


            stk_stk_PriAll.Children.Add(img_img_PriAll);
            stk_stk_PriAll.Children.Add(stk_Data_Card);

            var gridGesture_img_Data = new TapGestureRecognizer();
            // The lambda captures this card's model, so FavSelect_Clicked changes that same
            // object, and the rebuilt card reads it.
            gridGesture_img_Data.Tapped += (s, e) => FavSelect_Clicked(Data);
            img_star2.GestureRecognizers.Add(gridGesture_img_Data);

            int col_row = Device.Idiom == TargetIdiom.Tablet ? 3 : 2;
            // The column is Index minus col_row times (Index / col_row), the remainder of integer
            // division. On a tablet, Index 5 gives column 5 - 3×1 = 2 and row 1.
            Grid.SetColumn(stk_stk_PriAll, Index - col_row * (Index / col_row));
            Grid.SetRow(stk_stk_PriAll, Index / col_row);

            var gridGesture_img_all = new TapGestureRecognizer();
            // This recognizer sits on the outer stack, while the heart's recognizer sits on the
            // image inside it.
            gridGesture_img_all.Tapped += (s, e) => FrameSelect_Clicked(Data);
            stk_stk_PriAll.GestureRecognizers.Add(gridGesture_img_all);


            // Each title's height is held at its measured value through LabelData1_SizeChanged.
            lbl_stk_PriAll.SizeChanged += LabelData1_SizeChanged;

            return stk_stk_PriAll;
        }

        /// <summary>
        /// Copies the rendered height into HeightRequest after each size change, so later layout
        /// passes keep the label at that height.
        /// </summary>
        private void LabelData1_SizeChanged(object sender, EventArgs e)
        {
            Label stack = sender as Label;
            stack.HeightRequest = stack.Height;
        }

        /// <summary>
        /// Opens the detail page for a card. The fields are copied into the shared Response_Data
        /// instead of passing the card's model, so the detail page works on the copy, and the
        /// Disappearing handler redraws the card from it. Each tap subscribes the handler on the
        /// new page instance.
        /// </summary>
        async void FrameSelect_Clicked(PrivilegeModel Data)
        {

            // FlagClick stays false from the first tap until PushAsync completes, so a quick
            // double tap pushes only one page.
            if (FlagClick)
            {
                FlagClick = false;
                // Copying Index lets the Disappearing handler find the card's slot in
                // MainGrid.Children.
                Response_Data.Index = Data.Index;
                Response_Data.PrivilegesId = Data.PrivilegesId;
                Response_Data.PrivilegesType = Data.PrivilegesType;
                Response_Data.Title = Data.Title;
                Response_Data.Type = Data.Type;
                Response_Data.ImageURL = Data.ImageURL;
                Response_Data.Flag_Favourite = Data.Flag_Favourite;
                Response_Data.Index_temp_All = Data.Index_temp_All;
                Response_Data.Index_temp_Type = Data.Index_temp_Type;
                Response_Data.flag_check = Data.flag_check;
                Response_Data.Type_temp = Data.Type_temp;
                PrivilegeDetail2 PrivilegeDetail2_page = new PrivilegeDetail2(Response_Data, _ListResponse_Data);
                PrivilegeDetail2_page.Disappearing += PrivilegeDetail2_page_Disappearing;
                await Navigation.PushAsync(PrivilegeDetail2_page);

                FlagClick = true;
            }



        }

        /// <summary>
        /// Disappearing fires whenever the detail page stops being shown, which in Xamarin.Forms
        /// includes being covered by a further pushed page, not only being popped.
        /// </summary>
        private async void PrivilegeDetail2_page_Disappearing(object sender, EventArgs e)
        {
            var sdfdf = _ListResponse_Data;

            // When flag_check is set on the copy, it is cleared, and the card at the copied Index
            // is rebuilt from the copy's values.
            if (Response_Data.flag_check == true)
            {
                Response_Data.flag_check = false;
                // RemoveAt and Insert at the same Index keep the child order, so the other cards
                // still match their Index.
                MainGrid.Children.RemoveAt(Response_Data.Index);
                MainGrid.Children.Insert(Response_Data.Index, (PrivilDesign(Response_Data, Response_Data.Index)));
            }
            // A fresh model replaces the copy, so a later Disappearing from the same page sees
            // flag_check false and leaves the grid alone; FrameSelect_Clicked fills it again
            // before the next page opens.
            Response_Data = new PrivilegeModel();
        }

        /// <summary>
        /// Toggles a favourite on the server, then applies the result locally. The current
        /// Flag_Favourite chooses the remove or the add endpoint, and both post the privilege id
        /// and the user name. On IsSuccess the flag flips, _ListResponse_Data is updated by id, and
        /// the card is rebuilt in place so the heart changes. A removed favourite stays on screen
        /// with an empty heart until the next refresh.
        /// </summary>
        async void FavSelect_Clicked(PrivilegeModel DataDeatil)

        {
            try
            {
                await PopupExtension.ShowLoading();

                if (DataDeatil.Flag_Favourite == true)
                {
                    var paramPolicyId = new
                    {
                        IS_PRIVILEGE_ID = DataDeatil.PrivilegesId,
                        IS_USER_NAME = UserId.MyProperty
                    };
                    string json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/RemoveFavouritePrivilege/", paramPolicyId);
                    if (json_save != null && json_save != "")
                    {
                        JObject jsonDoc = JObject.Parse(json_save);
                        JsonValue Data = JsonValue.Parse(jsonDoc["output"].ToString());

                        // The IsSuccess value is converted from JsonValue to bool for the test.
                        if (Data["IsSuccess"])
                        {
                            DataDeatil.Flag_Favourite = false;
                            // Looks up by id: a caller-list entry with this id is removed; if
                            // there is none, this model is added.
                            PrivilegeModel temp_check = _ListResponse_Data.Where(w => w.PrivilegesId == DataDeatil.PrivilegesId).FirstOrDefault();
                            if (temp_check != null)
                            {
                                _ListResponse_Data.Remove(temp_check);
                            }
                            else
                            {
                                _ListResponse_Data.Add(DataDeatil);
                            }

                            MainGrid.Children.RemoveAt(DataDeatil.Index);
                            MainGrid.Children.Insert(DataDeatil.Index, (PrivilDesign(DataDeatil, DataDeatil.Index)));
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
                else
                {
                    var paramPolicyId = new
                    {
                        IS_PRIVILEGE_ID = DataDeatil.PrivilegesId,
                        IS_USER_NAME = UserId.MyProperty
                    };

                    string json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/AddFavouritePrivilege/", paramPolicyId);
                    if (json_save != null && json_save != "")
                    {
                        JObject jsonDoc = JObject.Parse(json_save);
                        JsonValue Data = JsonValue.Parse(jsonDoc["output"].ToString());

                        if (Data["IsSuccess"])
                        {
                            DataDeatil.Flag_Favourite = true;
                            // Same lookup as the remove path, but when a match is found Remove is
                            // called with this model, which removes an entry only if the list
                            // holds this object or one equal to it.
                            PrivilegeModel temp_check = _ListResponse_Data.Where(w => w.PrivilegesId == DataDeatil.PrivilegesId).FirstOrDefault();
                            if (temp_check != null)
                            {
                                _ListResponse_Data.Remove(DataDeatil);
                            }
                            else
                            {
                                _ListResponse_Data.Add(DataDeatil);
                            }

                            // Same in-place swap as the remove path; Index must still match the
                            // card's child slot.
                            MainGrid.Children.RemoveAt(DataDeatil.Index);
                            MainGrid.Children.Insert(DataDeatil.Index, (PrivilDesign(DataDeatil, DataDeatil.Index)));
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
                // Errors raised before IsSuccess is read show the exception text and leave
                // Flag_Favourite unchanged.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }


        }


    }
}
