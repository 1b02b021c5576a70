/*
 * Builds the privilege main screen. Each time it appears it checks connectivity and the customer
 * tier, then loads categories, every-care items, product privileges, the user's coupons and
 * favourites from remote endpoints, and draws each set as a row of tappable tiles or cards.
 * SetBinding runs the loads in a fixed order. The favourite pass needs the product list and
 * product row to exist already, because it edits product models and swaps their cards in place.
 * Every layout is sized from the device width that the constructor stores as text in WidthDevice.
 * All tap handlers share the FlagClick guard, and FavSelect_Clicked keeps ListProd_Data,
 * ListFav_Data and their stack rows in step after an add or a remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using System.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using CustomerApp.PublicClass;
using CustomerApp.Views.LogIn;

namespace CustomerApp.Views.HappyLifeClub
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeV3 : ContentPage
    {
        /// <summary>
        /// Screen height in device-independent units, set once in the constructor from the main
        /// display.
        /// </summary>
        double height_screen;

        public PrivilegeV3()
        {
            // Must run first so the XAML-named grids exist before the tab menu is attached to this
            // page and before any loader touches them.
            InitializeComponent();
            // Keeps content inside the iOS safe area; the platform-specific setting has no effect
            // on other platforms.
            On<iOS>().SetUseSafeArea(true);
            // MainControl builds the tab menu model with this page marked as "Privilege"; the
            // boolean flags are passed through as given.
            TabMenuModel = MainControl.SetTierMainMenuPage(TabMenuModel, Navigation, "Privilege", this, true, true, true, true, true);

            // Resolved once here and used by OnAppearing and the tap handlers for screen names and
            // analytics events, so an implementation must be registered with DependencyService
            // before the page is created.
            eventTracker = DependencyService.Get<IEventTracker>();

            DisplayInfo mainDisplay = DeviceDisplay.MainDisplayInfo;
            DisplayOrientation orientation = mainDisplay.Orientation;
            DisplayRotation rotation = mainDisplay.Rotation;
            double width = mainDisplay.Width;
            // Dividing pixels by density gives the device-independent units that Xamarin.Forms
            // sizes use; for example, 1080 px at density 3 gives 360.
            double width_assign = width / mainDisplay.Density;
            double heightPixels = mainDisplay.Height;
            double densityDpi = mainDisplay.Density;
            double height_assign = heightPixels / mainDisplay.Density;
            height_screen = height_assign;
            // Stored as text in a shared holder. Every tile and card builder parses it back with
            // double.Parse, so it must be set before any of them run.
            WidthDevice.MyProperty = width_assign.ToString();
        }

        /// <summary>
        /// Category tiles from the main-menu response, sorted by seqNo before they are drawn.
        /// </summary>
        private List<privilegeByCategory> ListCat_Data = new List<privilegeByCategory>();
        private List<everyCare> ListEve_Data = new List<everyCare>();
        /// <summary>
        /// Product privileges in server order. Each item's position here equals the position of its
        /// card in stackLayout_PRD, and the favourite code relies on this when it replaces cards by
        /// index.
        /// </summary>
        private List<PrivilegeDataModel> ListProd_Data = new List<PrivilegeDataModel>();
        /// <summary>
        /// Coupons from the coupon endpoint; the whole list is also handed to the coupon see-all
        /// page.
        /// </summary>
        private List<PrivilegeDataModel> ListMyCoupon_Data = new List<PrivilegeDataModel>();
        /// <summary>
        /// Favourites shown in the favourite row. Items can be the same objects as in
        /// ListProd_Data, so an edit to one shows in the other.
        /// </summary>
        private List<PrivilegeDataModel> ListFav_Data = new List<PrivilegeDataModel>();
        /// <summary>
        /// Holds the list passed to the detail page on the most recent privilege tap.
        /// </summary>
        private List<PrivilegeDataModel> ListResponse_Data = new List<PrivilegeDataModel>();
        /// <summary>
        /// A single instance reused for every detail-page navigation; PrivilegeSelect_Clicked
        /// overwrites its fields each time instead of creating a new model.
        /// </summary>
        private PrivilegeDataModel Response_Data = new PrivilegeDataModel();
        /// <summary>
        /// Horizontal rows that hold the product, coupon and favourite cards. DesignGridPrivilege
        /// replaces these with new instances on each rebuild, and the favourite handlers edit their
        /// Children by position.
        /// </summary>
        private StackLayout stackLayout_PRD = new StackLayout();
        private StackLayout stackLayout_COUPON = new StackLayout();
        private StackLayout stackLayout_Fav = new StackLayout();
        /// <summary>
        /// Re-entry guard shared by all tap handlers. Each handler sets it to false before awaiting
        /// and back to true afterwards, so taps that arrive in between are ignored.
        /// </summary>
        private bool FlagClick = true;

        private IEventTracker eventTracker;
        /// <summary>
        /// Runs every time the page becomes visible, so returning from a pushed page reloads
        /// everything. When offline it shows the internet popup and loads nothing. Otherwise it
        /// refreshes the customer tier first; a positive TierLevel starts SetBinding, and zero or
        /// less shows an alert and returns to the root page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                eventTracker.SetScreenName("privilege");
                if (!publicClassApi.CheckConnect())
                {
                    await Navigation.PushPopupAsync(new PopUpInternetPage());
                }
                else
                {
                    await Utility.GetDataCustomerTier(true);
                    if (TierLevel.MyProperty > 0)
                    {
                        // Started without await. SetBinding catches its own exceptions, so a
                        // failure there surfaces through its own alert, not through the catch
                        // below.
                        SetBinding();
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "สิทธิพิเศษไม่ตรงตามเงื่อนไขที่กำหนด", "OK");
                        await Navigation.PopToRootAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the connectivity check, the tier fetch or navigation end up here,
                // and the exception message is shown as it is.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Loads every section in order: the main menu (categories, every-care, products), then
        /// coupons, then favourites. Products must be drawn before favourites, because the
        /// favourite pass looks items up in ListProd_Data and replaces their cards in
        /// stackLayout_PRD at their Index. Any exception hides the loading popup, shows a
        /// connection alert and pops this page.
        /// </summary>
        private async Task SetBinding()
        {

            // Queued on the main thread and not awaited, so the API call below starts without
            // waiting for the popup to appear.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopupExtension.ShowLoading();
            });

            try
            {
                // CALL API
                var nameid = PublicClass.UserId.MyProperty;
                var paramPolicyId = new
                {
                    UserId = nameid,
                };
                // Posts the user id to the main-menu endpoint. The response carries the
                // Data.PrivilegeByCategory, Data.EveryCare and Data.PrivilegeByProduct arrays that
                // are read below.
                var response = await publicClassApi.PostDataApiAsyncEddy(publicClassApi.UrlApiEddy_Privilege, "api/privilege/mainmenu", paramPolicyId);
                JsonValue json_data_main = (JsonValue)response;

                // JsonValue.Parse turns the response text into an indexable tree; a response that
                // is not valid JSON throws and ends in the catch.
                json_data_main = JsonValue.Parse(json_data_main);

                if (json_data_main != null)
                {
                    ListCat_Data = new List<privilegeByCategory>();
                    // Each category id and seqNo is read as text and parsed with int.Parse, so a
                    // missing or non-numeric value throws and aborts the whole load.
                    for (int i = 0; i < json_data_main["Data"]["PrivilegeByCategory"].Count; i++)
                    {
                        privilegeByCategory Cat_Data = new privilegeByCategory();
                        Cat_Data.categoryID = int.Parse(json_data_main["Data"]["PrivilegeByCategory"][i]["CategoryId"].ToString());
                        Cat_Data.categoryName = (string)json_data_main["Data"]["PrivilegeByCategory"][i]["CategoryName"];
                        Cat_Data.categoryIcon = (string)json_data_main["Data"]["PrivilegeByCategory"][i]["CategoryIcon"];
                        Cat_Data.seqNo = int.Parse(json_data_main["Data"]["PrivilegeByCategory"][i]["SeqNo"].ToString());
                        ListCat_Data.Add(Cat_Data);
                    }
                    // Sorting by seqNo sets the display order; for example, seqNo values 3, 1, 2
                    // come out as 1, 2, 3. Each tile's index is its position after sorting.
                    ListCat_Data = ListCat_Data.OrderBy(t => t.seqNo).ToList();
                    DesignGridPrivilegebyCategory(ListCat_Data);

                    ListEve_Data = new List<everyCare>();
                    for (int i = 0; i < json_data_main["Data"]["EveryCare"].Count; i++)
                    {
                        everyCare Eve_Data = new everyCare();
                        Eve_Data.everyCareID = int.Parse(json_data_main["Data"]["EveryCare"][i]["EveryCareId"].ToString());
                        Eve_Data.everyCareName = (string)json_data_main["Data"]["EveryCare"][i]["EveryCareName"];
                        Eve_Data.everyCareIcon = (string)json_data_main["Data"]["EveryCare"][i]["EveryCareIcon"];
                        Eve_Data.seqNo = int.Parse(json_data_main["Data"]["EveryCare"][i]["SeqNo"].ToString());
                        ListEve_Data.Add(Eve_Data);
                    }
                    // Every-care items get the same seqNo ordering as categories before their
                    // tiles are drawn.
                    ListEve_Data = ListEve_Data.OrderBy(t => t.seqNo).ToList();
                    DesignGridEveryCare(ListEve_Data);

                    // Clears the product grid so that a reload does not leave the previous row
                    // next to the one DesignGridPrivilege adds.
                    GridPrivilegeByProduct.Children.Clear();
                    ListProd_Data = new List<PrivilegeDataModel>();
                    // Products keep server order and are not sorted, so Index equals both the list
                    // position and the card's position in stackLayout_PRD.
                    for (int i = 0; i < json_data_main["Data"]["PrivilegeByProduct"].Count; i++)
                    {
                        PrivilegeDataModel Prod_Data = new PrivilegeDataModel();
                        Prod_Data.PrivilegeMenuName = "PrivilegeByProduct";
                        // Product entries start with no MenuId and an empty MenuName; the
                        // favourite pass may later set MenuId from the favourite's category.
                        Prod_Data.MenuId = null;
                        Prod_Data.MenuName = "";
                        // Index is the card's position in the product row; the favourite pass uses
                        // it to find the card it replaces.
                        Prod_Data.Index = i;
                        Prod_Data.FlagFav = false;
                        Prod_Data.NameId = nameid;
                        Prod_Data.PrivilegeID = int.Parse(json_data_main["Data"]["PrivilegeByProduct"][i]["PrivilegeId"].ToString());
                        Prod_Data.PrivilegeName = (string)json_data_main["Data"]["PrivilegeByProduct"][i]["PrivilegeName"];
                        // Names longer than 12 characters are cut to 12 and followed by an
                        // ellipsis; for example, "Health Checkup Package" becomes "Health
                        // Check...".
                        Prod_Data.PrivilegeName_Show = Prod_Data.PrivilegeName.Length > 12 ? Prod_Data.PrivilegeName.Substring(0, 12) + "..." : Prod_Data.PrivilegeName;
                        // IsHot and IsNew use direct casts, so a non-boolean value throws.
                        // IsFullCode below uses TryParse and falls back to false instead.
                        Prod_Data.isHot = (bool)json_data_main["Data"]["PrivilegeByProduct"][i]["IsHot"];
                        Prod_Data.IsNew = (bool)json_data_main["Data"]["PrivilegeByProduct"][i]["IsNew"];
                        bool _isFullCode = false;
                        bool.TryParse(json_data_main["Data"]["PrivilegeByProduct"][i]["IsFullCode"].ToString(), out _isFullCode);
                        Prod_Data.IsFullCode = _isFullCode;
                        // seqNo is parsed and kept on the model, but products are drawn in list
                        // order.
                        Prod_Data.seqNo = int.Parse(json_data_main["Data"]["PrivilegeByProduct"][i]["SeqNo"].ToString());
                        Prod_Data.PrivilegeImage = (string)json_data_main["Data"]["PrivilegeByProduct"][i]["PrivilegeImage"];
                        ListProd_Data.Add(Prod_Data);
                    }

                    DesignGridPrivilege(ListProd_Data, "PrivilegeByProduct");

                    // The coupon grid is cleared before the call, so a coupon response without
                    // data leaves the coupon area empty.
                    if (GridMyCoupon.Children != null) GridMyCoupon.Children.Clear();
                    // Sends the user id with CodeStatusId = 1 and Take = 4 as given. The coupons
                    // come back nested one level deeper, under Data.Data.MyCoupon.
                    var responseMyCoupon = await publicClassApi.PostDataApiAsyncEddy(publicClassApi.UrlApiEddy_Privilege, "api/privilege/mycoupon", new { UserId = PublicClass.UserId.MyProperty, CodeStatusId = 1, Take = 4 });
                    JsonValue jsonDocs_MyCoupon = (JsonValue)responseMyCoupon;

                    JsonValue jsonDoc_MyCoupon = JsonValue.Parse(jsonDocs_MyCoupon);
                    if (jsonDoc_MyCoupon != null)
                    {
                        ListMyCoupon_Data = new List<PrivilegeDataModel>();
                        // Each level is checked for null and empty text before the code descends,
                        // so a missing Data object skips the coupon drawing instead of throwing.
                        if (jsonDoc_MyCoupon["Data"] != null && jsonDoc_MyCoupon["Data"].ToString() != "")
                        {
                            JsonValue json_MyCoupon = jsonDoc_MyCoupon["Data"];
                            if (json_MyCoupon["Data"] != null && json_MyCoupon["Data"].ToString() != "")
                            {
                                for (int i = 0; i < json_MyCoupon["Data"]["MyCoupon"].Count; i++)
                                {
                                    PrivilegeDataModel Pri_Data = new PrivilegeDataModel();
                                    Pri_Data.PrivilegeMenuName = "MyCoupon";
                                    // A coupon's Index and seqNo are both its position in the
                                    // response, which keeps the coupon row in server order.
                                    Pri_Data.Index = i;
                                    Pri_Data.CodeId = int.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["CodeId"].ToString());
                                    Pri_Data.PrivilegeID = int.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["PrivilegeId"].ToString());
                                    Pri_Data.PrivilegeName = (string)json_MyCoupon["Data"]["MyCoupon"][i]["PrivilegeName"];
                                    Pri_Data.PrivilegeName_Show = Pri_Data.PrivilegeName.Length > 12 ? Pri_Data.PrivilegeName.Substring(0, 12) + "..." : Pri_Data.PrivilegeName;
                                    Pri_Data.isHot = false;
                                    Pri_Data.IsNew = false;
                                    Pri_Data.seqNo = i;
                                    Pri_Data.PrivilegeImage = (string)json_MyCoupon["Data"]["MyCoupon"][i]["PrivilegeImage"];
                                    Pri_Data.FlagFav = false;
                                    // The three status flags use bool.Parse on the value's text,
                                    // so a missing or non-boolean value throws and ends the load
                                    // in the catch.
                                    Pri_Data.IsExpired = bool.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["IsExpired"].ToString());
                                    Pri_Data.IsUserUsed = bool.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["IsUserUsed"].ToString());
                                    Pri_Data.RedeemDateTime = (string)json_MyCoupon["Data"]["MyCoupon"][i]["RedeemDateTime"];
                                    Pri_Data.CodeExpiredDateTime = (string)json_MyCoupon["Data"]["MyCoupon"][i]["CodeExpiredDateTime"];
                                    Pri_Data.IsNearExpired = bool.Parse(json_MyCoupon["Data"]["MyCoupon"][i]["IsNearExpired"].ToString());
                                    ListMyCoupon_Data.Add(Pri_Data);
                                }
                                // Coupons are drawn only when the nested Data exists; otherwise
                                // the cleared grid stays empty.
                                DesignGridPrivilege(ListMyCoupon_Data, "MyCoupon");
                            }
                        }
                    }

                    var paramNameId = new
                    {
                        nameid = PublicClass.UserId.MyProperty,
                    };
                    // Favourites come from the service at UrlApiHappyService, not the privilege
                    // endpoint, and are read with Newtonsoft JObject instead of System.Json.
                    var responseFav = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "/LORNEVIA/GetDataFavouritePrivilegeByNameIdV2/", paramNameId);
                    JsonValue json_data_Fav = (JsonValue)responseFav;

                    var jsonDoc = JObject.Parse(json_data_Fav);

                    if (jsonDoc != null)
                    {
                        // Newtonsoft renders a JSON true status as the text "True", which is what
                        // this compares against. Any other status skips the favourite section and
                        // leaves the favourite row untouched.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            // The output field is itself a JSON string. It is parsed here and
                            // parsed again below with System.Json for indexed access.
                            JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                            if (resourceSer != null)
                            {
                                stackLayout_Fav.Children.Clear();
                                ListFav_Data = new List<PrivilegeDataModel>();

                                JsonValue Data_Favorite = JsonValue.Parse(jsonDoc["output"].ToString());

                                // Collects the distinct non-null PRIVILEGE_IDs so that one detail
                                // request covers every favourite; for example, ids 5, 7, 5 become
                                // 5, 7.
                                var allFavID = new List<int?>();
                                for (int i = 0; i < Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"].Count; i++)
                                {
                                    if (Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"] != null)
                                        allFavID.Add(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"] != null ? int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"].ToString()) : (int?)null);
                                }
                                allFavID = allFavID.Distinct().ToList();

                                // With no ids, no detail request is made and ListFav_Data stays
                                // empty, so the favourite row is rebuilt with no cards.
                                if (allFavID.Count > 0)
                                {
                                    // Posts the user id and the id list to fetch full details for
                                    // the favourites.
                                    var responseall = await publicClassApi.PostDataApiAsyncEddy(publicClassApi.UrlApiEddy_Privilege, "api/privilege/favoritePrivilege", new { nameId = PublicClass.UserId.MyProperty, privilegeId = allFavID });
                                    JsonValue jsonDocs_AllFavData = (JsonValue)responseall;

                                    JObject jsonDoc_AllFavData = JObject.Parse(jsonDocs_AllFavData);
                                    if (jsonDoc_AllFavData != null)
                                    {
                                        if (jsonDoc_AllFavData["Data"] != null && jsonDoc_AllFavData["Data"].ToString() != "")
                                        {

                                            List<favoritePrivilegeModel> allFavDetail = new List<favoritePrivilegeModel>();
                                            // Each detail item is read through ParseIntJson and
                                            // ParseBoolJson, so bad numbers become null and bad
                                            // booleans become false instead of throwing. A
                                            // non-numeric PrivilegeId becomes 0.
                                            var resource_AllFavData = jsonDoc_AllFavData["Data"]["Privileges"];
                                            foreach (var item in resource_AllFavData)
                                            {
                                                allFavDetail.Add(new favoritePrivilegeModel
                                                {
                                                    PrivilegeID = ParseIntJson(item["PrivilegeId"].ToString()) ?? 0,
                                                    PrivilegeGroupId = ParseIntJson(item["PrivilegeGroupId"].ToString()),
                                                    PrivilegeGroupType = ParseIntJson(item["PrivilegeGroupType"].ToString()),
                                                    PrivilegeName = item["PrivilegeName"].ToString(),
                                                    PrivilegeImage = item["PrivilegeImage"].ToString(),
                                                    seqNo = ParseIntJson(item["SeqNo"].ToString()),
                                                    isHot = ParseBoolJson(item["IsHot"].ToString()),
                                                    IsNew = ParseBoolJson(item["IsNew"].ToString()),
                                                    LorneviaId = item["LorneviaId"].ToString(),
                                                    ProductType = ParseIntJson(item["ProductType"].ToString()),
                                                    IsFullCode = ParseBoolJson(item["IsFullCode"].ToString()),
                                                });
                                            }
                                            // Walks the favourite entries again in their original
                                            // order, duplicates included, and turns each one into
                                            // a card model.
                                            for (int i = 0; i < Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"].Count; i++)
                                            {
                                                PrivilegeDataModel Fav_Data = new PrivilegeDataModel();
                                                // An entry with a CATEGORY_ID is first matched
                                                // against the detail list; an entry without one goes
                                                // straight to the product list.
                                                int? cat_Check = Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"] != null ? int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"].ToString()) : (int?)null;
                                                if (cat_Check != null)
                                                {
                                                    int PriID = int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"].ToString());

                                                    // FirstOrDefault takes the first detail with this
                                                    // id; a null result falls through to the
                                                    // product-list lookup in the else branch.
                                                    var PriData = allFavDetail.Where(x => x.PrivilegeID == PriID).FirstOrDefault();
                                                    if (PriData != null)
                                                    {
                                                        // Builds a fresh model from the detail data, with
                                                        // MenuId set to the favourite's category and FlagFav
                                                        // set to true. It is not part of ListProd_Data, so
                                                        // the product row is not touched.
                                                        PrivilegeDataModel Pri_Data = new PrivilegeDataModel();
                                                        Pri_Data.MenuId = Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"] != null ? int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"].ToString()) : (int?)null;
                                                        Fav_Data.FlagFav = true;
                                                        Fav_Data.Index = i;
                                                        Fav_Data.seqNo = PriData.seqNo;

                                                        Pri_Data.PrivilegeID = PriData.PrivilegeID;
                                                        Pri_Data.PrivilegeName = PriData.PrivilegeName;
                                                        Pri_Data.PrivilegeName_Show = Pri_Data.PrivilegeName.Length > 12 ? Pri_Data.PrivilegeName.Substring(0, 12) + "..." : Pri_Data.PrivilegeName;
                                                        Pri_Data.isHot = PriData.isHot;
                                                        Pri_Data.IsNew = PriData.IsNew;
                                                        Pri_Data.IsFullCode = PriData.IsFullCode;
                                                        Pri_Data.PrivilegeImage = PriData.PrivilegeImage;
                                                        Pri_Data.FlagFav = true;
                                                        ListFav_Data.Add(Pri_Data);
                                                    }
                                                    else
                                                    {
                                                        // When no detail matches, the same privilege is
                                                        // looked up among the products. The product object
                                                        // itself is reused, so marking it as a favourite
                                                        // also changes ListProd_Data.
                                                        Fav_Data = ListProd_Data.Where(x => x.PrivilegeID == int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"].ToString())).FirstOrDefault();
                                                        if (Fav_Data != null)
                                                        {
                                                            Fav_Data.PrivilegeID = int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"].ToString());
                                                            Fav_Data.MenuId = Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"] != null ? int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"].ToString()) : (int?)null;
                                                            Fav_Data.FlagFav = true;

                                                            // Replaces the product card at its Index with one
                                                            // rebuilt in the favourite state. Index still equals
                                                            // the product-row position here, because it is
                                                            // overwritten only after this.
                                                            stackLayout_PRD.Children.RemoveAt(Fav_Data.Index);
                                                            stackLayout_PRD.Children.Insert(Fav_Data.Index, PrivilegeDesign(Fav_Data, ListProd_Data));

                                                            // After the product card is redrawn, Index and seqNo
                                                            // are reset to the entry's position in the favourite
                                                            // array; for example, the third favourite gets 2.
                                                            Fav_Data.Index = i;
                                                            Fav_Data.seqNo = i;
                                                            ListFav_Data.Add(Fav_Data);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Entries without a CATEGORY_ID match products by
                                                    // comparing the ids as text, not as parsed ints.
                                                    Fav_Data = ListProd_Data.Where(x => x.PrivilegeID.ToString() == Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"].ToString()).FirstOrDefault();
                                                    if (Fav_Data != null)
                                                    {
                                                        Fav_Data.PrivilegeID = int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["PRIVILEGE_ID"].ToString());
                                                        Fav_Data.MenuId = Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"] != null ? int.Parse(Data_Favorite["DATA_FAVOURITE_PRIVILEGE_ARRAY"][i]["CATEGORY_ID"].ToString()) : (int?)null;
                                                        Fav_Data.FlagFav = true;
                                                        // The same in-place product card replacement as in
                                                        // the category fallback above.
                                                        stackLayout_PRD.Children.RemoveAt(Fav_Data.Index);
                                                        stackLayout_PRD.Children.Insert(Fav_Data.Index, PrivilegeDesign(Fav_Data, ListProd_Data));

                                                        Fav_Data.Index = i;
                                                        Fav_Data.seqNo = i;
                                                        ListFav_Data.Add(Fav_Data);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The "Fav" type falls through to the last branch of
                                // DesignGridPrivilege, which rebuilds the favourite row from
                                // ListFav_Data.
                                DesignGridPrivilege(ListFav_Data, "Fav");
                            }
                        }
                    }
                }

                // Reached only when every step above succeeds; hiding is queued on the main thread
                // and not awaited.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupExtension.HideLoading();
                });
            }
            catch (Exception)
            {
                // On any failure the loading popup is hidden, a connection alert is shown and this
                // page is popped.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    PopupExtension.HideLoading();
                });
                await DisplayAlert("แจ้งเตือน", "ไม่สามารถเชื่อมต่อระบบได้\nกรุณาลองใหม่อีกครั้ง", "OK");
                await Navigation.PopAsync();
            }
        }
        /// <summary>
        /// Parses a JSON value's text as an int and returns null for anything int.Parse rejects;
        /// for example, "12" gives 12 and "abc" gives null.
        /// </summary>
        private int? ParseIntJson(string json)
        {
            try
            {
                return int.Parse(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Works like ParseIntJson for booleans but returns false on failure. bool.Parse accepts
        /// both "True" and "true", while "yes" gives false.
        /// </summary>
        private bool ParseBoolJson(string json)
        {
            try
            {
                return bool.Parse(json);
            }
            catch (Exception)
            {
                return false;
            }
        }
        //------------------By Category---------------------
        private StackLayout PrivilCategoryDesign(privilegeByCategory Cat_Data, int index)
        {
            // A tile's width is a quarter of the screen width less 35 units, and the icon is half
            // of that; at 360 units that is (360 - 35) / 4 = 81.25 wide with a 40.625 icon.
            // Tablets use a fifth of the width less 40; for example, 800 gives 152 with a 76 icon.
            double width = double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);
            StackLayout stackLayout = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Vertical,
                WidthRequest = (width - 35) / 4,
            };

            // new Uri throws on a relative or malformed icon string, and because the tiles are
            // built inside SetBinding, that ends the load in its catch.
            CachedImage img = new CachedImage
            {
                Source = ImageSource.FromUri(new Uri(Cat_Data.categoryIcon)),
                HeightRequest = ((width - 35) / 4) * 0.5,
                WidthRequest = ((width - 35) / 4) * 0.5,
                Margin = 0,
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                stackLayout.WidthRequest = (width - 40) / 5;
                img.WidthRequest = ((width - 40) / 5) * 0.5;
                img.HeightRequest = ((width - 40) / 5) * 0.5;
            }

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // Names that contain '&' are split over two labels. "Food & Drink" shows "Food &" on
            // the first label and " Drink" on the second, which a negative top margin pulls up 15
            // units. Only the first two segments appear, so "A&B&C" shows "A&" and "B".
            if (!Cat_Data.categoryName.Contains('&'))
            {
                Label label = new Label
                {
                    Text = Cat_Data.categoryName,
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Cat_Data.categoryID.ToString(),
                };

                stackLayout.Children.Add(img);
                stackLayout.Children.Add(label);
            }
            else
            {
                Label label_name_first = new Label
                {
                    Text = Cat_Data.categoryName.Split('&')[0] + "&",
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Cat_Data.categoryID.ToString(),
                };
                Label label_name = new Label
                {
                    Text = Cat_Data.categoryName.Split('&')[1],
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,

                    Margin = new Thickness(0, -15, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Cat_Data.categoryID.ToString(),
                };

                stackLayout.Children.Add(img);
                stackLayout.Children.Add(label_name_first);
                stackLayout.Children.Add(label_name);

            }

            // The lambda captures this tile's model and index, so each tile opens its own
            // category.
            tapGestureRecognizer.Tapped += (s, e) => CategoryIconSelect_Clicked(Cat_Data, index);
            stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            return stackLayout;

        }
        /// <summary>
        /// Clears the category grid and refills it with one tile per category, in the given order,
        /// passing each tile its position.
        /// </summary>
        private void DesignGridPrivilegebyCategory(List<privilegeByCategory> ListCat)
        {
            if (GridPrivilegebyCategory != null)
            {
                if (GridPrivilegebyCategory.Children != null) GridPrivilegebyCategory.Children.Clear();
            }

            int i = 0;

            foreach (privilegeByCategory Cat_Data in ListCat)
            {
                GridPrivilegebyCategory.Children.Add(PrivilCategoryDesign(Cat_Data, i));

                i++;
            }


        }
        /// <summary>
        /// Logs an analytics event named after the category, then pushes the view-all page for that
        /// category id without animation. FlagClick blocks other taps until the push completes.
        /// </summary>
        private async void CategoryIconSelect_Clicked(privilegeByCategory Data, int index)
        {
            if (FlagClick)
            {
                FlagClick = false;

                eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-privilege_category-" + Data.categoryName, screen_name: "privilege"));

                await Navigation.PushAsync(new PrivilegeViewAll("Category", Data.categoryID), false);

                FlagClick = true;
            }
        }
        //------------------By EveryCare---------------------
        private StackLayout EveryCareDesign(everyCare Eve_Data, List<everyCare> ListEve, int index)
        {
            // Sized the same way as category tiles: a quarter of the width less 35, or a fifth of
            // the width less 40 on tablets.
            double width = double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);

            StackLayout stackLayout = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Vertical,
                WidthRequest = (width - 35) / 4,
            };

            CachedImage img = new CachedImage
            {
                Source = ImageSource.FromUri(new Uri(Eve_Data.everyCareIcon)),
                HeightRequest = ((width - 35) / 4) * 0.5,
                WidthRequest = ((width - 35) / 4) * 0.5,
                Margin = 0,
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                stackLayout.WidthRequest = (width - 40) / 5;
                img.WidthRequest = ((width - 40) / 5) * 0.5;
                img.HeightRequest = ((width - 40) / 5) * 0.5;
            }

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // Uses the same two-label split on '&' as the category tiles.
            if (!Eve_Data.everyCareName.Contains('&'))
            {

                Label label = new Label
                {
                    Text = Eve_Data.everyCareName,
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Eve_Data.everyCareID.ToString(),
                };

                stackLayout.Children.Add(img);
                stackLayout.Children.Add(label);
            }
            else
            {
                Label label_name_first = new Label
                {
                    Text = Eve_Data.everyCareName.Split('&')[0] + "&",
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Eve_Data.everyCareID.ToString(),
                };

                Label label_name = new Label
                {
                    Text = Eve_Data.everyCareName.Split('&')[1],
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    LineBreakMode = LineBreakMode.WordWrap,

                    Margin = new Thickness(0, -15, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#52C2F3"),
                    StyleId = Eve_Data.everyCareID.ToString(),
                };

                stackLayout.Children.Add(img);
                stackLayout.Children.Add(label_name_first);
                stackLayout.Children.Add(label_name);

            }

            // A tap opens the every-care view-all page for this item.
            tapGestureRecognizer.Tapped += (s, e) => EverCareSelect_Clicked(Eve_Data, index);
            stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            return stackLayout;
        }
        /// <summary>
        /// Clears the every-care grid and refills it in list order; the list passed in is already
        /// sorted by seqNo.
        /// </summary>
        private void DesignGridEveryCare(List<everyCare> ListEve)
        {
            if (GridEveryCare != null)
            {
                if (GridEveryCare.Children != null) GridEveryCare.Children.Clear();
            }

            int i = 0;
            foreach (everyCare Eve_Data in ListEve)
            {
                GridEveryCare.Children.Add(EveryCareDesign(Eve_Data, ListEve, i));

                i++;
            }
        }
        /// <summary>
        /// Logs an every-care analytics event and pushes the view-all page for this item's id,
        /// guarded by FlagClick.
        /// </summary>
        private async void EverCareSelect_Clicked(everyCare Data, int index)
        {
            if (FlagClick)
            {
                FlagClick = false;

                eventTracker.SendEvent("privilege", Utility.SetFirebaseAnalyticParam("click-every_care_menu-" + Data.everyCareName, screen_name: "privilege"));

                await Navigation.PushAsync(new PrivilegeViewAll("EveryCare", Data.everyCareID), false);
                FlagClick = true;
            }
        }


        /// <summary>
        /// The see-all for categories passes 0 instead of a category id.
        /// </summary>
        private async void Category_SeeAll_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;

                await Navigation.PushAsync(new PrivilegeViewAll("Category", 0), false);
                FlagClick = true;
            }
        }
        /// <summary>
        /// The see-all for every-care also passes 0 instead of an item id.
        /// </summary>
        private async void Everycare_SeeAll_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;

                await Navigation.PushAsync(new PrivilegeViewAll("EveryCare", 0), false);
                FlagClick = true;
            }
        }
        /// <summary>
        /// The product and favourite see-all pages receive the in-memory lists built by SetBinding,
        /// not an id, so they show what was last loaded here.
        /// </summary>
        private async void Product_SeeAll_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;

                await Navigation.PushAsync(new PrivilegeViewAll("Product", ListProd_Data), false);
                FlagClick = true;
            }
        }
        /// <summary>
        /// Coupons go to a separate coupon view-all page, together with the list built by
        /// SetBinding.
        /// </summary>
        private async void MyCoupon_SeeAll_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;

                await Navigation.PushAsync(new PrivilegeViewCouponAll("MyCoupon", ListMyCoupon_Data), false);
                FlagClick = true;
            }
        }
        private async void Favorite_SeeAll_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;

                await Navigation.PushAsync(new PrivilegeViewAll("Favorite", ListFav_Data), false);
                FlagClick = true;
            }
        }
        /// <summary>
        /// Login gate that first clears ExFlag. For user type empty or "C", a user with no id goes
        /// to the login popup and one who needs passcode verification goes to the PIN popup;
        /// otherwise it stamps UserLoginTime with the current UTC ticks and returns true. Any other
        /// user type is sent to UserIsP. Only a true result lets the caller go on.
        /// </summary>
        private bool ShowNavigationLogin(INavigation Navigation)
        {
            ExFlag.MyProperty = "0";
            if (UserType.MyProperty == "" || UserType.MyProperty == "C")
            {
                if (UserId.MyProperty == "")
                {
                    GotoLogin(Navigation, "");
                    return false;
                }
                else
                {
                    if (Utility.CheckRequestPasscodeVerify())
                    {
                        GotoLoginPin(Navigation, "");
                        return false;
                    }
                    else
                    {
                        UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }
                }
            }
            else
            {
                GotoUserIsP(Navigation);
                return false;
            }

        }

        /// <summary>
        /// Closes any open popups first, then shows the login popup with the given page name.
        /// </summary>
        private async void GotoLogin(INavigation Navigation, string NamePage)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            PopupLoginPage Nav = new PopupLoginPage(0, NamePage);
            await Navigation.PushPopupAsync(Nav);
        }
        /// <summary>
        /// Works like GotoLogin but for the PIN popup. Its Disappearing event repeats the login
        /// check and reloads the page data when the user now qualifies.
        /// </summary>
        private async void GotoLoginPin(INavigation Navigation, string NamePage)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            PopupLoginPin Nav = new PopupLoginPin(0, NamePage);

            Nav.Disappearing += Nav_Disappearing;
            await Navigation.PushPopupAsync(Nav);
        }

        /// <summary>
        /// Runs whenever the PIN popup closes, whether or not the PIN was entered, so the check is
        /// repeated before SetBinding starts.
        /// </summary>
        private void Nav_Disappearing(object sender, EventArgs e)
        {
            if (ShowNavigationLogin_FLAG())
            {
                SetBinding();
            }
        }

        /// <summary>
        /// Makes the same decision as ShowNavigationLogin without any navigation. It returns true
        /// only for user type empty or "C" with a user id and no pending passcode verification, and
        /// that case also stamps UserLoginTime.
        /// </summary>
        private bool ShowNavigationLogin_FLAG()
        {
            ExFlag.MyProperty = "0";
            if (UserType.MyProperty == "" || UserType.MyProperty == "C")
            {
                if (UserId.MyProperty == "")
                {
                    return false;
                }
                else
                {
                    if (Utility.CheckRequestPasscodeVerify())
                    {
                        return false;
                    }
                    else
                    {
                        UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }
                }
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Replaces the top page with UserIsP: the new page is inserted below the current top page,
        /// and the top page is popped without animation. With an empty navigation stack nothing is
        /// shown.
        /// </summary>
        private async void GotoUserIsP(INavigation Navigation)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            CustomerApp.Views.LogIn.UserIsP Nav = new CustomerApp.Views.LogIn.UserIsP();

            if (Navigation.NavigationStack.Count > 0)
            {
                Xamarin.Forms.Page PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                Navigation.InsertPageBefore(Nav, PageBeforeNav);
                await Navigation.PopAsync(false);
            }
        }
        /// <summary>
        /// Pops every popup on the Rg popup stack, with animation.
        /// </summary>
        private static async void CloseAllPopUp(INavigation Navigation)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }

        /// <summary>
        /// Rebuilds one card row. "PrivilegeByProduct" fills GridPrivilegeByProduct, "MyCoupon"
        /// fills GridMyCoupon with coupon cards, and any type not named in an earlier check, such
        /// as "Fav", fills GridFavorite. Each branch resets its grid to one star column and one
        /// auto-height row and assigns a new horizontal StackLayout to the matching field, so later
        /// in-place edits act on the row just built.
        /// </summary>
        public void DesignGridPrivilege(List<PrivilegeDataModel> ListData, string type)
        {
            if (type == "PrivilegeByCategory")
            {

            }
            else if (type == "EveryCare")
            {

            }
            else if (type == "PrivilegeByProduct")
            {
                GridPrivilegeByProduct.ColumnDefinitions.Clear();
                GridPrivilegeByProduct.RowDefinitions.Clear();

                GridPrivilegeByProduct.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GridPrivilegeByProduct.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // Cards sit 15 units apart with a 10-unit margin on each side, all in one
                // horizontal row inside the grid's single cell.
                stackLayout_PRD = new StackLayout()
                {
                    Padding = 0,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15,
                    Margin = new Thickness(10, 0, 10, 0),
                };

                // Cards are added in list order, which keeps each card's child position equal to
                // its list position.
                foreach (PrivilegeDataModel Pri_Data in ListData)
                {
                    stackLayout_PRD.Children.Add(PrivilegeDesign(Pri_Data, ListData));
                }
                GridPrivilegeByProduct.Children.Add(stackLayout_PRD);
            }
            else if (type == "MyCoupon")
            {
                GridMyCoupon.ColumnDefinitions.Clear();
                GridMyCoupon.RowDefinitions.Clear();

                GridMyCoupon.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GridMyCoupon.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                stackLayout_COUPON = new StackLayout()
                {
                    Padding = 0,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15,
                    Margin = new Thickness(10, 0, 10, 0),
                };

                foreach (PrivilegeDataModel Pri_Data in ListData)
                {
                    // Coupon cards use PrivilegeCouponDesign, which adds used or expired badges
                    // and leaves out the detail tap for those coupons.
                    stackLayout_COUPON.Children.Add(PrivilegeCouponDesign(Pri_Data, ListData));
                }
                GridMyCoupon.Children.Add(stackLayout_COUPON);
            }
            else
            {
                GridFavorite.ColumnDefinitions.Clear();
                GridFavorite.RowDefinitions.Clear();

                GridFavorite.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GridFavorite.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                stackLayout_Fav = new StackLayout()
                {
                    Padding = 0,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15,
                    Margin = new Thickness(10, 0, 10, 0),
                };
                if (ListData.Count != 0 && ListData != null)
                {
                    // An empty favourite list still adds an empty row to GridFavorite.
                    foreach (PrivilegeDataModel Pri_Data in ListData)
                    {
                        stackLayout_Fav.Children.Add(PrivilegeDesign(Pri_Data, ListData));
                    }
                }
                GridFavorite.Children.Add(stackLayout_Fav);
            }
        }

        /// <summary>
        /// Builds one privilege card. The image sits in a rounded, bordered grid, with a full-code
        /// badge over it when IsFullCode is set, and below it a heart icon sits beside the
        /// shortened name. Tapping the image opens the detail page and tapping the heart toggles
        /// the favourite; both pass the list the card was built from.
        /// </summary>
        public StackLayout PrivilegeDesign(PrivilegeDataModel Pri_Data, List<PrivilegeDataModel> ListData)
        {
            // The card and its image are a third of the screen width, so 360 units gives 120.
            // Tablets use width / 3.8, so 800 gives about 210.5.
            double width = double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);

            var stackLayout_MAIN = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Vertical,
                WidthRequest = (width / 3),
            };

            GridRadius GridRound = new GridRadius()
            {
                BorderWidth = 2,
                BorderColor = Color.FromHex("#52C2F3"),
                RoundedCornerRadius = 15,
            };

            CachedImage img = new CachedImage
            {
                Source = ImageSource.FromUri(new Uri(Pri_Data.PrivilegeImage)),
                HeightRequest = width / 3,
                WidthRequest = width / 3,
                Margin = 0,
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                stackLayout_MAIN.WidthRequest = width / 3.8;
                img.WidthRequest = width / 3.8;
                img.HeightRequest = width / 3.8;
            }
            StackLayout stackLayoutImg = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Horizontal,
            };

            CachedImage imgHot = new CachedImage
            {
                BackgroundColor = Color.Blue
            };
            // FlagFav chooses between the two heart images, so a card must be redrawn after a
            // favourite change for its icon to update.
            if (Pri_Data.FlagFav)
            {
                imgHot = new CachedImage
                {
                    Source = "heart_B.png",
                    HeightRequest = 20,
                    WidthRequest = 20,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = 0,
                };
            }
            else
            {
                imgHot = new CachedImage
                {
                    Source = "heart_FV2.png",
                    HeightRequest = 20,
                    WidthRequest = 20,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = 0,
                };
            }

            // StyleId on the label carries the privilege id as text.
            Label label = new Label
            {
                Text = Pri_Data.PrivilegeName_Show,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#52C2F3"),
                StyleId = Pri_Data.PrivilegeID.ToString(),
            };

            GridRound.Children.Add(img);
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The badge sits in the same grid cell as the privilege image and at the same size, so
            // it covers the image.
            if (Pri_Data.IsFullCode)
            {
                CachedImage imgNew = new CachedImage
                {
                    Source = "code_gone_badge_t.png",
                    HeightRequest = width / 3,
                    WidthRequest = width / 3,
                    Margin = 0,
                };
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    imgNew.WidthRequest = width / 3.8;
                    imgNew.HeightRequest = width / 3.8;
                }

                Grid.SetColumn(imgNew, 0);
                Grid.SetRow(imgNew, 0);
                GridRound.Children.Add(imgNew);
            }

            stackLayout_MAIN.Children.Add(GridRound);

            stackLayoutImg.Children.Add(imgHot);
            stackLayoutImg.Children.Add(label);


            stackLayout_MAIN.Children.Add(stackLayoutImg);

            // The detail tap is attached to the rounded image grid and the favourite tap to the
            // heart, so the two areas respond independently.
            tapGestureRecognizer.Tapped += (s, e) => PrivilegeSelect_Clicked(Pri_Data, ListData);
            GridRound.GestureRecognizers.Add(tapGestureRecognizer);
            TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += (s, e) => FavSelect_Clicked(Pri_Data, ListData);
            imgHot.GestureRecognizers.Add(tapGestureRecognizer2);

            return stackLayout_MAIN;
        }
        /// <summary>
        /// Coupon version of PrivilegeDesign with the same sizing. Its heart slot is a placeholder
        /// image with a blue background and no source, and its badge shows "used" rather than
        /// "expired" when both flags are set.
        /// </summary>
        public StackLayout PrivilegeCouponDesign(PrivilegeDataModel Pri_Data, List<PrivilegeDataModel> ListData)
        {

            double width = double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);

            var stackLayout_MAIN = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Vertical,
                WidthRequest = (width / 3),
            };

            GridRadius GridRound = new GridRadius()
            {
                BorderWidth = 2,
                BorderColor = Color.FromHex("#52C2F3"),
                RoundedCornerRadius = 15,
            };

            CachedImage img = new CachedImage
            {
                Source = ImageSource.FromUri(new Uri(Pri_Data.PrivilegeImage)),
                HeightRequest = width / 3,
                WidthRequest = width / 3,
                Margin = 0,
            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                stackLayout_MAIN.WidthRequest = width / 3.8;
                img.WidthRequest = width / 3.8;
                img.HeightRequest = width / 3.8;
            }
            StackLayout stackLayoutImg = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Horizontal,
            };

            CachedImage imgHot = new CachedImage
            {
                BackgroundColor = Color.Blue
            };

            Label label = new Label
            {
                Text = Pri_Data.PrivilegeName_Show,
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#52C2F3"),
                StyleId = Pri_Data.PrivilegeID.ToString(),
            };

            GridRound.Children.Add(img);

            // One overlay covers both states, and IsUserUsed takes precedence, so a coupon that is
            // both used and expired shows the used badge.
            if (Pri_Data.IsUserUsed || Pri_Data.IsExpired)
            {
                CachedImage imgNew = new CachedImage
                {
                    Source = Pri_Data.IsUserUsed == true ? "code_used_badge_t.png" : "code_expired_badge_t.png",
                    HeightRequest = width / 3,
                    WidthRequest = width / 3,
                    Margin = 0,
                };
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    imgNew.WidthRequest = width / 3.8;
                    imgNew.HeightRequest = width / 3.8;
                }

                Grid.SetColumn(imgNew, 0);
                Grid.SetRow(imgNew, 0);
                GridRound.Children.Add(imgNew);
            }

            stackLayout_MAIN.Children.Add(GridRound);


            stackLayoutImg.Children.Add(imgHot);
            stackLayoutImg.Children.Add(label);

            // Check IsExpired หรือ IsUserUsed ให้กดเข้าหน้ารายละเอียดไม่ได้
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            if (!Pri_Data.IsUserUsed && !Pri_Data.IsExpired)
            {
                tapGestureRecognizer.Tapped += (s, e) => PrivilegeSelect_Clicked(Pri_Data, ListData);
                GridRound.GestureRecognizers.Add(tapGestureRecognizer);
            }

            stackLayout_MAIN.Children.Add(stackLayoutImg);

            // The heart placeholder still carries a favourite-toggle tap, which FlagClick-guarded
            // FavSelect_Clicked handles with the coupon's data.
            TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += (s, e) => FavSelect_Clicked(Pri_Data, ListData);
            imgHot.GestureRecognizers.Add(tapGestureRecognizer2);

            return stackLayout_MAIN;
        }
        /// <summary>
        /// Copies the tapped card's fields into the shared Response_Data, taking NameId from the
        /// current user rather than from the card, and opens the detail page with it and the card's
        /// source list. FlagClick is restored once the push completes, not when the detail page
        /// closes.
        /// </summary>
        private async void PrivilegeSelect_Clicked(PrivilegeDataModel Data, List<PrivilegeDataModel> ListData)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Response_Data.PrivilegeMenuName = Data.PrivilegeMenuName;
                Response_Data.MenuId = Data.MenuId;
                Response_Data.MenuName = Data.MenuName;
                Response_Data.Index = Data.Index;
                Response_Data.PrivilegeID = Data.PrivilegeID;
                Response_Data.PrivilegeName = Data.PrivilegeName;
                Response_Data.PrivilegeName_Show = Data.PrivilegeName_Show;
                Response_Data.PrivilegeImage = Data.PrivilegeImage;
                Response_Data.isHot = Data.isHot;
                Response_Data.NameId = PublicClass.UserId.MyProperty;
                Response_Data.CodeId = Data.CodeId;
                Response_Data.IsNew = Data.IsNew;
                Response_Data.seqNo = Data.seqNo;
                Response_Data.FlagFav = Data.FlagFav;
                Response_Data.flag_check = Data.flag_check;
                // Only the reference is stored, so ListResponse_Data refers to the same list
                // object that the card's row was built from.
                ListResponse_Data = ListData;
                PrivilegeDetailV3 PrivilegeDetailV3_page = new PrivilegeDetailV3(Response_Data, ListResponse_Data);
                PrivilegeDetailV3_page.Disappearing += PrivilegeDetailV3_page_Disappearing;
                await Navigation.PushAsync(PrivilegeDetailV3_page);
                FlagClick = true;
            }
        }
        /// <summary>
        /// Toggles a favourite through the service at UrlApiHappyService. Both paths send
        /// PRIVILEGE_ID, NAME_ID and the card's MenuId as CATEGORY_ID and read output.Successed
        /// from the reply. On success the model and rows are updated in place; a false Successed
        /// shows the server's ErrorMessage, an empty reply shows a generic alert, and an exception
        /// shows its full text.
        /// </summary>
        private async void FavSelect_Clicked(PrivilegeDataModel Data, List<PrivilegeDataModel> ListData)
        {
            if (FlagClick)
            {
                FlagClick = false;

                int? CATEGORY_IDData;

                if (Data.FlagFav)
                {
                    try
                    {
                        // MenuId is sent as it is, so it is null when the card has no category.
                        CATEGORY_IDData = Data.MenuId != null ? Data.MenuId : (int?)null;

                        var paramPolicyId = new
                        {
                            PRIVILEGE_ID = Data.PrivilegeID,
                            NAME_ID = PublicClass.UserId.MyProperty,
                            CATEGORY_ID = CATEGORY_IDData,
                        };
                        string json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "LORNEVIA/RemoveFavouritePrivilegeV2/", paramPolicyId);


                        if (json_save != null && json_save != "")
                        {
                            var jsonDoc = JObject.Parse(json_save);
                            JsonValue Datas = JsonValue.Parse(jsonDoc["output"].ToString());
                            if ((bool)Datas["Successed"])
                            {
                                Data.FlagFav = false;
                                // Finds the product card by its position in ListProd_Data,
                                // matching both id and MenuId. That list and stackLayout_PRD were
                                // built in the same order, so the position is also the card's
                                // child position. For example, a product with a null MenuId
                                // matches only products whose MenuId is also null.
                                int temp_index = ListProd_Data.FindIndex(s => s.PrivilegeID == Data.PrivilegeID && s.MenuId == Data.MenuId);
                                // The favourite entry must also match PrivilegeMenuName, which
                                // keeps a product-based favourite and a category-based one with
                                // the same id apart.
                                int tempFav_index = ListFav_Data.FindIndex(s => s.PrivilegeMenuName == Data.PrivilegeMenuName && s.PrivilegeID == Data.PrivilegeID && s.MenuId == Data.MenuId);
                                if (temp_index != -1)
                                {
                                    stackLayout_PRD.Children.RemoveAt(temp_index);
                                    // Redraws the card with FlagFav now false so that its heart
                                    // image changes.
                                    stackLayout_PRD.Children.Insert(temp_index, PrivilegeDesign(Data, ListData));
                                }

                                if (tempFav_index != -1)
                                {
                                    stackLayout_Fav.Children.RemoveAt(tempFav_index);
                                    ListFav_Data.RemoveAt(tempFav_index);
                                }

                                // After the removal, the favourite row is rebuilt from
                                // ListFav_Data with Index renumbered; removing B from A, B, C
                                // leaves A at 0 and C at 1.
                                stackLayout_Fav.Children.Clear();

                                int i_fav = 0;
                                foreach (PrivilegeDataModel itemFavNewList in ListFav_Data)
                                {
                                    itemFavNewList.Index = i_fav;
                                    stackLayout_Fav.Children.Insert(i_fav, PrivilegeDesign(itemFavNewList, ListFav_Data));
                                    i_fav++;
                                }
                            }
                            else
                            {
                                PopupExtension.HideLoading();
                                await DisplayAlert("แจ้งเตือน", (string)Datas["ErrorMessage"], "OK");
                            }

                        }
                        else
                        {
                            PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                        }
                    }
                    catch (Exception e)
                    {
                        PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", e.ToString(), "OK");
                    }
                }
                else
                {
                    // Only the add path shows the loading popup before its call.
                    await PopupExtension.ShowLoading();
                    try
                    {
                        CATEGORY_IDData = Data.MenuId != null ? Data.MenuId : (int?)null;

                        var paramPolicyId = new
                        {
                            PRIVILEGE_ID = Data.PrivilegeID,
                            NAME_ID = PublicClass.UserId.MyProperty,
                            CATEGORY_ID = CATEGORY_IDData,
                        };
                        string json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "LORNEVIA/AddFavouritePrivilegeV2/", paramPolicyId);


                        if (json_save != null && json_save != "")
                        {
                            var jsonDoc = JObject.Parse(json_save);
                            JsonValue Datas = JsonValue.Parse(jsonDoc["output"].ToString());
                            if ((bool)Datas["Successed"])
                            {
                                Data.FlagFav = true;
                                // The position is looked up in the list the tapped card was built
                                // from, then used as the child position in stackLayout_PRD.
                                var temp_index = ListData.FindIndex(s => s.PrivilegeID == Data.PrivilegeID);
                                if (temp_index != -1)
                                {
                                    stackLayout_PRD.Children.RemoveAt(temp_index);
                                    stackLayout_PRD.Children.Insert(temp_index, PrivilegeDesign(Data, ListData));

                                    // The same model object is appended to ListFav_Data, and its
                                    // new card is added at the end of the favourite row.
                                    ListFav_Data.Add(Data);
                                    int index_item_New = stackLayout_Fav.Children.Count();
                                    stackLayout_Fav.Children.Insert(index_item_New, PrivilegeDesign(Data, ListFav_Data));

                                    PopupExtension.HideLoading();
                                }
                                // After a successful add the loading popup is hidden whether or
                                // not a matching card was found.
                                PopupExtension.HideLoading();

                            }
                            else
                            {
                                PopupExtension.HideLoading();
                                await DisplayAlert("แจ้งเตือน", (string)Datas["ErrorMessage"], "OK");
                            }

                        }
                        else
                        {
                            PopupExtension.HideLoading();
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                        }
                    }
                    catch (Exception e)
                    {
                        PopupExtension.HideLoading();
                        await DisplayAlert("แจ้งเตือน", e.ToString(), "OK");
                    }
                }

                // Reached after every handled path through the handler, including the alert paths,
                // so later taps work again.
                FlagClick = true;
            }
        }
        private async void PrivilegeDetailV3_page_Disappearing(object sender, EventArgs e)
        {
        }
    }
}
