/*
 * Shows how much of the user's yearly tax-deductible insurance allowance is already used and how
 * much remains, split into life plus health insurance and pension insurance. Each time the page
 * appears, it fetches a list of recommended plans, then posts their IDs with the user's ID to a
 * calculation service. A successful reply is stored in thisData, and from it the page builds two
 * summary cards in stackMain and one combined stacked bar in stackBar. Bar segments are grid
 * columns with star widths set to each amount's percentage of its limit. Tap handlers open an info
 * popup, a product search page fed with the fetched data, or a document page for the signed-in
 * user, and they share one FlagClick guard.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Vat : ContentPage
    {
        /// <summary>
        /// Shared by all three tap handlers: each one runs its body only while this is true, clears
        /// it on entry and sets it back when done. In the document handler the awaited calls keep
        /// it false until loading and navigation have finished.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Input for CreateBar, in a fixed order: life discount, health discount, pension discount,
        /// then their total. CreateBar reads the first three by index, so the order must not
        /// change.
        /// </summary>
        private List<long> ListCreateStackBar;
        /// <summary>
        /// Life discount, health discount, then the life-and-health limit. Only the count matters
        /// for layout: it decides how many colored boxes are placed on the first card's bar and,
        /// plus one, how many columns the gray track spans.
        /// </summary>
        private List<long> ListstackInsurance;
        /// <summary>
        /// Pension discount, then the pension limit. Its count sets the number of boxes on the
        /// pension bar and, plus one, the track's span.
        /// </summary>
        private List<long> ListCreateRetire;
        /// <summary>
        /// Request body for the calculation service. The constructor replaces it with the caller's
        /// model, and GetReccommend overwrites NAME_ID, PRODUCT_GROUP and PLAN_IDs on that same
        /// object before every post.
        /// </summary>
        V_CAL_PREM_MODEL Data = new V_CAL_PREM_MODEL();
        /// <summary>
        /// Starts as an empty list, so the Count check in OnAppearing works even if the first fetch
        /// returns null. GetReccommendPlan replaces it only when the response is non-null.
        /// </summary>
        List<Model.ProductRecommendationModel> ReccData = new List<Model.ProductRecommendationModel>();
        /// <summary>
        /// Null until GetReccommend gets a successful reply with a non-empty recommendation
        /// collection. CreateStack1 and CreateBar read V_TAX_DISCOUNT from it, and the product tap
        /// passes it on as it stands at tap time.
        /// </summary>
        V_PRODUCT_MODEL thisData;
        /// <summary>
        /// Takes the premium-calculation model that later becomes the request body. All data
        /// loading is left to OnAppearing; the constructor only lays out the page and wires up the
        /// tap handlers.
        /// </summary>
        public Vat(V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            // Keeps iOS content inside the safe area, away from the notch and home indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // The shared menu helper returns the configured menu model, and the page then binds to
            // it. The model must be assigned before BindingContext, or the binding would see the
            // old value.
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "GuaranteeForFamily", this, true, false, true);
            BindingContext = TabMenuModel;
            Data = new V_CAL_PREM_MODEL();
            Data = _data;
            // Android tablets get larger fonts and controls. The values match the iOS tablet
            // branch below.
            if (Device.RuntimePlatform == "Android")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    stack.Margin = new Thickness(20, 20, 20, 20);
                    lbtitle.FontSize = 25;
                    lb1.FontSize = 50;
                    lb2.FontSize = 50;
                    lb2.Margin = new Thickness(0, 0, 0, 0);
                    i.HeightRequest = 25;
                    i.WidthRequest = 25;
                    i.Margin = new Thickness(0, 0, 0, 0);
                    seeProduct.HeightRequest = 60;
                    seeProduct.WidthRequest = 150;
                    lbSeeProduct.FontSize = 30;
                    bottom.FontSize = 35;
                }
            }
            // On iOS, phones only reset some margins and center the product label, while tablets
            // get the same enlargement as Android tablets.
            if (Device.RuntimePlatform == "iOS")
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    lb2.Margin = new Thickness(0, 0, 0, 0);
                    i.Margin = new Thickness(0, 0, 0, 0);
                    lbSeeProduct.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    lbSeeProduct.VerticalOptions = LayoutOptions.CenterAndExpand;
                }
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    stack.Margin = new Thickness(20, 20, 20, 20);
                    lbtitle.FontSize = 25;
                    lb1.FontSize = 50;
                    lb2.FontSize = 50;
                    lb2.Margin = new Thickness(0, 0, 0, 0);
                    i.HeightRequest = 25;
                    i.WidthRequest = 25;
                    i.Margin = new Thickness(0, 0, 0, 0);
                    seeProduct.HeightRequest = 60;
                    seeProduct.WidthRequest = 150;
                    lbSeeProduct.FontSize = 30;
                    bottom.FontSize = 35;
                }
            }
            // Tapping the info icon opens VatPopup as a popup over this page.
            i.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        Navigation.PushPopupAsync(new VatPopup());
                        FlagClick = true;
                    }
                })
            });
            // Opens the product search page with the recommendation list and the calculation
            // result as they are at tap time. Before a successful load, thisData is still null and
            // ReccData may be an empty list.
            seeProduct.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        Navigation.PushAsync(new VatSearch(ReccData,thisData));
                        FlagClick = true;
                    }
                })
            });
            // Opens a document page for the signed-in user. The handler is async and awaits each
            // step, so FlagClick stays false until the spinner is hidden.
            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        try
                        {
                            await PopupExtension.ShowLoading();
                            // A null, empty or whitespace user ID counts as not signed in, and the
                            // user gets a sign-in prompt instead of navigation.
                            if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
                            {
                                string payBookUri = "https://documents.example/Document4You/Home/payBook?id=";
                                // The user ID is appended directly as the value of the query
                                // string's id parameter.
                                string Url = payBookUri + UserId.MyProperty;
                                await Navigation.PushAsync(new WebShowPDF(Url, ""));
                            }
                            else{
                                // Asks the user to sign in first.
                                await DisplayAlert("แจ้งเตือน", "กรุณาลงชื่อเข้าใช้งาน", "OK");
                            }
                        }
						catch (Exception ex)
						{
                            // The exception text is appended to the generic error prefix, so the
                            // user sees the raw message.
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "OK");
                        }
                        finally
                        {
                            // Runs whether or not navigation or the alert threw, so the spinner
                            // never stays on screen.
                            await PopupExtension.HideLoading();
                        }
                        // Placed after the try block, so the guard reopens only once the spinner
                        // has been hidden.
                        FlagClick = true;
                    }
                })
            });
        }
        /// <summary>
        /// Runs on every appearance, including a return from VatSearch or the document page, so the
        /// data is fetched again each time. The plan list must load first, because its plan IDs go
        /// into the calculation request.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await GetReccommendPlan();
            // With no recommended plans there is nothing to calculate, so the cards and bar keep
            // whatever they showed before.
            if (ReccData.Count > 0)
            {
                await GetReccommend();
            }
        }

        /// <summary>
        /// Loads the recommended-plan list into ReccData, with a loading spinner shown for the
        /// duration.
        /// </summary>
        private async System.Threading.Tasks.Task GetReccommendPlan()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Returns the parsed response, or null when the call fails without throwing.
                var jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/productrecommendation/list/2/0,1000");
                if (jsonData != null)
                {
                    ReccData = new List<Model.ProductRecommendationModel>();
                    // Replaces the previous list wholesale; nothing from an earlier appearance is
                    // merged in.
                    ReccData = JsonConvert.DeserializeObject<List<Model.ProductRecommendationModel>>(jsonData.ToString());
                }
                else
                {
                    // On a null response ReccData keeps its old contents, so OnAppearing may still
                    // run the calculation with the previous plans.
                    await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a deserialization failure, shows a connection alert and
                // then pops this page without animation.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                await Navigation.PopAsync(false);
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        /// <summary>
        /// Posts the plan IDs and user ID to the calculation service and, on success, rebuilds the
        /// cards, the headline totals and the stacked bar. Each failure level shows its own alert,
        /// and every path ends by hiding the spinner.
        /// </summary>
        private async System.Threading.Tasks.Task GetReccommend()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Sends null rather than an empty or whitespace ID when no user is signed in.
                if (!string.IsNullOrWhiteSpace(UserId.MyProperty))
                    Data.NAME_ID = UserId.MyProperty;
                else
                    Data.NAME_ID = null;
                Data.PRODUCT_GROUP = "TAX";
                // Rebuilt on every call, so IDs from earlier appearances do not pile up. Plan IDs
                // are added in ReccData order, duplicates included.
                Data.PLAN_IDs = new List<string>();
                foreach (var item in ReccData)
                {
                    Data.PLAN_IDs.Add(item.PlanID);
                }
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CalRecommendProduct/", Data);
                // Throws if the reply is not valid JSON, which lands in the catch block with the
                // parser's message.
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // The status token is compared as text. A JSON boolean true converts to "True"
                    // through Newtonsoft's ToString, so both true and the string "True" pass.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // "output" holds the result as a JSON string, which is deserialized a
                        // second time below. An empty or whitespace value means no data.
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            V_PRODUCT_MODEL recomData = new V_PRODUCT_MODEL();
                            recomData = JsonConvert.DeserializeObject<V_PRODUCT_MODEL>(jsonDoc["output"].ToString());
                            // ProcessResult must be present in the output, or this line throws and
                            // the catch shows the exception message.
                            if (recomData.ProcessResult.Successed)
                            {
                                if (recomData.V_PRODUCT_RECOMMEND_Collection != null)
                                {
                                    if (recomData.V_PRODUCT_RECOMMEND_Collection.Count > 0)
                                    {
                                        // thisData changes only on this fully successful path, so
                                        // earlier results stay in place after any failure.
                                        thisData = new V_PRODUCT_MODEL();
                                        thisData = recomData;
                                        // Existing cards are removed before CreateStack1 adds new
                                        // ones, so repeated appearances do not stack duplicate
                                        // cards.
                                        stackMain.Children.Clear();
                                        // CreateStack1 adds both cards to stackMain by itself; the
                                        // returned layout is not needed here.
                                        CreateStack1();
                                        // Total discount already used across all three categories.
                                        // For example, life 30,000 plus health 15,000 plus pension
                                        // 60,000 gives 105,000.
                                        long sumValue = thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_LIFE + thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_HEALTH + thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_PENSION;
                                        // Combined limit. For example, a life-and-health limit of
                                        // 100,000 plus a pension limit of 200,000 gives 300,000,
                                        // shown as "105,000 /" and "300,000" in the headline
                                        // labels.
                                        long sumLimit = thisData.V_TAX_DISCOUNT.LIMIT_TAX_LIFE_AND_HEALTH + thisData.V_TAX_DISCOUNT.LIMIT_TAX_DISCOUNT_PENSION;
                                        lb1.Text = PublicClassConvert.TextCommaInt(sumValue.ToString()) + " /";
                                        lb2.Text = PublicClassConvert.TextCommaInt(sumLimit.ToString());
                                        // Cleared for the same reason as stackMain: one bar per
                                        // successful load.
                                        stackBar.Children.Clear();
                                        ListCreateStackBar = new List<long>();
                                        ListCreateStackBar.Add(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_LIFE);
                                        ListCreateStackBar.Add(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_HEALTH);
                                        ListCreateStackBar.Add(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_PENSION);
                                        // The total goes in fourth place. CreateBar draws a box
                                        // for it but sizes no segment from it.
                                        ListCreateStackBar.Add(sumValue);
                                        stackBar.Children.Add(CreateBar(ListCreateStackBar));
                                    }
                                    else
                                    {
                                        // A successful reply with an empty or missing collection
                                        // shows the service's own not-found message.
                                        await DisplayAlert("แจ้งเตือน", recomData.MSG_NOTFOUND, "OK");
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", recomData.MSG_NOTFOUND, "OK");
                                }
                            }
                            else
                            {
                                // The service reported failure, so its error message is shown as
                                // is.
                                await DisplayAlert("แจ้งเตือน", recomData.ProcessResult.ErrorMessage, "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล", "OK");
                        }
                    }
                    else
                    {
                        // A status other than "True" shows the reply's textError after the generic
                        // prefix. A missing textError field throws here and lands in the catch
                        // block.
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
                else
                {
                    // Reached only if Parse returns null; a malformed reply throws before this
                    // point.
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                }
            }
            catch (Exception ex)
            {
                // Covers network, parsing and missing-field errors alike, with the exception text
                // appended.
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        /// <summary>
        /// Builds two white cards in stackMain from thisData.V_TAX_DISCOUNT: life plus health
        /// first, then pension. Each card has a proportional bar, used and limit amounts, a row per
        /// category with a color swatch, and the remaining amount clamped at zero. thisData must be
        /// set before calling. The first card is returned.
        /// </summary>
        private StackLayout CreateStack1()
        {
            // This local stack, like the local lb1 below, hides the page's XAML element of the
            // same name, so the tablet adjustments in this method affect only the new controls.
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            stack.Margin = new Thickness(20, 20, 20, 20);
            stack.BackgroundColor = Color.White;
            // The card is attached to stackMain before it is filled, so the children added later
            // appear inside it in order.
            stackMain.Children.Add(stack);

            // Local label that hides the page's lb1. The headline total in GetReccommend is
            // written to the page's label, not to this one.
            var lb1 = new Label()
            {
                Text = "ประกันชีวิต + ประกันสุขภาพ",
                Margin = new Thickness(20, 15, 20, 0),
                Style = (Style)Application.Current.Resources["labelStyle"],
                FontSize = 15
            };
            stack.Children.Add(lb1);

            // Life discount as a percentage of the life-and-health limit. For example, 30,000 out
            // of 100,000 gives 30.
            double lifeData = Convert.ToDouble(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_LIFE) / Convert.ToDouble(thisData.V_TAX_DISCOUNT.LIMIT_TAX_LIFE_AND_HEALTH) * 100;
            // A zero limit gives NaN (0/0) or infinity (x/0); either becomes 0, so the grid gets a
            // valid star weight.
            if (double.IsNaN(lifeData) || double.IsInfinity(lifeData)) lifeData = 0;
            double healthData = Convert.ToDouble(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_HEALTH) / Convert.ToDouble(thisData.V_TAX_DISCOUNT.LIMIT_TAX_LIFE_AND_HEALTH) * 100;
            if (double.IsNaN(healthData) || double.IsInfinity(healthData)) healthData = 0;
            // The unused share of the limit. With life 30 and health 15 it is 55. It is clamped at
            // 0 when the discounts together exceed the limit.
            double lifeLimit = 100 - (lifeData + healthData);
            if (lifeLimit < 0) lifeLimit = 0;

            var gridBarLeft = new Xamarin.Forms.Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 0, 10, 0),
                ColumnSpacing = 0,
                RowSpacing = 5,
            };
            // The three star columns divide the bar in the ratio life : health : remainder, so
            // with 30, 15 and 55 they take those shares of the width before the extra column.
            var columnLife = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(lifeData, Xamarin.Forms.GridUnitType.Star) };
            var columnHealth = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(healthData, Xamarin.Forms.GridUnitType.Star) };
            var columnLimit = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(lifeLimit, Xamarin.Forms.GridUnitType.Star) };
            gridBarLeft.ColumnDefinitions.Add(columnLife);
            gridBarLeft.ColumnDefinitions.Add(columnHealth);
            gridBarLeft.ColumnDefinitions.Add(columnLimit);
            gridBarLeft.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            // A fourth column with weight 1 star sits after the three percentage columns, so the
            // bar adds one more unit of width to the 100 units above.
            gridBarLeft.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack.Children.Add(gridBarLeft);

            // Gray track drawn under the colored boxes; its column span is set after the loop
            // below.
            var box = new BoxView
            {
                BackgroundColor = Color.FromHex("#c9c9c9"),
                HeightRequest = 10
            };
            // The track and every box share row 1, so later boxes draw over the track in their own
            // columns.
            gridBarLeft.Children.Add(box, 0, 1);
            ListstackInsurance = new List<long>();
            ListstackInsurance.Add(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_LIFE);
            ListstackInsurance.Add(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_HEALTH);
            ListstackInsurance.Add(thisData.V_TAX_DISCOUNT.LIMIT_TAX_LIFE_AND_HEALTH);
            int loc = 0;
            foreach (long item in ListstackInsurance)
            {
                BoxView boxLocal = new BoxView();
                // Box 0 is the life color and box 1 the health color. Box 2 uses the track gray,
                // so the remainder column looks like empty track.
                boxLocal.BackgroundColor = loc == 0 ? Color.FromHex("#3a4493") : loc == 1 ? Color.FromHex("#009c93") : loc == 2 ? Color.FromHex("#c9c9c9") : Color.FromHex("#c9c9c9");
                boxLocal.HeightRequest = 10;
                gridBarLeft.Children.Add(boxLocal, loc, 1);
                loc++;
            }
            // Spans the three list columns plus the extra one, so the gray track covers the full
            // width of the bar.
            box.SetValue(Grid.ColumnSpanProperty, ListstackInsurance.Count + 1);

            // Two equal columns: used amount on the left, limit on the right.
            var grid1 = new Xamarin.Forms.Grid();
            grid1.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            grid1.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack.Children.Add(grid1);

            // Life plus health discount, formatted by PublicClassConvert.TextCommaInt, with the
            // baht unit appended.
            var fLabel = new Label()
            {
                Text = PublicClassConvert.TextCommaInt((thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_LIFE + thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_HEALTH).ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Margin = new Thickness(15, 5, 15, 15),
                FontSize = 20,
                TextColor = Color.FromHex("#0A5DAB")
            };
            grid1.Children.Add(fLabel, 0, 0);

            var fLabel2 = new Label()
            {
                Text = PublicClassConvert.TextCommaInt(thisData.V_TAX_DISCOUNT.LIMIT_TAX_LIFE_AND_HEALTH.ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(15, 5, 15, 15),
                FontSize = 20,
                TextColor = Color.FromHex("#0A5DAB")
            };
            grid1.Children.Add(fLabel2, 1, 0);

            // Thin divider line; the same one is repeated between rows on both cards.
            var stackLineA = new BoxView
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = 1,
                WidthRequest = 250
            };
            stack.Children.Add(stackLineA);

            // Legend row with a narrow swatch column (weight 0.2) followed by two equal columns
            // for the name and the amount.
            var gridLife = new Xamarin.Forms.Grid();
            gridLife.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            gridLife.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(0.2, Xamarin.Forms.GridUnitType.Star) });
            gridLife.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            gridLife.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack.Children.Add(gridLife);

            // The swatch is a lighter shade than the bar's life color.
            var boxLife = new BoxView
            {
                BackgroundColor = Color.FromHex("#5E66A6"),
                HeightRequest = 10,
                WidthRequest = 5,
                Margin = new Thickness(15, 5, 0, 15),
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            gridLife.Children.Add(boxLife, 0, 0);

            var lblifeLeft = new Label()
            {
                Text = "ประกันชีวิต",
                Style = (Style)Application.Current.Resources["labelStyle"],
                Margin = new Thickness(0, 5, 15, 15),
                TextColor = Color.FromHex("#0A5DAB"),
                FontSize = 18,
            };
            gridLife.Children.Add(lblifeLeft, 1, 0);

            var lblife = new Label()
            {
                Text = PublicClassConvert.TextCommaInt(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_LIFE.ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(15, 5, 15, 15),
                TextColor = Color.FromHex("#0A5DAB"),
                FontSize = 18,
            };
            gridLife.Children.Add(lblife, 2, 0);
            // Only Android tablets get the larger amount font here; iOS tablets get it in the
            // block at the end of this method.
            if (Device.RuntimePlatform == "Android")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    lblife.FontSize = 32;
                }
            }

            var stackLineB = new BoxView
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = 1,
                WidthRequest = 250
            };
            stack.Children.Add(stackLineB);

            var gridHealth = new Xamarin.Forms.Grid();
            gridHealth.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            gridHealth.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(0.2, Xamarin.Forms.GridUnitType.Star) });
            gridHealth.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            gridHealth.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack.Children.Add(gridHealth);

            // The health swatch is likewise a lighter shade than the bar's health color.
            var boxHealth = new BoxView
            {
                BackgroundColor = Color.FromHex("#3CAEA7"),
                HeightRequest = 10,
                WidthRequest = 5,
                Margin = new Thickness(15, 5, 0, 15),
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            gridHealth.Children.Add(boxHealth, 0, 0);

            var lblifeRight = new Label()
            {
                Text = "ประกันสุขภาพ",
                Style = (Style)Application.Current.Resources["labelStyle"],
                Margin = new Thickness(0, 5, 15, 15),
                TextColor = Color.FromHex("#0A5DAB"),
                FontSize = 18,
            };
            gridHealth.Children.Add(lblifeRight, 1, 0);

            var lbHealth = new Label()
            {
                Text = PublicClassConvert.TextCommaInt(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_HEALTH.ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 18,
                TextColor = Color.FromHex("#0A5DAB"),
                Margin = new Thickness(15, 5, 15, 15),
            };
            gridHealth.Children.Add(lbHealth, 2, 0);

            var stackLineC = new BoxView
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = 1,
                WidthRequest = 250
            };
            stack.Children.Add(stackLineC);

            var gridLifeBuy = new Xamarin.Forms.Grid();
            gridLifeBuy.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            gridLifeBuy.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            gridLifeBuy.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack.Children.Add(gridLifeBuy);

            var lblifeBuy = new Label()
            {
                Text = "ซื้อเพิ่มได้อีก",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Margin = new Thickness(15, 5, 15, 15),
                FontSize = 18,
                TextColor = Color.FromHex("#0A5DAB")
            };
            gridLifeBuy.Children.Add(lblifeBuy, 0, 0);

            // Room left under the life-and-health limit. For example, 100,000 − (30,000 + 15,000)
            // = 55,000. A negative result is shown as 0.
            var sum = thisData.V_TAX_DISCOUNT.LIMIT_TAX_LIFE_AND_HEALTH - (thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_LIFE + thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_HEALTH);
            var lbSum = new Label()
            {
                Text = PublicClassConvert.TextCommaInt((sum < 0 ? 0 : sum).ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Margin = new Thickness(15, 5, 15, 15),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 18,
                TextColor = Color.FromHex("#0A5DAB")
            };
            gridLifeBuy.Children.Add(lbSum, 1, 0);

            var stackLineD = new BoxView
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = 1,
                WidthRequest = 250
            };
            stack.Children.Add(stackLineD);

            // The second card, for pension, is built the same way with a single category and its
            // own limit.
            var stack1 = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            stack1.Margin = new Thickness(20, 20, 20, 20);
            stack1.BackgroundColor = Color.White;
            stackMain.Children.Add(stack1);

            var lb = new Label()
            {
                Text = "ประกันบำนาญ",
                Margin = new Thickness(20, 15, 20, 0),
                Style = (Style)Application.Current.Resources["labelStyle"],
                FontSize = 15
            };
            stack1.Children.Add(lb);

            // This local Data hides the page's request-model field of the same name for the rest
            // of the method. For example, a pension of 60,000 out of 200,000 gives 30.
            double Data = Convert.ToDouble(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_PENSION) / Convert.ToDouble(thisData.V_TAX_DISCOUNT.LIMIT_TAX_DISCOUNT_PENSION) * 100;
            if (double.IsNaN(Data) || double.IsInfinity(Data)) Data = 0;
            // With 30 used, 70 remains; the value is clamped at 0 when the pension exceeds its
            // limit.
            double limit2 = 100 - Data;
            if (limit2 < 0) limit2 = 0;

            var gridBarLeft2 = new Xamarin.Forms.Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 0, 15, 0),
                ColumnSpacing = 0,
                RowSpacing = 5,
            };
            // Two star columns in the ratio used : remainder, followed by a third one-star column
            // added below.
            var column1 = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(Data, Xamarin.Forms.GridUnitType.Star) };
            var column2 = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(limit2, Xamarin.Forms.GridUnitType.Star) };
            gridBarLeft2.ColumnDefinitions.Add(column1);
            gridBarLeft2.ColumnDefinitions.Add(column2);
            gridBarLeft2.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            gridBarLeft2.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack1.Children.Add(gridBarLeft2);

            var gridBarRight3 = new BoxView
            {
                BackgroundColor = Color.FromHex("#c9c9c9"),
                HeightRequest = 10
            };
            gridBarLeft2.Children.Add(gridBarRight3, 0, 1);

            // Two entries give a pension-colored box in column 0 and a gray box in column 1.
            ListCreateRetire = new List<long>();
            ListCreateRetire.Add(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_PENSION);
            ListCreateRetire.Add(thisData.V_TAX_DISCOUNT.LIMIT_TAX_DISCOUNT_PENSION);
            int loc2 = 0;
            foreach (long item in ListCreateRetire)
            {
                BoxView boxLocal = new BoxView();
                boxLocal.BackgroundColor = loc2 == 0 ? Color.FromHex("#c7d744") : loc2 == 1 ? Color.FromHex("#c9c9c9") : Color.FromHex("#c9c9c9");
                boxLocal.HeightRequest = 10;
                gridBarLeft2.Children.Add(boxLocal, loc2, 1);
                loc2++;
            }
            // Spans all three columns of the pension bar.
            gridBarRight3.SetValue(Grid.ColumnSpanProperty, ListCreateRetire.Count + 1);


            var gridRetire = new Xamarin.Forms.Grid();
            gridRetire.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            gridRetire.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            gridRetire.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack1.Children.Add(gridRetire);

            var fLabel22 = new Label()
            {
                Text = PublicClassConvert.TextCommaInt(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_PENSION.ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Margin = new Thickness(15, 5, 15, 15),
                FontSize = 20,
                TextColor = Color.FromHex("#0A5DAB")
            };
            gridRetire.Children.Add(fLabel22, 0, 0);

            var fLabel223 = new Label()
            {
                Text = PublicClassConvert.TextCommaInt(thisData.V_TAX_DISCOUNT.LIMIT_TAX_DISCOUNT_PENSION.ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(15, 5, 15, 15),
                FontSize = 20,
                TextColor = Color.FromHex("#0A5DAB")
            };
            gridRetire.Children.Add(fLabel223, 1, 0);

            var stackLineE = new BoxView
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = 1,
                WidthRequest = 250
            };
            stack1.Children.Add(stackLineE);

            var gridRetireF = new Xamarin.Forms.Grid();
            gridRetireF.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            gridRetireF.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(0.2, Xamarin.Forms.GridUnitType.Star) });
            gridRetireF.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            gridRetireF.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack1.Children.Add(gridRetireF);

            var boxRetire = new BoxView
            {
                BackgroundColor = Color.FromHex("#c7d744"),
                HeightRequest = 10,
                WidthRequest = 5,
                Margin = new Thickness(15, 5, 0, 15),
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            gridRetireF.Children.Add(boxRetire, 0, 0);

            var lbretireLeft = new Label()
            {
                Text = "ประกันบำนาญ",
                Style = (Style)Application.Current.Resources["labelStyle"],
                Margin = new Thickness(0, 5, 15, 15),
                TextColor = Color.FromHex("#0A5DAB"),
                FontSize = 18,
            };
            gridRetireF.Children.Add(lbretireLeft, 1, 0);

            var lbretire = new Label()
            {
                Text = PublicClassConvert.TextCommaInt(thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_PENSION.ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 18,
                TextColor = Color.FromHex("#0A5DAB"),
                Margin = new Thickness(15, 5, 15, 15),
            };
            gridRetireF.Children.Add(lbretire, 2, 0);

            var stackLineF = new BoxView
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = 1,
                WidthRequest = 250
            };
            stack1.Children.Add(stackLineF);

            var gridRetireBuy = new Xamarin.Forms.Grid();
            gridRetireBuy.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Auto) });
            gridRetireBuy.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            gridRetireBuy.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack1.Children.Add(gridRetireBuy);

            var lbretireBuy = new Label()
            {
                Text = "ซื้อเพิ่มได้อีก",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Margin = new Thickness(15, 5, 15, 15),
                FontSize = 18,
                TextColor = Color.FromHex("#0A5DAB")
            };
            gridRetireBuy.Children.Add(lbretireBuy, 0, 0);

            // Pension room left, for example 200,000 − 60,000 = 140,000, shown as 0 if negative.
            var sum1 = thisData.V_TAX_DISCOUNT.LIMIT_TAX_DISCOUNT_PENSION - thisData.V_TAX_DISCOUNT.TAX_DISCOUNT_PENSION;
            var lbSum1 = new Label()
            {
                Text = PublicClassConvert.TextCommaInt((sum1 < 0 ? 0 : sum1).ToString()) + " บาท",
                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                Margin = new Thickness(15, 5, 15, 15),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 18,
                TextColor = Color.FromHex("#0A5DAB")
            };
            gridRetireBuy.Children.Add(lbSum1, 1, 0);

            var stackLineG = new BoxView
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = 1,
                WidthRequest = 250
            };
            stack1.Children.Add(stackLineG);

            // Android tablets get larger fonts throughout. The negative left margin pulls the
            // category names closer to their swatches in the narrow first column.
            if (Device.RuntimePlatform == "Android")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    lb1.FontSize = 30;
                    fLabel.FontSize = 35;
                    fLabel2.FontSize = 35;
                    lblifeLeft.FontSize = 32;
                    lblifeLeft.Margin = new Thickness(-30, 0, 0, 0);
                    lblifeRight.FontSize = 32;
                    lblifeRight.Margin = new Thickness(-30, 0, 0, 0);
                    lbHealth.FontSize = 32;
                    lblifeBuy.FontSize = 32;
                    lbSum.FontSize = 32;
                    lb.FontSize = 30;
                    fLabel22.FontSize = 35;
                    lbretireLeft.FontSize = 35;
                    lbretireLeft.Margin = new Thickness(-30, 0, 0, 0);
                    fLabel223.FontSize = 32;
                    lbretire.FontSize = 32;
                    lbretireBuy.FontSize = 32;
                    lbSum1.FontSize = 32;

                }
            }
            // iOS tablets get the same sizing with a larger negative margin, and the life amount
            // is enlarged here as well.
            if (Device.RuntimePlatform == "iOS")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    lb1.FontSize = 30;
                    fLabel.FontSize = 35;
                    fLabel2.FontSize = 35;
                    lblifeLeft.FontSize = 32;
                    lblifeLeft.Margin = new Thickness(-50, 0, 0, 0);
                    lblife.FontSize = 32;
                    lblifeRight.FontSize = 32;
                    lblifeRight.Margin = new Thickness(-50, 0, 0, 0);
                    lbHealth.FontSize = 32;
                    lblifeBuy.FontSize = 32;
                    lbSum.FontSize = 32;
                    lb.FontSize = 30;
                    fLabel22.FontSize = 35;
                    lbretireLeft.FontSize = 35;
                    lbretireLeft.Margin = new Thickness(-50, 0, 0, 0);
                    fLabel223.FontSize = 32;
                    lbretire.FontSize = 32;
                    lbretireBuy.FontSize = 32;
                    lbSum1.FontSize = 32;

                }
            }


            // The pension card has already been added to stackMain, so callers that use only the
            // return value see just the first card.
            return stack;

        }
        /// <summary>
        /// Builds one horizontal bar showing the first three entries of data as shares of the
        /// combined limit of both categories. It expects at least three entries and draws one
        /// colored box per entry. thisData must be set, because the limits are read from it.
        /// </summary>
        public StackLayout CreateBar(List<long> data)
        {
            int loc = 0;
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Tablets drop the right margin so the bar reaches the edge.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                stack.Margin = new Thickness(20, 0, 0, 0);
            }
            var gridBarLeft = new Xamarin.Forms.Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                RowSpacing = 5,
            };
            // Both limits added together form the single denominator for all segments. For
            // example, 100,000 + 200,000 = 300,000.
            long limitSum = thisData.V_TAX_DISCOUNT.LIMIT_TAX_LIFE_AND_HEALTH + thisData.V_TAX_DISCOUNT.LIMIT_TAX_DISCOUNT_PENSION;
            // With a 300,000 limit, life 30,000 gives 10, health 15,000 gives 5 and pension 60,000
            // gives 20. The fourth entry, the total, is never sized.
            double ldata1 = Convert.ToDouble(data[0]) / Convert.ToDouble(limitSum) * 100;
            if (double.IsNaN(ldata1) || double.IsInfinity(ldata1)) ldata1 = 0;
            double ldata2 = Convert.ToDouble(data[1]) / Convert.ToDouble(limitSum) * 100;
            if (double.IsNaN(ldata2) || double.IsInfinity(ldata2)) ldata2 = 0;
            double ldata3 = Convert.ToDouble(data[2]) / Convert.ToDouble(limitSum) * 100;
            if (double.IsNaN(ldata3) || double.IsInfinity(ldata3)) ldata3 = 0;
            // The unused remainder. In the example, 100 − (10 + 5 + 20) = 65; it is clamped at 0
            // when the shares exceed 100.
            double ldata5 = 100 - (ldata1 + ldata2 + ldata3);
            if (ldata5 < 0) ldata5 = 0;
            // Four star columns in the ratio 10 : 5 : 20 : 65 set the visible widths of the
            // segments.
            var column1 = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(ldata1, Xamarin.Forms.GridUnitType.Star) };
            var column2 = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(ldata2, Xamarin.Forms.GridUnitType.Star) };
            var column3 = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(ldata3, Xamarin.Forms.GridUnitType.Star) };
            var column4 = new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(ldata5, Xamarin.Forms.GridUnitType.Star) };
            gridBarLeft.ColumnDefinitions.Add(column1);
            gridBarLeft.ColumnDefinitions.Add(column2);
            gridBarLeft.ColumnDefinitions.Add(column3);
            gridBarLeft.ColumnDefinitions.Add(column4);
            gridBarLeft.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
            stack.Children.Add(gridBarLeft);

            // Gray background track placed in row 1 with the boxes.
            var box = new BoxView
            {
                BackgroundColor = Color.FromHex("#c9c9c9"),
                HeightRequest = 10
            };
            gridBarLeft.Children.Add(box, 0, 1);
            // Each pass places one box in the column matching its index. Index 3, the total, lands
            // in the remainder column.
            foreach (long item in data)
            {
                // Each pass also appends a one-star column, so four entries leave the grid with
                // eight columns: four weighted ones followed by four of weight 1.
                gridBarLeft.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });
                BoxView boxLocal = new BoxView();
                // The first three boxes use the life, health and pension colors. The fourth uses
                // the track gray, so the remainder reads as empty.
                boxLocal.BackgroundColor = loc == 0 ? Color.FromHex("#3a4493") : loc == 1 ? Color.FromHex("#009c93") : loc == 2 ? Color.FromHex("#c7d744") : Color.FromHex("#c9c9c9");
                boxLocal.HeightRequest = 10;
                gridBarLeft.Children.Add(boxLocal, loc, 1);
                loc++;
                // Set on every pass to the same value, data.Count + 1. With four entries the track
                // spans columns 0 to 4, which is all four weighted columns plus the first one-star
                // column.
                box.SetValue(Grid.ColumnSpanProperty, data.Count + 1);
            }
            return stack;
        }
    }
}
