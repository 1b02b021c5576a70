/*
 * Code-behind for a page that asks a service which insurance plans fit a chosen sickness coverage
 * amount and shows them in the caller's plan order, with a bar comparing existing coverage to the
 * new amount. The constructor stores the caller's plans, rate options and request parameters, and
 * wires a tap that opens SicknessPopup on the working premium copy. Each OnAppearing runs
 * LoadData, which posts ParamData, matches the returned plans against PlanData and fills
 * Product_List, stackBar and the labels. Premium is the value shown and edited. OldPremium keeps
 * the rate first passed in.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using PanCardView;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SicknessSearch : ContentPage
    {
        /// <summary>
        /// Candidate plans from the caller; their order decides the display order of the
        /// recommendations.
        /// </summary>
        List<ProductRecommendationModel> PlanData;
        /// <summary>
        /// Request body posted to CalRecommendProduct; the constructor replaces this instance with
        /// the caller's object.
        /// </summary>
        V_CAL_PREM_MODEL ParamData = new V_CAL_PREM_MODEL();
        V_PRODUCT_MODEL RecomData;
        /// <summary>
        /// Rate options handed to SicknessPopup when the amount is edited.
        /// </summary>
        List<RATE_MODEL> RateData;
        PREMIUM_VALUE_MODEL OldPremium;
        /// <summary>
        /// Working premium that SicknessPopup receives; LoadData reads its RATE_SHOW and
        /// RATE_VALUE.
        /// </summary>
        PREMIUM_VALUE_MODEL Premium;

        private bool FlagClick = true;
        List<long> ListCreateStackBar;
        int itemCount = 0;

        IEventTracker eventTracker;
        /// <summary>
        /// _rate becomes PremiumSick of OldPremium, and Premium starts from OldPremium.Clone().
        /// </summary>
        public SicknessSearch(List<ProductRecommendationModel> _planData, RATE_MODEL _rate, List<RATE_MODEL> _rateData, V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "SicknessSearch", this, true);
            this.BindingContext = TabMenuModel;
            eventTracker = DependencyService.Get<IEventTracker>();
            ParamData = _data;
            PlanData = _planData;
            RateData = _rateData;
            OldPremium = new PREMIUM_VALUE_MODEL();
            OldPremium.PremiumSick = _rate;
            Premium = new PREMIUM_VALUE_MODEL();
            // Premium takes the result of Clone(), replacing the instance created on the line
            // before.
            Premium = (PREMIUM_VALUE_MODEL)OldPremium.Clone();

            // Android and iOS tablets get identical larger fonts and icon size. iOS phones only
            // shrink the edit icon, and Android phones keep the XAML values.
            if ((Device.RuntimePlatform == "Android") && Device.Idiom == TargetIdiom.Tablet)
            {
                lb1.FontSize = 32;
                lb1.Margin = new Thickness(20, 20, 0, 0);

                lb2.FontSize = 32;
                lb2.Margin = new Thickness(-120, 20, 0, 0);

                lb3.FontSize = 32;
                lb4.FontSize = 32;
                lb5.FontSize = 40;
                lb6.FontSize = 40;

                editprice.HeightRequest = 35;
                editprice.WidthRequest = 35;
            }

            if ((Device.RuntimePlatform == "iOS") && Device.Idiom == TargetIdiom.Phone)
            {
                editprice.WidthRequest = 25;
                editprice.HeightRequest = 25;
            }

            if ((Device.RuntimePlatform == "iOS") && Device.Idiom == TargetIdiom.Tablet)
            {
                lb1.FontSize = 32;
                lb1.Margin = new Thickness(20, 20, 0, 0);

                lb2.FontSize = 32;
                lb2.Margin = new Thickness(-120, 20, 0, 0);

                lb3.FontSize = 32;
                lb4.FontSize = 32;
                lb5.FontSize = 40;
                lb6.FontSize = 40;

                editprice.HeightRequest = 35;
                editprice.WidthRequest = 35;
            }

            //แก้ไขจำนวนเงินโรค
            editprice.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        // The popup gets Premium itself, and Popup_Disappearing handles its
                        // closing.
                        SicknessPopup popup = new SicknessPopup(Premium, RateData);
                        popup.Disappearing += Popup_Disappearing;
                        await Navigation.PushPopupAsync(popup);
                        FlagClick = true;
                    }
                })
            });
            
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list, bar and labels are rebuilt from the current
            // Premium each time.
            await LoadData();
        }

        /*ดึงรายการแบบประกันตาม KRK_TYPE CODE และ VALUE ความคุมครอง*/
        private async Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // These labels are set before the service call, so they show the current rate even
                // when the call fails.
                lb2.Text = Premium.PremiumSick.RATE_SHOW;
                lb6.Text = Premium.PremiumSick.RATE_SHOW;
                // The response is a JSON envelope with "status", "output" (itself a JSON string)
                // and "textError". A missing key or unparsable text throws and ends in the catch
                // alert.
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CalRecommendProduct/", ParamData);
                var jsonDoc = Newtonsoft.Json.Linq.JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            RecomData = new V_PRODUCT_MODEL();
                            RecomData = (V_PRODUCT_MODEL)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonDoc["output"].ToString(), typeof(V_PRODUCT_MODEL));
                            // A parsed output can still report failure through ProcessResult,
                            // whose ErrorMessage is shown.
                            if (RecomData.ProcessResult.Successed)
                            {
                                if (RecomData.V_PRODUCT_RECOMMEND_Collection != null && RecomData.V_PRODUCT_RECOMMEND_Collection.Any())
                                {
                                    stackMain.Children.Clear();
                                    itemCount = 0;
                                    // IDs are compared trimmed and upper-cased on both sides; a
                                    // null ID throws and reaches the catch.
                                    var planList = RecomData.V_PRODUCT_RECOMMEND_Collection.Select(x => x.PLAN_ID.Trim().ToUpper());
                                    // Keeps PlanData order. For example, PlanData [B, A, C] with
                                    // recommendations [c, a] gives planMatching [A, C].
                                    var planMatching = PlanData.Where(planRow => planList.Any(x => x == planRow.PlanID.Trim().ToUpper()));

                                    var newSortPlanList = planMatching.Select(x => x.PlanID.Trim().ToUpper()).ToList();
                                    // Drops recommendations with no matching plan and sequences
                                    // the rest by their index in newSortPlanList. In the example,
                                    // A gets 0 and C gets 1, so the collection becomes [A, C].
                                    RecomData.V_PRODUCT_RECOMMEND_Collection = RecomData.V_PRODUCT_RECOMMEND_Collection.Where(p => newSortPlanList.Any(x => x == p.PLAN_ID.Trim().ToUpper()))
                                        .Select(p => p.SetSequene(newSortPlanList.IndexOf(p.PLAN_ID.Trim().ToUpper()))).OrderBy(y => y.Sequene).ToList();

                                    // planMatching is a deferred LINQ query, re-evaluated on each
                                    // enumeration. With no match, the alert shows and the method
                                    // returns before the bar is built, while finally still hides
                                    // the loading indicator.
                                    if (planMatching != null && planMatching.Any())
                                    {
                                        // Passes the query by ref with RecomData, so
                                        // ModifyProductPremium may replace what becomes the
                                        // ItemsSource.
                                        ProductRecommendationUtility.ModifyProductPremium(ref planMatching, RecomData);
                                        Product_List.ItemsSource = planMatching;
                                    }
                                    else
                                    {
                                        await DisplayAlert("แจ้งเตือน", "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                                        return;
                                    }

                                    //---สร้างหลอดแสดงเบี้ยประกัน------------------
                                    stackBar.Children.Clear();
                                    ListCreateStackBar = new List<long>();
                                    // Bar values are the existing sum first (0 when OLD_CIS_SUM is
                                    // null) and then the chosen rate. For example, no old sum and
                                    // RATE_VALUE 500000 gives [0, 500000].
                                    ListCreateStackBar.Add(RecomData.OLD_CIS_SUM.HasValue == false ? 0 : RecomData.OLD_CIS_SUM.Value);
                                    ListCreateStackBar.Add(Premium.PremiumSick.RATE_VALUE);

                                    stackBar.Children.Add(CreateBar(ListCreateStackBar));

                                    // Shows the same existing sum, comma-formatted with a currency
                                    // suffix, or 0 when absent.
                                    lb5.Text = PublicClassConvert.TextCommaInt(RecomData.OLD_CIS_SUM == null ? "0" : RecomData.OLD_CIS_SUM.ToString()) + " บาท";
                                    //--------------------------------------------
                                 }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND, "OK");
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", RecomData.ProcessResult.ErrorMessage, "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        return;
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including JSON parsing and null fields, ends
                // here with a generic retry message.
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                return;
            }
            finally
            {
                // Runs on every return path, so the loading popup shown at the start is always
                // dismissed.
                await PopupExtension.HideLoading();
            }
        }
    }
}
