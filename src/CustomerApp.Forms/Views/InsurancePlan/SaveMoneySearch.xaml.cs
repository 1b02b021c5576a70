/*
 * Builds a page that posts the caller's premium calculation request to a recommendation service,
 * keeps only the returned plans that appear in the caller's plan list, and shows them as cards
 * along with a premium amount. The constructor stores both inputs, sizes controls per platform and
 * idiom, and wires taps on the edit and info icons. LoadData runs on every appearance and again
 * whenever SaveMoneyPopup disappears, after Popup_Disappearing has written the chosen premium into
 * ParamData.PREMIUM. The fields Premium, OldPremium and ParamData carry the amount between the
 * popup, the label and the next request. FlagClick is a single guard shared by every tap handler.
 */
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static PanCardView.CoverFlowView;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveMoneySearch : ContentPage
    {
        /// <summary>
        /// Caller-supplied plan list; its order decides the display order of the recommended plans.
        /// </summary>
        List<ProductRecommendationModel> PlanData;
        /// <summary>
        /// Last response deserialized from the service; replaced on each successful load.
        /// </summary>
        V_PRODUCT_MODEL RecomData;
        /// <summary>
        /// Request body for the service; PREMIUM is overwritten by Popup_Disappearing, so the next
        /// LoadData sends the edited amount.
        /// </summary>
        V_CAL_PREM_MODEL ParamData;

        /// <summary>
        /// Passed to SaveMoneyPopup; Popup_Disappearing reads its PremiumSave after the popup
        /// closes, and LoadData sets it to the displayed amount.
        /// </summary>
        PREMIUM_VALUE_MODEL Premium;
        /// <summary>
        /// Fallback snapshot restored when Premium.PremiumSave is 0 after the popup closes.
        /// </summary>
        PREMIUM_VALUE_MODEL OldPremium;
        /// <summary>
        /// Shared guard: each tap handler clears it while handling and sets it back, so taps that
        /// arrive in between are ignored.
        /// </summary>
        bool FlagClick = true;
        int itemCount = 0;
        public SaveMoneySearch(List<ProductRecommendationModel> _planData, V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            // Builds the responsive main menu for this page and binds the page to it.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "SaveMoneySearch", this);
            BindingContext = TabMenuModel;

            // The fresh instance is overwritten at once by the caller's argument; the same holds
            // for PlanData below.
            ParamData = new V_CAL_PREM_MODEL();
            ParamData = _data;

            PlanData = new List<ProductRecommendationModel>();
            PlanData = _planData;

            Premium = new PREMIUM_VALUE_MODEL();
            OldPremium = new PREMIUM_VALUE_MODEL();
            // Snapshot of Premium as newly constructed, taken before LoadData has set any amount.
            OldPremium = (PREMIUM_VALUE_MODEL)Premium.Clone();


            // Android and iOS tablets get identical larger fonts and icon sizes; these values must
            // be kept in sync.
            if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                lb1.FontSize = 32;
                lb2.FontSize = 32;
                lb2.Margin = new Thickness(10, 0, 0, 0);
                i.HeightRequest = 30;
                i.WidthRequest = 30;
                editprice.HeightRequest = 35;
                editprice.WidthRequest = 35;
                i.Margin = new Thickness(5, -5, 0, 0);


            }

            // iOS phones only shrink the edit icon; labels keep their XAML sizes.
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone)
            {
               
                editprice.WidthRequest = 25;
                editprice.HeightRequest = 25;
            }

            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {

                lb1.FontSize = 32;
                lb2.FontSize = 32;
                lb2.Margin = new Thickness(10, 0, 0, 0);
                i.HeightRequest = 30;
                i.WidthRequest = 30;
                editprice.HeightRequest = 35;
                editprice.WidthRequest = 35;
                i.Margin = new Thickness(5, -5, 0, 0);


            }

            // The Disappearing handler is attached before the push, so closing the popup always
            // triggers Popup_Disappearing and a reload. FlagClick stays false until PushPopupAsync
            // completes, which blocks a second popup from a double tap.
            editprice.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
              {
                  if (FlagClick)
                  {
                      FlagClick = false;
                      SaveMoneyPopup popup = new SaveMoneyPopup(Premium);
                      popup.Disappearing += Popup_Disappearing;
                      await Navigation.PushPopupAsync(popup, true);
                      FlagClick = true;
                  }
              })
            });

            // Opens the information popup; no premium state is passed or read back.
            i.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        Navigation.PushPopupAsync(new SaveMoneyPopup1(), true);
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// Runs the service call each time the page appears, so the list is rebuilt rather than
        /// cached.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadData();
        }
        /// <summary>
        /// Runs a chain of checks on the response: JSON present, status "True", non-empty output,
        /// ProcessResult.Successed, then a non-null, non-empty collection. Any failed check shows
        /// an alert and leaves the current cards and label unchanged.
        /// </summary>
        private async Task LoadData()
        {

            try
            {
                // Shown before the request; the finally block hides it on every exit, including
                // the early return and exceptions.
                await PopupExtension.ShowLoading();
                // Sends ParamData to the CalRecommendProduct endpoint and receives the raw JSON
                // text.
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CalRecommendProduct/", ParamData);
                var jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // Compared as text, so a JSON boolean true, which renders as "True", passes
                    // here.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            RecomData = new V_PRODUCT_MODEL();
                            // "output" holds the serialized V_PRODUCT_MODEL; the instance created
                            // on the line above is replaced.
                            RecomData = Newtonsoft.Json.JsonConvert.DeserializeObject<V_PRODUCT_MODEL>(jsonDoc["output"].ToString());

                            if (RecomData.ProcessResult.Successed)
                            {
                                if (RecomData.V_PRODUCT_RECOMMEND_Collection != null)
                                {
                                    if (RecomData.V_PRODUCT_RECOMMEND_Collection.Count > 0)
                                    {
                                            // Clears any earlier content before the new result is
                                            // applied and resets the counter.
                                            stackMain.Children.Clear();
                                            itemCount = 0;

                                            // IDs are trimmed and upper-cased on both sides, so "
                                            // sp01" from the service matches "SP01" in PlanData.
                                            var planList = RecomData.V_PRODUCT_RECOMMEND_Collection.Select(x => x.PLAN_ID.Trim().ToUpper());
                                            // Keeps PlanData's order while limiting it to plans
                                            // the service returned. This is a deferred query,
                                            // evaluated again each time it is enumerated.
                                            var planMatching = PlanData.Where(planRow => planList.Any(x => x == planRow.PlanID.Trim().ToUpper()));
                                            // Materialized list of matched IDs in PlanData order;
                                            // each ID's index becomes its sort key.
                                            var newSortPlanList = planMatching.Select(x => x.PlanID.Trim().ToUpper()).ToList();

                                            // Drops service entries missing from PlanData and
                                            // orders the rest by their position in PlanData.
                                            // Example: PlanData [B, A] and service [A, C, B] give
                                            // newSortPlanList [B, A]; C is dropped, B gets Sequene
                                            // 0 and A gets 1, so the result is [B, A]. A
                                            // duplicated ID takes the index of its first
                                            // occurrence.
                                            RecomData.V_PRODUCT_RECOMMEND_Collection = RecomData.V_PRODUCT_RECOMMEND_Collection
                                                .Where(p => newSortPlanList.Any(x => x == p.PLAN_ID.Trim().ToUpper()))
                                                    .Select(p => p.SetSequene(newSortPlanList.IndexOf(p.PLAN_ID.Trim().ToUpper())))
                                                .OrderBy(y => y.Sequene)
                                                .ToList();

                                            // No overlap between the service plans and PlanData
                                            // ends the load after the alert, and lb2 keeps its
                                            // previous text.
                                            if (planMatching != null && planMatching.Any())
                                            {
                                                // The cards view receives the deferred query, so the
                                                // matching runs again whenever the view enumerates
                                                // it.
                                                Product_List.ItemsSource = planMatching;
                                            }
                                            else
                                            {
                                                await this.DisplayAlert("แจ้งเตือน", "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                                                return;
                                            }

                                        // The service recommendation is written first, then one of
                                        // the branches below overwrites it.
                                        lb2.Text = PublicClassConvert.TextCommaInt(RecomData.PREMIUM_SAV_RECOMMAND_FIX.ToString()) + " บาท";

                                        // A premium chosen by the user takes precedence over the
                                        // service recommendation. Premium is synchronized so the
                                        // next popup opens with the amount shown. Example: PREMIUM
                                        // 12000 sets PremiumSave to 12000 and the label to that
                                        // amount.
                                        if (ParamData.PREMIUM != null)
                                        {
                                            Premium.PremiumSave = (long)ParamData.PREMIUM;
                                            lb2.Text = PublicClassConvert.TextCommaInt(((long)ParamData.PREMIUM).ToString()) + " บาท";
                                        }
                                        else
                                        {
                                            Premium.PremiumSave = RecomData.PREMIUM_SAV_RECOMMAND_FIX.Value;
                                            lb2.Text = PublicClassConvert.TextCommaInt(((long)RecomData.PREMIUM_SAV_RECOMMAND_FIX).ToString()) + " บาท";
                                        }
                                    }
                                    else
                                    {
                                        // Empty collection: the service's own not-found message is
                                        // shown.
                                        await this.DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND, "OK");
                                    }
                                }
                                else
                                {
                                    await this.DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND, "OK");
                                }
                            }
                            else
                            {
                                await this.DisplayAlert("แจ้งเตือน", RecomData.ProcessResult.ErrorMessage, "OK");
                            }
                        }
                        else
                        {
                            await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                        }
                    }
                    else
                    {
                        // The service reported a failure; its textError is appended to the alert
                        // text.
                        await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
                else
                {
                    await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                }
            }
            catch (Exception ex)
            {
                // Catches parse, network and missing-token failures alike and shows one generic
                // retry message.
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one plan card in four grid rows: an image with fixed height (225 on tablet,
        /// 149.06 otherwise), an auto-sized title, a star row with four bulleted descriptions, and
        /// a 40-unit button bar. The returned horizontal StackLayout wraps a rounded GridRadius
        /// that holds the grid.
        /// </summary>
        Xamarin.Forms.View CreateStack(ProductRecommendationModel item)
        {
            StackLayout stackCenter = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackCenter.Margin = new Thickness(5, 0, 5, 0);
            // Carries the plan ID as binding context so handlers that receive this stack can tell
            // which plan it is.
            stackCenter.BindingContext = new PLAN_ID_MODEL { PLAND_ID = item.PlanID };

            GridRadius gridProduct = new GridRadius()
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RoundedCornerRadius = 10
            };
            // Android tablets use a smaller corner radius than the default 10.
            if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                gridProduct.Margin = new Thickness(0, 0, 0, 0);
                gridProduct.RoundedCornerRadius = 4;
            }
            stackCenter.Children.Add(gridProduct);
            Grid grid = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 265,
                RowSpacing = 0
            };
            // Tablet cards are 400 wide instead of 265, and the image below matches that width.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                grid.WidthRequest = 400;
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(225, GridUnitType.Absolute) });
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(149.06, GridUnitType.Absolute) });
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            gridProduct.Children.Add(grid);

            CachedImage image = new CachedImage
            {
                Source = item.Image,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill,
                LoadingPlaceholder = ImageSource.FromFile("default_Product"),
                ErrorPlaceholder = ImageSource.FromFile("default_Product"),

            };
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                image.WidthRequest = 400;
            }
            else
            {
                image.WidthRequest = 265;
            }
            grid.Children.Add(image, 0, 0);

            Label label = new Label()
            {
                Text = item.Title,
                Margin = new Thickness(10, 10, 10, 20),
                FontSize = 30,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"],
                TextColor = Color.FromHex("#0A5DAB")
            };
            grid.Children.Add(label, 0, 1);
            // Column of the four bullet rows; StartAndExpand keeps them at the top of the star
            // row.
            StackLayout gridPay = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(0, 0, 0, 20),Spacing = 5};

            grid.Children.Add(gridPay, 0, 2);

            StackLayout sl1 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };

            sl1.Children.Add(IconBullet());
            Label l1 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"] };
            l1.Text = item.Description1;
            sl1.Children.Add(l1);
            gridPay.Children.Add(sl1);

            StackLayout sl2 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };

            sl2.Children.Add(IconBullet());
            Label l2 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"] };
            l2.Text = item.Description2;
            sl2.Children.Add(l2);
            gridPay.Children.Add(sl2);

            StackLayout sl3 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };

            sl3.Children.Add(IconBullet());
            Label l3 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"] };
            l3.Text = item.Description3;
            sl3.Children.Add(l3);
            gridPay.Children.Add(sl3);

            StackLayout sl4 = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };
            sl4.Children.Add(IconBullet());
            Label l4 = new Label { Margin = new Thickness(0, 0, 0, 0), Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"] };
            l4.Text = item.Description4;
            sl4.Children.Add(l4);
            gridPay.Children.Add(sl4);

            StackLayout gd = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, 0) };

            grid.Children.Add(gd, 0, 3);

            // Coloured bar holding the button text; the tap recognizer sits on the bar, so the
            // whole bar is clickable.
            StackLayout gp = new StackLayout
            {
                Margin = new Thickness(0, -3, 0, 0),
                BackgroundColor = Color.FromHex("#0057a8"),
                VerticalOptions = LayoutOptions.End
            };

            gd.Children.Add(gp);
            Label gt = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                FontSize = 32,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelBoldStyle"],
                Text = "สนใจผลิตภัณฑ์",
                TextColor = Color.White
            };
            gp.Children.Add(gt);

            gp.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // Only absolute, well-formed URLs open the browser; a relative, empty or
                        // malformed URL does nothing.
                        if (Uri.TryCreate(item.URL, UriKind.Absolute, out Uri productUri))
                        {
                            Device.OpenUri(productUri);
                        }
                        FlagClick = true;
                    }
                })
            });

            return stackCenter;

        }
        /// <summary>
        /// Runs after SaveMoneyPopup closes. A nonzero PremiumSave becomes the new premium. Zero
        /// restores the snapshot from OldPremium, which is re-cloned so later edits do not change
        /// the snapshot. Both paths write ParamData.PREMIUM and reload, so the request and the
        /// label stay in agreement.
        /// </summary>
        private async void Popup_Disappearing(object sender, EventArgs e)
        {
            if (Premium.PremiumSave != 0)
            {
                lb2.Text = PublicClassConvert.TextCommaInt(Premium.PremiumSave.ToString()) + " บาท";
                ParamData.PREMIUM = Premium.PremiumSave;
                await LoadData();
            }
            else
            {
                lb2.Text = PublicClassConvert.TextCommaInt(OldPremium.PremiumSave.ToString()) + " บาท";

                Premium = (PREMIUM_VALUE_MODEL)OldPremium.Clone();
                ParamData.PREMIUM = Premium.PremiumSave;
                await LoadData();
            }
        }

        /// <summary>
        /// Highlights the tapped StackLayout at full opacity and dims every other child of
        /// stackMain to 0.5; it assumes the sender is a StackLayout.
        /// </summary>
        private void Tgr_Tapped(object sender, EventArgs e)
        {
            var grid = sender as StackLayout;
            grid.Opacity = 1;

            foreach (var item in stackMain.Children)
            {
                if (item == grid)
                {
                    item.Opacity = 1;
                }
                else
                {
                    item.Opacity = 0.5;
                }
            }
        }
        /// <summary>
        /// Returns a new bullet image on each call, because one view instance cannot sit in several
        /// parents.
        /// </summary>
        private Image IconBullet()
        {
            Image image = new Image { Margin = new Thickness(0, 2, 0, 0) };
            image.HeightRequest = 15;
            image.Source = "VectorSmart1";
            image.WidthRequest = 15;
            image.VerticalOptions = LayoutOptions.Start;
            return image;
        }
        private void Product_List_ItemAppearing(PanCardView.CardsView view, PanCardView.EventArgs.ItemAppearingEventArgs args)
        {
            var selectedIndex = view.SelectedIndex;
        }

        /// <summary>
        /// Reads the URL from the tap parameter and opens it only when present; unlike the card
        /// bar, it builds the Uri without TryCreate.
        /// </summary>
        private void ProductDetail_Tapped(object sender, System.EventArgs e)
        {
            var url = ((TappedEventArgs)e).Parameter as string;
            if (url.IsNotNull())
            {
                Device.OpenUri(new Uri(url));
            }
        }

    }
}
