/*
 * Shows recommended medical insurance plans for a chosen hospital room rate and lets the user
 * change that rate. The constructor stores the caller's plan list, rate options and calculation
 * parameters, and keeps the chosen rate in a premium object. On each appearance, LoadData posts
 * the parameters to the recommendation service. It keeps only the recommended plans that also
 * appear in the caller's plan list, binds them to Product_List, and draws a bar comparing the old
 * room rate with the chosen one. CreateStack builds one plan card; it relies on the recommendation
 * list that LoadData has already reordered to match the plans' order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PanCardView.Extensions;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;
using static Xamarin.Essentials.Platform;
using Application = Xamarin.Forms.Application;
using Grid = Xamarin.Forms.Grid;
using Point = System.Drawing.Point;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalPriceSearch : ContentPage
    {
        /// <summary>
        /// Guards against repeated taps. It is shared by the price-edit icon and every card's
        /// "interested" button, so while either handler is running, taps on the other are ignored
        /// as well.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// The caller's full plan catalogue. Its order decides the order in which matching plans
        /// and their premiums are shown.
        /// </summary>
        List<ProductRecommendationModel> PlanData;
        /// <summary>
        /// The last deserialized service response. LoadData reorders its recommendation collection
        /// so that CreateStack can look up a premium by position.
        /// </summary>
        V_PRODUCT_MODEL RecomData;
        V_CAL_PREM_MODEL ParamData;
        /// <summary>
        /// The room rate options passed to the price popup so the user can pick another rate.
        /// </summary>
        List<RATE_MODEL> RoomRateData;
        /// <summary>
        /// Holds the rate the page was opened with. It is kept apart from Premium, which the popup
        /// receives and may change.
        /// </summary>
        PREMIUM_VALUE_MODEL OldPremium;
        PREMIUM_VALUE_MODEL Premium;
        /// <summary>
        /// The two values given to CreateBar, in this order: the old room rate (0 when the service
        /// sends none), then the currently chosen rate.
        /// </summary>
        List<long> ListCreateStackBar;
        /// <summary>
        /// A position into RecomData.V_PRODUCT_RECOMMEND_Collection that CreateStack uses to read a
        /// card's premium. LoadData resets it to 0 before each rebuild.
        /// </summary>
        int itemCount = 0;

        /// <summary>
        /// _roomRate is the chosen rate and becomes the starting premium. _roomData lists the rates
        /// the popup offers, and _data is posted as-is to the recommendation service.
        /// </summary>
        public MedicalPriceSearch(List<ProductRecommendationModel> _planData, RATE_MODEL _roomRate, List<RATE_MODEL> _roomData, V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Builds the responsive tab menu for this page and makes it the binding context, so
            // the XAML binds to the menu model and not to the page.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "MedicalPriceSearch", this, true, false, false);
            BindingContext = TabMenuModel;
            // Each `new` here is replaced straight away by the caller's object. The page therefore
            // shares the caller's list and parameter instances instead of owning copies.
            ParamData = new V_CAL_PREM_MODEL();
            ParamData = _data;
            PlanData = new List<ProductRecommendationModel>();
            PlanData = _planData;
            RoomRateData = new List<RATE_MODEL>();
            RoomRateData = _roomData;
            OldPremium = new PREMIUM_VALUE_MODEL();
            OldPremium.PremiumMedical = _roomRate;
            Premium = new PREMIUM_VALUE_MODEL();
            // Premium is a clone, so changes the popup makes to it do not reach OldPremium. Both
            // still hold the same _roomRate object unless Clone copies deeper.
            Premium = (PREMIUM_VALUE_MODEL) OldPremium.Clone();

            // Tablets on Android and iOS get the same larger labels and edit icon. iOS phones only
            // get a smaller icon, and other devices keep the XAML sizes.
            if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                lb1.FontSize = 32; lb1.Margin = new Thickness(20, 20, 0, 0);
                // The negative left margin pulls lb2 back toward lb1 on tablets.
                lb2.FontSize = 32; lb2.Margin = new Thickness(-70, 20, 0, 0);
                editprice.HeightRequest = 35; editprice.WidthRequest = 35;
            }
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone)
            {
                editprice.WidthRequest = 25; editprice.HeightRequest = 25;
            }
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                lb1.FontSize = 32; lb1.Margin = new Thickness(20, 20, 0, 0);
                lb2.FontSize = 32; lb2.Margin = new Thickness(-70, 20, 0, 0);
                editprice.HeightRequest = 35; editprice.WidthRequest = 35;
            }

            editprice.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command( async () =>
                {
                    // Clearing the flag before the await blocks a second popup from being pushed
                    // while the first push is still running.
                    if (FlagClick)
                    {
                        FlagClick = false;

                        // The popup receives the live Premium object and the rate list. Any rate
                        // the user picks is therefore seen through Premium by the disappearing
                        // handler and the next LoadData.
                        var popup = new MedicalPricePopUp(Premium, RoomRateData);
                        popup.Disappearing += Popup_Disappearing;
                        // The push finishes once the popup is shown, not when it closes, so the
                        // flag is reset while the popup may still be open.
                        await Navigation.PushPopupAsync(popup, true);
                        
                        FlagClick = true;
                    }
                })
            });

        }

        /// <summary>
        /// LoadData runs every time the page appears, not only the first time. Each run repeats the
        /// service call and rebuilds the plan list and the bar.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadData();
        }

        /// <summary>
        /// Every exit path, including the early return and any exception, goes through the finally
        /// block, so the loading indicator shown at the start is always hidden.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                // The labels show the chosen rate's display text before the call is made. A null
                // PremiumMedical throws here and ends in the generic error alert.
                lb2.Text = Premium.PremiumMedical.RATE_SHOW;
                lb6.Text = Premium.PremiumMedical.RATE_SHOW;

                // The calculation parameters are posted to the recommendation endpoint. The reply
                // is a JSON envelope holding "status", "output" and, on failure, "textError".
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CalRecommendProduct/", ParamData);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // The status is compared as the exact text "True". A missing "status" key
                    // throws a null reference here, which is handled by the catch block.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // "output" holds a JSON string that is deserialized a second time into the
                        // product model.
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            RecomData = new V_PRODUCT_MODEL();
                            RecomData = JsonConvert.DeserializeObject<V_PRODUCT_MODEL>(jsonDoc["output"].ToString());

                            // The checks on the response are nested: envelope status, output
                            // present, process result, collection not null, collection not empty.
                            // Each failure shows its own alert and leaves the existing plan list
                            // and bar as they were.
                            if (RecomData.ProcessResult.Successed)
                            {
                                if (RecomData.V_PRODUCT_RECOMMEND_Collection != null)
                                {
                                    if (RecomData.V_PRODUCT_RECOMMEND_Collection.Count > 0)
                                    {
                                        // The old cards are cleared and the card position is reset
                                        // before any new data is read.
                                        stackMain.Children.Clear();
                                        itemCount = 0;

                                        // Plan IDs are trimmed and upper-cased on both sides so
                                        // that matching ignores case and stray spaces.
                                        var planList = RecomData.V_PRODUCT_RECOMMEND_Collection.Select(x => x.PLAN_ID.Trim().ToUpper());
                                        // This keeps the order of the caller's PlanData, not the
                                        // service's order. It is a lazy query, so it is evaluated
                                        // again each time it is enumerated.
                                        var planMatching = PlanData.Where(planRow => planList.Any(x => x == planRow.PlanID.Trim().ToUpper()));
                                        // The matched IDs in PlanData order, materialized as a
                                        // list so IndexOf can give each plan its position.
                                        var newSortPlanList = planMatching.Select(x=>x.PlanID.Trim().ToUpper()).ToList();

                                        // Drops recommendations with no matching plan and sorts
                                        // the rest by their position in PlanData. For example,
                                        // PlanData [A,B,C] and recommendations [C,X,A] give
                                        // matches [A,C]. X is dropped, C gets 1 and A gets 0, so
                                        // the list becomes [A,C]. Entry i then belongs to the same
                                        // plan as the i-th matched plan.
                                        RecomData.V_PRODUCT_RECOMMEND_Collection = RecomData.V_PRODUCT_RECOMMEND_Collection.Where(p => newSortPlanList.Any(x => x == p.PLAN_ID.Trim().ToUpper())).Select(p => p.SetSequene(newSortPlanList.IndexOf(p.PLAN_ID.Trim().ToUpper()))).OrderBy(y=> y.Sequene).ToList();

                                        // If no plan matches, an alert is shown and the method
                                        // returns early, before the old-rate label and the
                                        // comparison bar are updated.
                                        if (planMatching != null && planMatching.Any())
                                        {
                                            // The matched plans are passed by reference together
                                            // with the response, so the utility can adjust their
                                            // premiums or replace the sequence before it is bound.
                                            ProductRecommendationUtility.ModifyProductPremium(ref planMatching, RecomData);
                                            Product_List.ItemsSource = planMatching;
                                        }
                                        else
                                        {
                                            await DisplayAlert("แจ้งเตือน", "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                                            return;
                                        }

                                        // A missing old room rate is shown as 0, formatted with
                                        // thousands separators and followed by the currency word.
                                        lb5.Text = PublicClassConvert.TextCommaInt(RecomData.OLD_HEA_ROOM_RATE.HasValue ? RecomData.OLD_HEA_ROOM_RATE.ToString() : "0") + " บาท";

                                        // The bar is rebuilt from the start. The old rate always
                                        // comes first in the list and the chosen rate second.
                                        stackBar.Children.Clear();
                                        ListCreateStackBar = new List<long>();
                                        ListCreateStackBar.Add(RecomData.OLD_HEA_ROOM_RATE.HasValue ? RecomData.OLD_HEA_ROOM_RATE.Value : 0);
                                        // RATE_VALUE is taken from Premium, so after the popup
                                        // changes the rate the bar compares against the new
                                        // choice.
                                        ListCreateStackBar.Add(Premium.PremiumMedical.RATE_VALUE);
                                        stackBar.Children.Add(CreateBar(ListCreateStackBar));
                                    }
                                    else
                                    {
                                        // An empty collection and a null collection both show the
                                        // service's not-found message.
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
                                // The service handled the request but reported a processing error,
                                // and its own message is shown.
                                await DisplayAlert("แจ้งเตือน", RecomData.ProcessResult.ErrorMessage, "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                        }
                    }
                    else
                    {
                        // Any non-"True" status shows the service's "textError" appended to the
                        // generic error text.
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }

                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                }

            }
            catch (Exception ex) {
                // This covers network failures, malformed JSON and missing keys alike. The
                // exception details are not shown to the user.
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one plan card. The outer layout's binding context carries the plan ID, so code
        /// that works with the card can tell which plan it stands for.
        /// </summary>
        View CreateStack(ProductRecommendationModel item)
        {
            var outerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5, 0, 5, 0),
                BindingContext = new PLAN_ID_MODEL() { PLAND_ID = item.PlanID },
                Children =
                {
                    new GridRadius
                    {
                        // Corners are less rounded only on Android tablets. Every other device
                        // uses radius 10.
                        BackgroundColor = Color.Transparent,
                        RoundedCornerRadius = Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet ? 4 : 10,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 0, 0, 0),
                        Children=
                        {
                            new Grid
                            {
                                // The five children fill the five rows defined at the end of this
                                // grid, from top to bottom: image, title, the four description
                                // bullets, the premium band and the "interested" button.
                                Children=
                                {
                                    new CachedImage
                                    {
                                        // When the image is loading or fails to load, the bundled
                                        // default product image is shown in its place.
                                        Source = item.Image,
                                        Margin = new Thickness(0, 0, 0, 0),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 400 : 265,
                                        Aspect = Aspect.AspectFit,
                                        LoadingPlaceholder = ImageSource.FromFile("default_Product"),
                                        ErrorPlaceholder = ImageSource.FromFile("default_Product")
                                    }.Grid(0,0),
                                    new Label
                                    {
                                        Text = item.Title,
                                        Margin = new Thickness(10, 10, 10, 20),
                                        FontSize = 30,
                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                        TextColor = Color.FromHex("#0A5DAB")
                                    }.Grid(0,1),
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Vertical,
                                        VerticalOptions = LayoutOptions.StartAndExpand,
                                        Margin = new Thickness(0, 0, 0, 20),
                                        Spacing = 5,
                                        Children =
                                        {
                                            new StackLayout
                                            {
                                                // Each bullet row pairs an icon with one of the
                                                // plan's four description texts. All four rows are
                                                // always created, even when a text is empty.
                                                Orientation = StackOrientation.Horizontal,
                                                Margin = new Thickness(10, 0, 10, 0),
                                                Children =
                                                {
                                                    IconBullet(),
                                                    new Label
                                                    {
                                                        Margin = new Thickness(0, 0, 0, 0),
                                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                        Text = item.Description1
                                                    }
                                                }
                                            },
                                            new StackLayout
                                            {
                                                Orientation = StackOrientation.Horizontal,
                                                Margin = new Thickness(10, 0, 10, 0),
                                                Children =
                                                {
                                                    IconBullet(),
                                                    new Label
                                                    {
                                                        Margin = new Thickness(0, 0, 0, 0),
                                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                        Text = item.Description2
                                                    }
                                                }
                                            },
                                            new StackLayout
                                            {
                                                Orientation = StackOrientation.Horizontal,
                                                Margin = new Thickness(10, 0, 10, 0),
                                                Children =
                                                {
                                                    IconBullet(),
                                                    new Label
                                                    {
                                                        Margin = new Thickness(0, 0, 0, 0),
                                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                        Text = item.Description3
                                                    }
                                                }
                                            },
                                            new StackLayout
                                            {
                                                Orientation = StackOrientation.Horizontal,
                                                Margin = new Thickness(10, 0, 10, 0),
                                                Children =
                                                {
                                                    IconBullet(),
                                                    new Label
                                                    {
                                                        Margin = new Thickness(0, 0, 0, 0),
                                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                        Text = item.Description4
                                                    }
                                                }
                                            },
                                            

                                        }
                                    }.Grid(0, 2),
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Vertical,
                                        VerticalOptions = LayoutOptions.End,
                                        Margin = new Thickness(0, 0, 0, 0),
                                        Children =
                                        {
                                            new StackLayout
                                            {
                                                Margin = new Thickness(0, 0, 0, 0),
                                                BackgroundColor = Color.FromHex("#00a6e6"),
                                                HeightRequest = 40,
                                                Children =
                                                {
                                                    new Label
                                                    {
                                                        // The premium comes from the recommendation
                                                        // collection at position itemCount, not from the
                                                        // plan item. LoadData resets it to 0, and after the
                                                        // reordering there, position i holds the premium for
                                                        // the i-th matched plan.
                                                        Margin = new Thickness(0, 5, 0, 0),
                                                        FontSize = 28,
                                                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                        Text = "เบี้ยประกันปีละ "+ PublicClassConvert.TextCommaInt(RecomData.V_PRODUCT_RECOMMEND_Collection[itemCount].PREMIUM.ToString()) + " บาท",
                                                        TextColor = Color.White
                                                    }
                                                }
                                            }
                                        }
                                    }.Grid(0,3),
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Vertical,
                                        VerticalOptions = LayoutOptions.End,
                                        Margin = new Thickness(0, 0, 0, 0),
                                        Children =
                                        {
                                            new StackLayout
                                            {
                                                Margin = new Thickness(0, 0, 0, 0),
                                                BackgroundColor = Color.FromHex("#0057a8"),
                                                HeightRequest = 40,
                                                GestureRecognizers =
                                                {
                                                    new TapGestureRecognizer()
                                                    {
                                                        // Opens the plan's product page in the external
                                                        // browser. It is guarded by the same flag as the
                                                        // price-edit icon.
                                                        Command = new Command(async () =>
                                                        {
                                                            if (FlagClick)
                                                            {
                                                                FlagClick = false;

                                                                // A missing, relative or malformed URL fails
                                                                // TryCreate, and the tap does nothing.
                                                                if (Uri.TryCreate(item.URL, UriKind.Absolute, out Uri productUri))
                                                                {
                                                                    Device.OpenUri(productUri);
                                                                }

                                                                // Device.OpenUri does not wait, so the flag is
                                                                // released right after the link is handed off.
                                                                FlagClick = true;
                                                            }
                                                        })
                                                    }
                                                },
                                                Children =
                                                {
                                                    new Label
                                                    {
                                                        Margin = new Thickness(0, 5, 0, 0),
                                                        FontSize = 32,
                                                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                        Text = "สนใจผลิตภัณฑ์",
                                                        TextColor = Color.White
                                                    }
                                                }
                                            }
                                        }
                                    }.Grid(0,4)
                                },
                                BackgroundColor = Color.White,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 400 : 265,
                                RowSpacing = 0,
                                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
                                RowDefinitions =
                                {
                                    Device.Idiom == TargetIdiom.Tablet ? new RowDefinition { Height = new GridLength(225, GridUnitType.Absolute) } : new RowDefinition { Height = new GridLength(149.06, GridUnitType.Absolute) }
                                    ,new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                                    ,new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                                    ,new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }
                                    ,new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }

                                }
                            }
                        }
                    }
                }
            };

            // The card is returned without being added anywhere. Adding it to a layout is left to
            // the caller.
            return outerStack;
        }
    }
}
