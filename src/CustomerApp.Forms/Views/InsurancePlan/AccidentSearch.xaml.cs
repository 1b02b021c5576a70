/*
 * Builds a page that lists recommended plans. When the page appears, it posts the premium
 * parameters to a recommendation service and checks the reply in several steps. Any failed check
 * shows an alert and stops. It then keeps only the caller's plans that were recommended, in the
 * caller's order, reorders the recommendation collection to match, adjusts premiums and binds the
 * plans to Product_List. CreateStack builds one card view per plan and reads that plan's premium
 * by position from RecomData, so it depends on LoadData having filled and reordered that
 * collection first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using PanCardView;
using PanCardView.EventArgs;
using PanCardView.Processors;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccidentSearch : ContentPage
    {
        /// <summary>
        /// Plans supplied by the caller; their order decides the order in which matching
        /// recommendations are shown.
        /// </summary>
        List<ProductRecommendationModel> PlanData;
        /// <summary>
        /// Service reply from the last LoadData; CreateStack reads premiums from its recommendation
        /// collection.
        /// </summary>
        V_PRODUCT_MODEL RecomData;
        V_CAL_PREM_MODEL ParamData;

        /// <summary>
        /// Set false while a card's tap command runs, so a second tap during that time is ignored.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Position in RecomData's recommendation collection that CreateStack reads the premium
        /// from; LoadData resets it to 0.
        /// </summary>
        int itemCount = 0;

        public AccidentSearch(List<ProductRecommendationModel> _planData, V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            // The menu model returned here becomes the page's BindingContext, so XAML bindings
            // resolve against it.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "AccidentSearch", this, true);
            BindingContext = TabMenuModel;

            ParamData = new V_CAL_PREM_MODEL();
            ParamData = _data;

            PlanData = new List<ProductRecommendationModel>();
            PlanData = _planData;
        }

        /// <summary>
        /// Runs on every appearance, including a return from another page, so the data and list are
        /// rebuilt each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await LoadData();
        }

        #region << [M3] ฟังก์ชั่น LoadData >>
        /// <summary>
        /// Every early return sits inside the try, so the finally block still hides the loading
        /// popup on every exit path.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                #region "Call Api"
                // Posts ParamData to the CalRecommendProduct path and receives the reply as a JSON
                // string.
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CalRecommendProduct/", ParamData);

                // Text that is not a JSON object makes Parse throw, and control goes to the catch,
                // which alerts and leaves the page.
                var jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc == null)
                {
                    await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                    return;
                }
                #endregion

                // The comparison is exact and case-sensitive. A JSON boolean true becomes "True"
                // and passes, but a string "true" does not. A missing key yields null, and the
                // call then throws into the catch.
                if (jsonDoc["status"].ToString() != "True")
                {
                    await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    return;
                }

                // "output" is deserialized again from its text form, whether it arrives as
                // embedded JSON text or as a nested object.
                if (String.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                {
                    await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                    return;
                }

                RecomData = new V_PRODUCT_MODEL();
                RecomData = JsonConvert.DeserializeObject<V_PRODUCT_MODEL>(jsonDoc["output"].ToString());

                // The service can reply with status True and still report a failed process; its
                // own message is shown then.
                if (!RecomData.ProcessResult.Successed)
                {
                    await this.DisplayAlert("แจ้งเตือน", RecomData.ProcessResult.ErrorMessage, "OK");
                    return;
                }

                // A null collection and an empty one both show the service's not-found message.
                if (RecomData.V_PRODUCT_RECOMMEND_Collection == null)
                {
                    await this.DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND, "OK");
                    return;
                }

                if (!(RecomData.V_PRODUCT_RECOMMEND_Collection.Count > 0))
                {
                    await this.DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND, "OK");
                    return;
                }

                // Cleared before rebuilding so that a repeated appearance does not stack new cards
                // on old ones.
                stackMain.Children.Clear();
                itemCount = 0;

                // IDs are trimmed and upper-cased on both sides, so " a" and "A" match. The
                // queries here stay lazy and run again each time they are enumerated.
                var planList = RecomData.V_PRODUCT_RECOMMEND_Collection.Select(x => x.PLAN_ID.Trim().ToUpper());

                // Example: PlanData IDs [" b", "A", "C"] and recommended IDs ["a", "B"] give
                // planMatching [b, A] and newSortPlanList ["B", "A"].
                var planMatching = PlanData.Where(planRow => planList.Any(x => x == planRow.PlanID.Trim().ToUpper()));
                var newSortPlanList = planMatching.Select(x => x.PlanID.Trim().ToUpper()).ToList();

                // Continuing the example, the collection becomes B with sequence 0, then A with
                // sequence 1, so position i lines up with planMatching's i-th plan. IndexOf
                // returns the first hit, so duplicate IDs in PlanData share one position.
                RecomData.V_PRODUCT_RECOMMEND_Collection =
                    RecomData.V_PRODUCT_RECOMMEND_Collection.Where(p => newSortPlanList.Any(x => x == p.PLAN_ID.Trim().ToUpper()))
                                                            .Select(p => p.SetSequene(newSortPlanList.IndexOf(p.PLAN_ID.Trim().ToUpper())))
                                                            .OrderBy(y => y.Sequene)
                                                            .ToList();

                // The result is empty when none of the caller's plans were recommended; the user
                // is then told that no plan fits the chosen data.
                if (planMatching != null && planMatching.Any())
                {
                    // Passed by ref, so the utility may replace the sequence; whatever it leaves
                    // in planMatching is what gets bound.
                    ProductRecommendationUtility.ModifyProductPremium(ref planMatching, RecomData);

                    Product_List.ItemsSource = planMatching;
                }
                else
                {
                    await this.DisplayAlert("แจ้งเตือน", "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                }
                
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure or a missing key, alerts and then pops
                // the page without animation.
                await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                await Navigation.PopAsync(false);
            }
            finally
            {
                // ปิด activity indicator
                await PopupExtension.HideLoading();
            }
        }
        #endregion

        #region << [F3] ฟังก์ชั่น CreateStack >>
        /// <summary>
        /// Builds one card: a horizontal stack wrapping a rounded GridRadius whose grid has five
        /// rows: image, title, four bulleted descriptions, a premium bar and an "interested" bar
        /// that opens the plan URL. Tablets get a 400-wide card with a 225-high image row; phones
        /// get 265 and 149.06.
        /// </summary>
        private View CreateStack(ProductRecommendationModel item)
        {
            StackLayout stack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5, 0, 5, 0),
                BindingContext = new PLAN_ID_MODEL { PLAND_ID = item.PlanID }
            };

            GridRadius gridRadius = new GridRadius()
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                RoundedCornerRadius = 10,
            };

            // Android tablets alone get the smaller corner radius of 4.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet) //Used Tablet
            {
                gridRadius.Margin = new Thickness(0, 0, 0, 0);
                gridRadius.RoundedCornerRadius = 4;
            }

            stack.Children.Add(gridRadius);

            Grid ProductGrid = new Grid()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 265,
                RowSpacing = 0
            };

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ProductGrid.WidthRequest = 400;
            }

            ProductGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ProductGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(225, GridUnitType.Absolute) });
            }
            else
            {
                ProductGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(149.06, GridUnitType.Absolute) });
            }

            // The title row sizes to its text, the description row takes the remaining height, and
            // the two bars are fixed at 40 each.
            ProductGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            ProductGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            ProductGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            ProductGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            gridRadius.Children.Add(ProductGrid);

            CachedImage ImageProduct = new CachedImage
            {
                Source = item.Image,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                LoadingPlaceholder = "default_Product",
                ErrorPlaceholder = "default_Product"
            };

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ImageProduct.WidthRequest = 400;
            }
            else
            {
                ImageProduct.WidthRequest = 265;
            }
            ProductGrid.Children.Add(ImageProduct, 0, 0);

            Label Title = new Label() { Text = item.Title, Margin = new Thickness(10, 10, 10, 20), FontSize = 30, Style = (Style)Application.Current.Resources["labelBoldStyle"], TextColor = Color.FromHex("#0A5DAB") };
            ProductGrid.Children.Add(Title, 0, 1);

            StackLayout StackDescription = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(0, 0, 0, 20), Spacing = 5 };
            ProductGrid.Children.Add(StackDescription, 0, 2);

            StackLayout StackDescription1 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            StackDescription.Children.Add(StackDescription1);
            StackDescription1.Children.Add(IconBullet());
            Label Description1 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Application.Current.Resources["labelBoldStyle"], Text = item.Description1 };
            StackDescription1.Children.Add(Description1);

            StackLayout StackDescription2 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            StackDescription.Children.Add(StackDescription2);
            StackDescription2.Children.Add(IconBullet());
            Label Description2 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Application.Current.Resources["labelBoldStyle"], Text = item.Description2 };
            StackDescription2.Children.Add(Description2);

            StackLayout StackDescription3 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            StackDescription.Children.Add(StackDescription3);
            StackDescription3.Children.Add(IconBullet());
            Label Description3 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Application.Current.Resources["labelBoldStyle"], Text = item.Description3 };
            StackDescription3.Children.Add(Description3);

            StackLayout StackDescription4 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            StackDescription.Children.Add(StackDescription4);
            StackDescription4.Children.Add(IconBullet());
            Label Description4 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Application.Current.Resources["labelBoldStyle"], Text = item.Description4 };
            StackDescription4.Children.Add(Description4);

            StackLayout StackPrice = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, 0) };
            ProductGrid.Children.Add(StackPrice, 0, 3);

            StackLayout StackBackgroundPrice = new StackLayout() { Margin = new Thickness(0, 0, 0, 0), BackgroundColor = Color.FromHex("#00a6e6"), HeightRequest = 40 };
            StackPrice.Children.Add(StackBackgroundPrice);

            // The premium comes from RecomData by position itemCount, not from item, so it is
            // correct only while that position and the card's plan agree after LoadData's
            // reordering.
            Label LBLPrice = new Label { Margin = new Thickness(0, 5, 0, 0), FontSize = 28, HorizontalOptions = LayoutOptions.CenterAndExpand, Style = (Style)Application.Current.Resources["labelBoldStyle"], Text = "เบี้ยประกันปีละ " + PublicClassConvert.TextCommaInt(RecomData.V_PRODUCT_RECOMMEND_Collection[itemCount].PREMIUM.ToString()) + " บาท", TextColor = Color.White };
            StackBackgroundPrice.Children.Add(LBLPrice);

            StackLayout StackMore = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, 0) };
            ProductGrid.Children.Add(StackMore, 0, 4);

            StackLayout StackBackgroundMore = new StackLayout() { Margin = new Thickness(0, 0, 0, 0), BackgroundColor = Color.FromHex("#0057a8"), HeightRequest = 40 };
            StackMore.Children.Add(StackBackgroundMore);

            Label LBLMore = new Label { Margin = new Thickness(0, 5, 0, 0), FontSize = 32, HorizontalOptions = LayoutOptions.CenterAndExpand, Style = (Style)Application.Current.Resources["labelBoldStyle"], Text = "สนใจผลิตภัณฑ์", TextColor = Color.White };
            StackBackgroundMore.Children.Add(LBLMore);

            // The flag is cleared before the URL opens and set again afterwards. A missing or
            // relative URL fails TryCreate and the tap does nothing.
            StackBackgroundMore.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () =>
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    if (Uri.TryCreate(item.URL, UriKind.Absolute, out Uri productUri))
                    {
                        Device.OpenUri(productUri);
                    }
                    FlagClick = true;
                }
            }
            )});

            return stack;
        }
        #endregion

        /// <summary>
        /// Shows the tapped stack at full opacity and dims every other child of stackMain to 0.5.
        /// The sender must be a StackLayout; otherwise sdr is null and the first assignment throws.
        /// </summary>
        void Tgr_Tapped(object sender, EventArgs e)
        {
            var sdr = sender as StackLayout;
            sdr.Opacity = 1;

            foreach (var item in stackMain.Children)
            {
                if (item == sdr)
                {
                    item.Opacity = 1;
                }
                else
                {
                    item.Opacity = 0.5;
                }
            }
        }

        #region << [F5] ฟังก์ชั่น IconBullet >>
        /// <summary>
        /// A new Image is built on each call because a view can belong to only one parent, and each
        /// description row needs its own bullet.
        /// </summary>
        private Image IconBullet()
        {
            Image Image = new Image
            {
                WidthRequest = 15,
                HeightRequest = 15,
                Margin = new Thickness(0, 2, 0, 0),
                VerticalOptions = LayoutOptions.Start
            };

            Image.Source = "VectorSmart1";

            return Image;
        }
        #endregion

        void Product_List_ItemAppearing(CardsView view, ItemAppearingEventArgs args)
        {
            var index = view.SelectedIndex;
        }

        /// <summary>
        /// Opens the string passed as the tap's CommandParameter. Empty or null values are skipped,
        /// but a malformed string makes the Uri constructor throw, unlike the TryCreate check in
        /// CreateStack.
        /// </summary>
        private void ProductDetail_Tapped(object sender, EventArgs e)
        {
            var para = (e as TappedEventArgs).Parameter as string;

            if (string.IsNullOrEmpty(para) == false)
            {
                Device.OpenUri(new Uri(para));
            }
        }
    }
}
