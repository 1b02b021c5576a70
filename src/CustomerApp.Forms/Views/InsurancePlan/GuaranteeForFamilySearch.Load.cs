/*
 * Builds a page that compares a customer's current, recommended and family-target coverage for the
 * plans passed in. The constructor stores the plan list and the premium request, sizes labels for
 * the device, and wires tap handlers that open popups, one of which receives the shared Premium
 * object. Each time the page appears, LoadData posts the request to the recommendation service,
 * keeps only the recommended plans that appear in the passed plan list, ordered as that list
 * orders them, and fills the list, the amount labels and the bar graph from the first remaining
 * plan. Every failure along the way ends in an alert, and the loading indicator is hidden in all
 * cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PanCardView;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuaranteeForFamilySearch : ContentPage
    {
        /// <summary>
        /// Plans supplied by the caller; their order decides the order of the recommended plans
        /// shown.
        /// </summary>
        List<ProductRecommendationModel> PlanData;

        V_PRODUCT_MODEL RecomData;

        /// <summary>
        /// Request body posted to the recommendation service; its PREMIUM, when set, overrides the
        /// service's premium.
        /// </summary>
        V_CAL_PREM_MODEL ParamData;

        /// <summary>
        /// Shared with the popup opened from editprice, which gets this same object; LoadData sets
        /// its PremiumGua.
        /// </summary>
        PREMIUM_VALUE_MODEL Premium;

        /// <summary>
        /// Snapshot of Premium taken at construction, before LoadData has set any value.
        /// </summary>
        PREMIUM_VALUE_MODEL OldPremium;

        /// <summary>
        /// Guards the tap handlers so a second tap is ignored while a handler is still running.
        /// </summary>
        bool FlagClick = true;

        int itemCount = 0;

        /// <summary>
        /// The three coverage amounts drawn in the bar graph, rebuilt on each load.
        /// </summary>
        List<long> ListCreateStackBar;
        
        public GuaranteeForFamilySearch(List<ProductRecommendationModel> _planData, 
            V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            // Keeps content inside the iOS safe area so it is not hidden by the notch or status
            // bar.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation,
                                                                                   "GuaranteeForFamilySearch",
                                                                                   this, true, false, false);
            BindingContext = TabMenuModel;
            ParamData = new V_CAL_PREM_MODEL();
            ParamData = _data;
            PlanData = new List<ProductRecommendationModel>();
            PlanData = _planData;
            Premium = new PREMIUM_VALUE_MODEL();
            OldPremium = new PREMIUM_VALUE_MODEL();
            OldPremium = (PREMIUM_VALUE_MODEL)Premium.Clone();
            #region CheckDesign
            // Android and iOS tablets get the same enlarged sizes; iOS phones only get a smaller
            // edit icon, and other cases keep the XAML defaults.
            if ((Device.RuntimePlatform == "Android") && (Device.Idiom == TargetIdiom.Tablet))
            {
                lb1.FontSize = 32;
                lb2.FontSize = 32;
                lb3.FontSize = 28;
                lb4.FontSize = 28;
                lb5.FontSize = 28;
                lb6.FontSize = 32;
                lb7.FontSize = 32;
                lb8.FontSize = 32;
                lb9.FontSize = 22;
                editprice.WidthRequest = 35;
                editprice.HeightRequest = 35;
            }
            if ((Device.RuntimePlatform == "iOS") && (Device.Idiom == TargetIdiom.Phone))
            {
                editprice.WidthRequest = 25;
                editprice.HeightRequest = 25;
            }
            if ((Device.RuntimePlatform == "iOS") && (Device.Idiom == TargetIdiom.Tablet))
            {
                lb1.FontSize = 32;
                lb2.FontSize = 32;
                lb3.FontSize = 28;
                lb4.FontSize = 28;
                lb5.FontSize = 28;
                lb6.FontSize = 32;
                lb7.FontSize = 32;
                lb8.FontSize = 32;
                lb9.FontSize = 22;
                editprice.WidthRequest = 35;
                editprice.HeightRequest = 35;
            }
            #endregion
            // Opens the premium popup with the shared Premium object and subscribes
            // Popup_Disappearing before the push, so the handler is attached before the popup can
            // close. FlagClick is reset only after the push completes.
            editprice.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        GuaranteeForFamilyPopup popup = new GuaranteeForFamilyPopup(Premium);
                        popup.Disappearing += Popup_Disappearing;
                        await this.Navigation.PushPopupAsync(popup);
                        FlagClick = true;
                    }
                })
            });
            // Opens a popup that takes no data from this page.
            i1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        Navigation.PushPopupAsync(new GuaranteeForFamilyPopup1());
                        FlagClick = true;
                    }
                })
            });
            i2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        Navigation.PushPopupAsync(new GuaranteeForFamilyPopup2());
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// Runs LoadData every time the page appears, which is why LoadData clears stackMain and
        /// stackBar before refilling them.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadData();
        }

        async Task LoadData()
        {
            // Any exception, including a parse failure or a missing status or output key, ends in
            // the generic connection alert from the catch block.
            try
            {
                await PopupExtension.ShowLoading();
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                                                                     "lornevia/CalRecommendProduct/", ParamData);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // A JSON boolean true turns into the string "True" through ToString, so this
                    // matches both that and a literal "True" string.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            RecomData = new V_PRODUCT_MODEL();
                            RecomData = JsonConvert.DeserializeObject<V_PRODUCT_MODEL>(jsonDoc["output"].ToString());
                            if (RecomData.ProcessResult.Successed)
                            {
                                if (RecomData.V_PRODUCT_RECOMMEND_Collection != null)
                                {
                                    if (RecomData.V_PRODUCT_RECOMMEND_Collection.Count > 0)
                                    {
                                        // Cleared here, and the counter reset, so that content
                                        // from an earlier appearance is not duplicated.
                                        stackMain.Children.Clear();
                                        itemCount = 0;

                                        // sort แบบประกัน
                                        var planList = RecomData.V_PRODUCT_RECOMMEND_Collection.Select(x => x.PLAN_ID.Trim().ToUpper());
                                        // Keeps rows in PlanData order. Ids are trimmed and
                                        // upper-cased on both sides, so " a1" matches "A1".
                                        var planMatching = PlanData.Where(planRow => planList.Any(x => x == planRow.PlanID.Trim().ToUpper()));
                                        List<string> newSortPlanList = planMatching.Select(x => x.PlanID.Trim().ToUpper()).ToList();
                                        // Keeps only recommended plans present in PlanData and
                                        // orders them by their index in newSortPlanList. For
                                        // example, with PlanData ids [C, X, A] and recommended [A,
                                        // C, D], newSortPlanList is [C, A], D is dropped, A gets
                                        // 1, C gets 0, and the result is [C, A].
                                        RecomData.V_PRODUCT_RECOMMEND_Collection = RecomData.V_PRODUCT_RECOMMEND_Collection
                                            .Where(p => newSortPlanList.Any(x => x == p.PLAN_ID.Trim().ToUpper()))
                                            .Select(p => p.SetSequene(newSortPlanList.IndexOf(p.PLAN_ID.Trim().ToUpper()))).OrderBy(y => y.Sequene).ToList();

                                        // When no passed plan matches, the labels and the bar are
                                        // left unchanged, and the finally block still hides the
                                        // loading indicator after the return.
                                        if (planMatching != null && planMatching.Any())
                                        {
                                            Product_List.ItemsSource = planMatching;
                                        }
                                        else
                                        {
                                            await DisplayAlert("แจ้งเตือน", "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                                            return;
                                        }

                                        lb2.Text = PublicClassConvert.TextCommaInt(RecomData.PREMIUM_FAM_RECOMMAND_FIX.ToString()) + " บาท";
                                        // First() is the first matching plan in PlanData order,
                                        // because of the sort above.
                                        lb6.Text = PublicClassConvert.TextCommaInt(RecomData.V_PRODUCT_RECOMMEND_Collection.First().OLD_SUMM.ToString()) + " บาท";
                                        lb7.Text = PublicClassConvert.TextCommaInt(RecomData.V_PRODUCT_RECOMMEND_Collection.First().RECOMMEND_SUMM.ToString()) + " บาท";
                                        lb8.Text = PublicClassConvert.TextCommaInt(RecomData.SUMM_FAM_RECOMMAND_FIX.ToString()) + " บาท";

                                        // A premium already in the request takes precedence over
                                        // the service's recommended premium, for both the label
                                        // and Premium.PremiumGua, replacing the text set on lb2
                                        // just above.
                                        if (ParamData.PREMIUM.HasValue)
                                        {
                                            Premium.PremiumGua = ParamData.PREMIUM.Value;
                                            lb2.Text = PublicClassConvert.TextCommaInt(ParamData.PREMIUM.Value.ToString()) + " บาท";
                                        }
                                        else
                                        {
                                            Premium.PremiumGua = RecomData.PREMIUM_FAM_RECOMMAND_FIX.Value;
                                            lb2.Text = PublicClassConvert.TextCommaInt(RecomData.PREMIUM_FAM_RECOMMAND_FIX.Value.ToString()) + " บาท";
                                        }

                                        stackBar.Children.Clear();
                                        ListCreateStackBar = new List<long>();
                                        // Bar order is current coverage, then recommended
                                        // coverage, then the family recommended coverage.
                                        // CreateBar's result becomes the only child of stackBar.
                                        ListCreateStackBar.Add(RecomData.V_PRODUCT_RECOMMEND_Collection.First().OLD_SUMM);
                                        ListCreateStackBar.Add(RecomData.V_PRODUCT_RECOMMEND_Collection.First().RECOMMEND_SUMM);
                                        ListCreateStackBar.Add(RecomData.SUMM_FAM_RECOMMAND_FIX.Value);
                                        stackBar.Children.Add(CreateBar(ListCreateStackBar));
                                    }
                                    else
                                    {
                                        // The service succeeded but recommended nothing; its own
                                        // not-found message is shown.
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
                                // The service reported a failure inside a successful response, so
                                // its error message is shown.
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
                        // A response whose status is not "True" is reported with the service's
                        // textError appended to the alert text.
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
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
            }
            finally
            {
                // Runs after the success path, every alert path, the early return and the catch
                // block alike.
                await PopupExtension.HideLoading();
            }
        }
    }
}
