/*
 * Shows retirement insurance plans recommended for a monthly pension amount, in the order of the
 * caller's plan list. The constructor takes that list and the calculation parameters, seeds
 * Premium from PENSION_PER_MONTH and keeps a clone in OldPremium. Each time the page appears,
 * LoadData posts ParamData to the service, keeps only plans present in both sources and binds them
 * to Product_List. Tapping editprice opens RetirePopup on the shared Premium object. When the
 * popup closes, Popup_Disappearing keeps the new amount or restores the old one, writes it back
 * into ParamData and reloads. FlagClick is shared by both tap handlers so a second tap is ignored
 * while one is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetireSearch : ContentPage
    {
        /// <summary>
        /// Candidate plans supplied by the caller; their order decides the display order after
        /// LoadData filters them.
        /// </summary>
        private List<ProductRecommendationModel> PlanData;
        /// <summary>
        /// Last successful service response, reordered by LoadData. CreateStack reads premiums from
        /// it, so it must be loaded before any card is built.
        /// </summary>
        private V_PRODUCT_MODEL RecomData;
        private V_CAL_PREM_MODEL ParamData;

        /// <summary>
        /// Working pension amount; the same instance is handed to RetirePopup and read back in
        /// Popup_Disappearing.
        /// </summary>
        private PREMIUM_VALUE_MODEL Premium;
        /// <summary>
        /// Snapshot of the last accepted amount, used to restore Premium when the popup leaves
        /// PremiumRe at zero.
        /// </summary>
        private PREMIUM_VALUE_MODEL OldPremium;


        /// <summary>
        /// Shared guard for the edit and buy taps: cleared while a handler runs so repeated taps do
        /// nothing until it is set back.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Index into RecomData.V_PRODUCT_RECOMMEND_Collection that CreateStack reads the premium
        /// from; LoadData resets it to 0.
        /// </summary>
        private int itemCount = 0;

        public RetireSearch(List<ProductRecommendationModel> _planData, V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            // Keeps content out of notches and home-indicator areas on iOS.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "RetireSearch", this);
            BindingContext = TabMenuModel;

            ParamData = new V_CAL_PREM_MODEL();
            ParamData = _data;

            PlanData = new List<ProductRecommendationModel>();
            PlanData = _planData;

            Premium = new PREMIUM_VALUE_MODEL();
            // PENSION_PER_MONTH must have a value here; calling .Value on an empty nullable throws
            // before the page finishes constructing.
            Premium.PremiumRe = ParamData.PENSION_PER_MONTH.Value;

            OldPremium = new PREMIUM_VALUE_MODEL();
            // Cloned rather than assigned, so later changes to Premium made through the popup do
            // not also change the snapshot.
            OldPremium = Premium.Clone() as PREMIUM_VALUE_MODEL;


            // Android and iOS tablets get the same larger labels and a 35-unit edit icon, while
            // iOS phones get a 25-unit icon. Android phones keep the sizes set in XAML.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                lb1.FontSize = 32;
                lb1.Margin = new Thickness(20, 30, 0, 0);

                lb2.FontSize = 32;
                lb2.Margin = new Thickness(-120, 30, 0, 0);


                editprice.HeightRequest = 35;
                editprice.WidthRequest = 35;
            }

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                editprice.WidthRequest = 25;
                editprice.HeightRequest = 25;
            }

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                lb1.FontSize = 32;
                lb1.Margin = new Thickness(20, 30, 0, 0);

                lb2.FontSize = 32;
                lb2.Margin = new Thickness(-120, 30, 0, 0);


                editprice.HeightRequest = 35;
                editprice.WidthRequest = 35;
            }

            editprice.GestureRecognizers.Add(
            new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // While the popup push is awaited, FlagClick stays false, so a double tap
                    // cannot open two popups; it is set back once PushPopupAsync returns.
                    if (FlagClick)
                    {
                        FlagClick = false;

                        var popup = new RetirePopup(Premium);

                        // Subscribed before pushing so the close of this popup instance always
                        // triggers the reload logic.
                        popup.Disappearing += (sender, e) =>
                        {
                            Popup_Disappearing(sender, e);
                        };

                        await Navigation.PushPopupAsync(popup);

                        FlagClick = true;

                    }

                })
            });
        }

        /// <summary>
        /// Runs on every appearance, so the list is fetched again whenever the page becomes
        /// visible.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await LoadData();
        }

        /// <summary>
        /// Fetches recommendations for ParamData and binds the plans found in both the service
        /// reply and PlanData. Each failure path shows one alert and leaves the previous list in
        /// place. The loading indicator is hidden in finally, so it also closes after the early
        /// return and after exceptions.
        /// </summary>
        private async System.Threading.Tasks.Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                // Refreshes the displayed amount before the call, so the label matches the value
                // being sent even if the request fails.
                lb2.Text = PublicClassConvert.TextCommaInt(Premium.PremiumRe.ToString()) + " บาท";

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CalRecommendProduct/", ParamData);

                // Invalid JSON makes Parse throw, which lands in the catch below rather than in
                // the null check.
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // The status token is compared as text; a JSON boolean true prints as "True",
                    // so a string "true" from the service would not match.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            RecomData = new V_PRODUCT_MODEL();
                            RecomData = Newtonsoft.Json.JsonConvert.DeserializeObject<V_PRODUCT_MODEL>(jsonDoc["output"].ToString());

                            if (RecomData.ProcessResult.Successed)
                            {
                                if (RecomData.V_PRODUCT_RECOMMEND_Collection != null)
                                {
                                    if (RecomData.V_PRODUCT_RECOMMEND_Collection.Count > 0)
                                    {
                                        //Swap Data
                                        stackMain.Children.Clear();
                                        // The list is rebuilt from scratch, so the premium index
                                        // starts again at the first recommendation.
                                        itemCount = 0;

                                        // Get the planList once to avoid multiple executions
                                        var planList = RecomData.V_PRODUCT_RECOMMEND_Collection.Select(x => x.PLAN_ID.Trim().ToUpper());

                                        // Filtering the PlanData based on planList
                                        var planMatching = PlanData.Where(planRow => planList.Any(x => x == planRow.PlanID.Trim().ToUpper()));

                                        // Get the new sorted list of PlanIDs
                                        var newSortPlanList = planMatching.Select(x => x.PlanID.Trim().ToUpper()).ToList();

                                        // Filtering and sorting RecomData.V_PRODUCT_RECOMMEND_Collection
                                        RecomData.V_PRODUCT_RECOMMEND_Collection = RecomData.V_PRODUCT_RECOMMEND_Collection
                                                                                        .Where(p => newSortPlanList.Any(x => x == p.PLAN_ID.Trim().ToUpper()))
                                                                                        .Select(p => p.SetSequene(newSortPlanList.IndexOf(p.PLAN_ID.Trim().ToUpper())))
                                                                                        .OrderBy(y => y.Sequene)
                                                                                        .ToList();

                                        // Where never returns null, so only the Any check decides
                                        // this branch. Because planMatching is a deferred query
                                        // over PlanData, the later uses enumerate it again.
                                        if (planMatching != null && planMatching.Any())
                                        {
                                            //UPDATE PREMIUM & PRODUCT NAME
                                            ProductRecommendationUtility.ModifyProductPremium(ref planMatching, RecomData);

                                            // ModifyProductPremium receives RecomData after it has
                                            // been filtered and sorted to follow planMatching
                                            // order. Example: service returns B, A, C and PlanData
                                            // holds A, B, D, so both sequences become A, B, and C
                                            // and D are dropped. IDs are matched after Trim and
                                            // ToUpper, so " a" and "A" count as equal.
                                            Product_List.ItemsSource = planMatching;

                                        }
                                        else
                                        {
                                            // No plan from the caller matched the service result;
                                            // returning here still runs finally.
                                            await DisplayAlert("แจ้งเตือน", "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // Service succeeded but returned an empty recommendation
                                        // list; its own not-found message is shown.
                                        await DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND, "OK");
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND, "OK");
                                }
                            }
                            else
                            {
                                // Shows the service-side error text when ProcessResult reports
                                // failure.
                                await DisplayAlert("แจ้งเตือน", RecomData.ProcessResult.ErrorMessage, "OK");
                            }
                        }
                        else
                        {
                            // Status was true but output was blank or whitespace.
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                        }
                    }
                    else
                    {
                        // A status other than "True" shows the service's textError appended to a
                        // fixed prefix. If textError is missing, the lookup returns null and
                        // ToString throws, which sends control to the catch below.
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                }
            }
            catch (Exception ex)
            {
                // Catches any failure from the request, parsing or deserialization and shows one
                // generic retry message; the exception itself is not used.
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one plan card: an outer horizontal stack tagged with the plan ID, a rounded
        /// background and a white grid. The grid has five rows: image, title, four bullet
        /// descriptions, a premium bar and a buy bar. Image and width sizes grow on tablets (400
        /// against 265, image row 225 against 149.06).
        /// </summary>
        private View CreateStack(ProductRecommendationModel item)
        {
            var itemStack = new StackLayout();

            itemStack.Orientation = StackOrientation.Horizontal;
            itemStack.Margin = new Thickness(5, 0, 5, 0);
            itemStack.BindingContext = new PLAN_ID_MODEL() { PLAND_ID = item.PlanID };

            itemStack.Children.Add(new GridRadius()
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RoundedCornerRadius = 10,
            });

            // Taken back from Children[0] because it was added just above; the cast depends on
            // that being the first child.
            var bgStack = (GridRadius)itemStack.Children[0];

            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                bgStack.Margin = new Thickness(0, 0, 0, 0);
                bgStack.RoundedCornerRadius = 4;
            }

            bgStack.Children.Add(new Grid()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 265,
                RowSpacing = 0
            });

            // Same pattern: the white grid is the first and only child added to the rounded
            // background.
            var contentGrid = (Grid)bgStack.Children[0];

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                contentGrid.WidthRequest = 400;
            }

            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(225) });
            }
            else
            {
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(149.06) });
            }
            // Title row sizes to its text, the description row takes the remaining height, and the
            // two 40-unit rows hold the coloured bars.
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });



            // Adding image
            var image = new CachedImage()
            {
                Source = item.Image,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                LoadingPlaceholder = ImageSource.FromFile("default_Product"),
                ErrorPlaceholder = ImageSource.FromFile("default_Product")
            };

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                image.WidthRequest = 400;
            }
            else
            {
                image.WidthRequest = 265;
            }

            contentGrid.Children.Add(image, 0, 0);

            var titleLabel = new Label() { Text = item.Title, Margin = new Thickness(10, 10, 10, 20) };
            titleLabel.FontSize = 30;
            titleLabel.Style = (Style)Application.Current.Resources["labelBoldStyle"];
            titleLabel.TextColor = Color.FromHex("#0A5DAB");

            contentGrid.Children.Add(titleLabel, 0, 1);

            var itemData = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(0, 0, 0, 20), Spacing = 5 };

            contentGrid.Children.Add(itemData, 0, 2);

            var detailStack1 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            itemData.Children.Add(detailStack1);

            detailStack1.Children.Add(IconBullet());

            var descriptionLabel1 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0)
            };


            descriptionLabel1.Style = (Style)Application.Current.Resources["labelBoldStyle"];
            descriptionLabel1.Text = item.Description1;

            detailStack1.Children.Add(descriptionLabel1);

            var detailStack2 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            itemData.Children.Add(detailStack2);

            detailStack2.Children.Add(IconBullet());

            var descriptionLabel2 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0)
            };

            descriptionLabel2.Style = (Style)Application.Current.Resources["labelBoldStyle"];
            descriptionLabel2.Text = item.Description2;

            detailStack2.Children.Add(descriptionLabel2);

            var detailStack3 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            itemData.Children.Add(detailStack3);

            detailStack3.Children.Add(IconBullet());

            var descriptionLabel3 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0)
            };

            descriptionLabel3.Style = (Style)Application.Current.Resources["labelBoldStyle"];
            descriptionLabel3.Text = item.Description3;

            detailStack3.Children.Add(descriptionLabel3);

            var detailStack4 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            itemData.Children.Add(detailStack4);

            detailStack4.Children.Add(IconBullet());

            var descriptionLabel4 = new Label
            {
                Margin = new Thickness(0, 0, 0, 0)
            };

            descriptionLabel4.Style = (Style)Application.Current.Resources["labelBoldStyle"];
            descriptionLabel4.Text = item.Description4;

            detailStack4.Children.Add(descriptionLabel4);

            var totalStack = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, 0) };

            contentGrid.Children.Add(totalStack, 0, 3);

            var detailStack5 = new StackLayout { Margin = new Thickness(0, 0, 0, 0) };
            detailStack5.BackgroundColor = Color.FromHex("#00a6e6");
            detailStack5.HeightRequest = 40;

            totalStack.Children.Add(detailStack5);

            var totalLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0)
            };
            totalLabel.FontSize = 28;
            totalLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            totalLabel.Style = (Style)Application.Current.Resources["labelBoldStyle"];
            // The premium comes from RecomData at itemCount, not from the item argument. RecomData
            // must be loaded and itemCount must be a valid index, or the indexer throws.
            totalLabel.Text = "เบี้ยประกันปีละ " + PublicClassConvert.TextCommaInt(RecomData.V_PRODUCT_RECOMMEND_Collection[itemCount].PREMIUM.ToString()) + " บาท";
            totalLabel.TextColor = Color.White;
            detailStack5.Children.Add(totalLabel);

            var buyStack = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, 0) };

            contentGrid.Children.Add(buyStack, 0, 4);

            var detailStack6 = new StackLayout { Margin = new Thickness(0, 0, 0, 0) };
            detailStack6.BackgroundColor = Color.FromHex("#0057a8");
            detailStack6.HeightRequest = 40;

            buyStack.Children.Add(detailStack6);

            var buyLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0)
            };
            buyLabel.FontSize = 32;
            buyLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            buyLabel.Style = (Style)Application.Current.Resources["labelBoldStyle"];
            buyLabel.Text = "สนใจผลิตภัณฑ์";
            buyLabel.TextColor = Color.White;
            detailStack6.Children.Add(buyLabel);

            detailStack6.GestureRecognizers.Add(
                        new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                if (FlagClick)
                                {
                                    FlagClick = false;

                                    // Only an absolute URL opens a browser; an empty or relative
                                    // URL makes the tap do nothing. FlagClick is still restored
                                    // either way.
                                    if (Uri.TryCreate(item.URL, UriKind.Absolute, out Uri productUri))
                                    {
                                        Device.OpenUri(productUri);
                                    }

                                    FlagClick = true;
                                }
                            })
                        });

            return itemStack;
        }

        /// <summary>
        /// Highlights the tapped row in stackMain at full opacity and dims every other row to 0.5.
        /// The sender must be a StackLayout, since a null result from the cast would throw on the
        /// Opacity set.
        /// </summary>
        void Tgr_Tapped(object sender, EventArgs e)
        {
            StackLayout stackSelected = sender as StackLayout;

            stackSelected.Opacity = 1;

            foreach (View stackRow in stackMain.Children)
            {
                if (stackRow == stackSelected)
                {
                    stackRow.Opacity = 1;
                }
                else
                {
                    stackRow.Opacity = 0.5;
                }
            }
        }

        /// <summary>
        /// Commits the popup's amount when PremiumRe is non-zero, otherwise reverts to the last
        /// accepted amount; both paths copy the result into ParamData.PENSION_PER_MONTH and reload.
        /// Example: the old value is 20,000 and the popup leaves 0, so the label shows 20,000 and
        /// the search runs with 20,000.
        /// </summary>
        private async void Popup_Disappearing(object sender, EventArgs e)
        {
            if (Premium.PremiumRe != 0)
            {
                lb2.Text = PublicClassConvert.TextCommaInt(Premium.PremiumRe.ToString()) + " บาท";

                // The new amount becomes the restore point for the next popup.
                OldPremium = Premium.Clone() as PREMIUM_VALUE_MODEL;

                ParamData.PENSION_PER_MONTH = Premium.PremiumRe;

                await LoadData();
            }
            else
            {
                lb2.Text = PublicClassConvert.TextCommaInt(OldPremium.PremiumRe.ToString()) + " บาท";

                // Premium becomes a fresh clone, so the next popup receives a new object rather
                // than the snapshot itself.
                Premium = OldPremium.Clone() as PREMIUM_VALUE_MODEL;

                ParamData.PENSION_PER_MONTH = Premium.PremiumRe;

                await LoadData();
            }
        }

        /// <summary>
        /// Returns a new 15x15 bullet on each call, because each description row needs its own
        /// child view.
        /// </summary>
        private Image IconBullet()
        {
            var icon = new Image()
            {
                Margin = new Thickness(0, 2, 0, 0),
                HeightRequest = 15,
                Source = "VectorSmart1",
                WidthRequest = 15,
                VerticalOptions = LayoutOptions.Start,
            };

            return icon;
        }

        private void Product_List_ItemAppearing(PanCardView.CardsView view, PanCardView.EventArgs.ItemAppearingEventArgs args)
        {
            int index = view.SelectedIndex;
        }

        /// <summary>
        /// Opens the URL passed as the tap's command parameter, skipping null or empty values. A
        /// non-empty string that is not a valid absolute URI makes the Uri constructor throw.
        /// </summary>
        private void ProductDetail_Tapped(object sender, EventArgs e)
        {
            var url = (e as TappedEventArgs).Parameter as string;

            if (!string.IsNullOrEmpty(url))
            {
                Device.OpenUri(new Uri(url));
            }
        }
    }
}
