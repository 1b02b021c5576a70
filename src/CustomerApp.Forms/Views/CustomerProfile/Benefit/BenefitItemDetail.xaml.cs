/*
 * Builds a page that shows either the full benefit summary of one insurance policy or only the
 * documents attached to one rider, depending on the method name passed to the constructor.
 * OnAppearing clears the page and checks connectivity and login, then calls
 * RefreshData_PolicyDetail or RefreshData_RiderDocument. Those methods fetch JSON from the service
 * and append rows to MainStack through the CreateGrid… builder helpers. Tappable rows either push
 * further detail pages or download and preview files. All of them share the FlagClick guard, so
 * only one tap is handled at a time. The login helpers at the end decide whether loading may go
 * ahead, and after a passcode popup closes they start the same reload again.
 */
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Views.LogIn;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using CustomerApp.Utilitys;
using Xamarin.Essentials;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitItemDetail : ContentPage
    {
        DeviceFeaturesHelper _deviceFeaturesHelper;

        /// <summary>
        /// Policy key for this page. It is sent encrypted to the detail and rider endpoints and
        /// passed raw to the document lookups. It is nullable so the long? constructor can pass its
        /// argument straight through.
        /// </summary>
        private long? _PolicyId;
        /// <summary>
        /// Selects the loading path. Exactly "RiderDocument" loads only the rider documents; any
        /// other value, null included, loads the full policy detail. OnAppearing and
        /// Nav_Disappearing both read it the same way.
        /// </summary>
        private string _Method_Name;
        /// <summary>
        /// Used only by the rider document path: _CovGroup goes to the rider lookup, while
        /// _policy_NO and _PlanTitle fill the header labels, because that path makes no detail
        /// request that could supply them.
        /// </summary>
        private string _CovGroup;
        private string _policy_NO;
        private string _PlanTitle;

        /// <summary>
        /// Takes an int policy id and widens it to long; otherwise it does the same work as the
        /// long? overload. A change to one constructor needs the same change in the other, or the
        /// two entry points will set the page up differently.
        /// </summary>
        public BenefitItemDetail(int policY_ID, string Method_Name, string CovGroup, string policy_NO, string PlanTitle)
        {
            InitializeComponent();
            // Keeps the page content inside the iOS safe area, so rows are not drawn under the
            // notch or the home indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            // Wires the shared tab menu to this page's navigation under the "BenefitDetail" key.
            // The returned model replaces TabMenuModel.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "BenefitDetail", this, true, false, false);

            // Converting an int to long always succeeds, so _PolicyId is never null when this
            // constructor is used.
            _PolicyId = Convert.ToInt64(policY_ID);
            _Method_Name = Method_Name;
            _CovGroup = CovGroup;
            _policy_NO = policy_NO;
            _PlanTitle = PlanTitle;
        }

        public BenefitItemDetail(long? PolicyId, string Method_Name, string CovGroup, string policy_NO, string PlanTitle)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "BenefitDetail", this, true, false, false);

            // PolicyId may be null here. ToString on an empty long? gives an empty string, and
            // that empty text is what the encryption call and the lookups then receive.
            _PolicyId = PolicyId;
            _Method_Name = Method_Name;
            _CovGroup = CovGroup;
            _policy_NO = policy_NO;
            _PlanTitle = PlanTitle;
        }

        /// <summary>
        /// Runs every time the page becomes visible, including on return from a pushed detail page.
        /// The whole content is therefore rebuilt from the service each time rather than cached.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing first is needed because every refresh appends to MainStack instead of
            // replacing it. Without it, rows would repeat each time the page reappears.
            if (MainStack.Children != null) MainStack.Children.Clear();

            // When offline, only the no-internet popup is pushed. The page stays empty until it
            // appears again and the check passes.
            if(!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                // ShowNavigationLogin returns true only for a logged-in customer with no pending
                // passcode check. In every other case it has already opened a login popup, a PIN
                // popup or another page, so nothing is loaded here.
                if (ShowNavigationLogin(Navigation))
                {
                    // Same dispatch as in Nav_Disappearing; keep the two in step if a new method
                    // name is added.
                    if (_Method_Name == "RiderDocument")
                    {
                        await RefreshData_RiderDocument();
                    }
                    else
                    {
                        await RefreshData_PolicyDetail();
                    }
                }
            }
        }

        /// <summary>
        /// One flag for the whole page. Each tap handler clears it before navigating or downloading
        /// and sets it back afterwards, so a second tap on any row is ignored while the first is
        /// still in flight.
        /// </summary>
        private bool FlagClick = true;

        //Cover method PolicyDetail 
        private async Task RefreshData_PolicyDetail()
        {
            try
            {
                // The loading popup is hidden in finally, so it closes on success, on a failed
                // status and on an exception alike.
                await PopupExtension.ShowLoading();

                // Anonymous body reused later for the rider request. The policy id is encrypted
                // before sending, and the token field carries the logged-in user id.
                var posttData = new
                {
                    policyId = publicClassApi.EncryptQueryString(_PolicyId.ToString()),
                    Token = PublicClass.UserId.MyProperty // Token User Login
                };

                var returnData = await publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/GetPolicyDetail/", posttData);

                var joResponse = StringExtension.JObjectParse(returnData);
                if (joResponse != null)
                {
                    // Status is compared as text with the exact case "True". Any other value skips
                    // all rendering without a message, leaving the cleared page and the old header
                    // labels.
                    if (joResponse["status"].ToString() == "True")
                    {
                        // "output" holds JSON as a string, so it is parsed a second time.
                        // Malformed text throws here and lands in the catch below, which shows the
                        // parser's message.
                        JToken OutputDetail = JToken.Parse(joResponse["output"].ToString());
                        if (OutputDetail != null)
                        {
                            // Lower-cased before the comparison, so "True", "true" and "TRUE" all
                            // count as success on this check.
                            if (OutputDetail["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                            {
                                // Each field falls back to "-" when the service sends an empty
                                // string. PolicyID is the exception: an empty value stays empty.
                                // If a key is missing entirely, the indexer returns null and
                                // ToString throws NullReferenceException, which the catch turns
                                // into an alert. Example: ASS_TERM "20" becomes "20" plus the year
                                // suffix, and "" becomes "-". The PAR fields use Value<string>
                                // instead, which returns null for a missing key or a JSON null and
                                // so falls back to "-" without throwing. An empty PAR string,
                                // however, stays empty.
                                BenefitDetailModel objectData = new BenefitDetailModel()
                                {
                                    PolicyID = OutputDetail["POLICY_ID"].ToString() != "" ? OutputDetail["POLICY_ID"].ToString() : "",

                                    TitleHeader = OutputDetail["TITLE"].ToString() != "" ? OutputDetail["TITLE"].ToString() : "-",
                                    Title = OutputDetail["POLICY"].ToString() != "" ? "กรมธรรม์เลขที่ " + OutputDetail["POLICY"].ToString() : "-",

                                    ASS_TERM = OutputDetail["ASS_TERM"].ToString() != "" ? OutputDetail["ASS_TERM"].ToString() + " ปี" : "-",
                                    PAY_TERM = OutputDetail["PAY_TERM"].ToString() != "" ? OutputDetail["PAY_TERM"].ToString() + " ปี" : "-",

                                    MATURITY_DETAIL = OutputDetail["MATURITY_DETAIL"].ToString() != "" ? OutputDetail["MATURITY_DETAIL"].ToString() : "-",
                                    MATURITY_DETAIL_FLAG = OutputDetail["MATURITY_DETAIL_POPUP"].ToString() != "" ? OutputDetail["MATURITY_DETAIL_POPUP"].ToString() : "-",

                                    DEVIDEND_DETAIL = OutputDetail["DEVIDEND_DETAIL"].ToString() != "" ? OutputDetail["DEVIDEND_DETAIL"].ToString() : "-",
                                    DEVIDEND_DETAIL_FLAG = OutputDetail["DEVIDEND_DETAIL_POPUP"].ToString() != "" ? OutputDetail["DEVIDEND_DETAIL_POPUP"].ToString() : "-",

                                    PENSION_DETAIL = OutputDetail["PENSION_DETAIL"].ToString() != "" ? OutputDetail["PENSION_DETAIL"].ToString() : "-",
                                    PENSION_DETAIL_FLAG = OutputDetail["PENSION_DETAIL_POPUP"].ToString() != "" ? OutputDetail["PENSION_DETAIL_POPUP"].ToString() : "-",

                                    DEATH_DETAIL = OutputDetail["DEATH_DETAIL"].ToString() != "" ? OutputDetail["DEATH_DETAIL"].ToString() : "-",
                                    DEATH_DETAIL_FLAG = OutputDetail["DEATH_DETAIL_POPUP"].ToString() != "" ? OutputDetail["DEATH_DETAIL_POPUP"].ToString() : "-",

                                    SPECIAL_BONUS_DETAIL = OutputDetail["SPECIAL_BONUS_DETAIL"].ToString() != "" ? OutputDetail["SPECIAL_BONUS_DETAIL"].ToString() : "-",
                                    BNS_DETAIL = OutputDetail["BNS_DETAIL"].ToString() != "" ? OutputDetail["BNS_DETAIL"].ToString() : "-",
                                    BNS_DETAIL_FLAG = OutputDetail["BNS_DETAIL_POPUP"].ToString() != "" ? OutputDetail["BNS_DETAIL_POPUP"].ToString() : "-",

                                    PE_RIDER_FLG = OutputDetail["PE_RIDER_DETAIL_POPUP"].ToString() != "" ? OutputDetail["PE_RIDER_DETAIL_POPUP"].ToString() : "-",
                                    PE_RIDER_DETAIL = OutputDetail["PE_RIDER_DETAIL"].ToString() != "" ? OutputDetail["PE_RIDER_DETAIL"].ToString() : "-",

                                    PAR_DETAIL_FLG = OutputDetail.Value<string>("PAR_DETAIL_POPUP") != null ? OutputDetail.Value<string>("PAR_DETAIL_POPUP") : "-",
                                    PAR_DETAIL = OutputDetail.Value<string>("PAR_DETAIL") != null ? OutputDetail.Value<string>("PAR_DETAIL") : "-",

                                    SUMM = OutputDetail["SUMM"].ToString() != "" ? PublicClassConvert.StringToMoney(OutputDetail["SUMM"].ToString()) + " บาท" : "-",
                                    PREMIUM = OutputDetail["PREMIUM"].ToString() != "" ? PublicClassConvert.StringToMoney(OutputDetail["PREMIUM"].ToString()) + " บาท" : "-",
                                    P_MODE = OutputDetail["P_MODE"].ToString() != "" ? OutputDetail["P_MODE"].ToString() : "-",
                                    ISU_DT = OutputDetail["ISU_DT_STR"].ToString() != "" ? OutputDetail["ISU_DT_STR"].ToString() : "-",
                                    MAT_DT = OutputDetail["MAT_DT_STR"].ToString() != "" ? OutputDetail["MAT_DT_STR"].ToString() : "-",
                                    STATUS = OutputDetail["STATUS"].ToString() != "" ? OutputDetail["STATUS"].ToString() : "-",
                                    NXTDUE_DT = OutputDetail["NXTDUE_DT_STR"].ToString() != "" ? OutputDetail["NXTDUE_DT_STR"].ToString() : "-",
                                };

                                #region MATURITY_DETAIL_POPUP
                                // Each popup model is built only when its flag is exactly "Y". The
                                // model is therefore non-null exactly when CreateGridLineEx1 shows
                                // the info icon for that row. A flag of "-" (sent empty by the
                                // service) or any other value leaves the popup null.
                                if (objectData.MATURITY_DETAIL_FLAG == "Y")
                                {
                                    // Treated as an array. Count() counts its child tokens, so an
                                    // array of 3 items gives a 3-element strDetail, and each item
                                    // is copied as its ToString text. A missing key makes Count()
                                    // throw, and the catch reports it.
                                    var MATURITY_DETAIL_ALL_Json = OutputDetail["MATURITY_DETAIL_ALL"];
                                    objectData.MATURITY_DETAIL_POPUP = new BenefitPopupModel()
                                    {
                                        strTitle = "เงินครบกำหนด",
                                        strDetail = new string[(MATURITY_DETAIL_ALL_Json.Count())],
                                    };

                                    for (var i = 0; i < MATURITY_DETAIL_ALL_Json.Count(); i++)
                                    {
                                        objectData.MATURITY_DETAIL_POPUP.strDetail[i] = MATURITY_DETAIL_ALL_Json[i].ToString();
                                    }
                                }
                                #endregion

                                #region DEVIDEND_DETAIL_POPUP
                                // Same pattern as the maturity block: the ..._ALL array fills a
                                // detail array of the same length, under its own popup title.
                                if (objectData.DEVIDEND_DETAIL_FLAG == "Y")
                                {
                                    var DEVIDEND_DETAIL_ALL_Json = OutputDetail["DEVIDEND_DETAIL_ALL"];
                                    objectData.DEVIDEND_DETAIL_POPUP = new BenefitPopupModel()
                                    {
                                        strTitle = "เงินจ่ายตามเงื่อนไข",
                                        strDetail = new string[(DEVIDEND_DETAIL_ALL_Json.Count())],
                                    };

                                    for (var i = 0; i < DEVIDEND_DETAIL_ALL_Json.Count(); i++)
                                    {
                                        objectData.DEVIDEND_DETAIL_POPUP.strDetail[i] = DEVIDEND_DETAIL_ALL_Json[i].ToString();
                                    }
                                }
                                #endregion

                                #region BNS_DETAIL_POPUP
                                if (objectData.BNS_DETAIL_FLAG == "Y")
                                {
                                    var BNS_DETAIL_ALL_Json = OutputDetail["BNS_DETAIL_ALL"];
                                    objectData.BNS_DETAIL_POPUP = new BenefitPopupModel()
                                    {
                                        strTitle = "การจ่ายเงินปันผล/เงินสมนาคุณ",
                                        strDetail = new string[(BNS_DETAIL_ALL_Json.Count())],
                                    };

                                    for (var i = 0; i < BNS_DETAIL_ALL_Json.Count(); i++)
                                    {
                                        objectData.BNS_DETAIL_POPUP.strDetail[i] = BNS_DETAIL_ALL_Json[i].ToString();
                                    }
                                }
                                #endregion

                                #region DEATH_DETAIL_POPUP
                                if (objectData.DEATH_DETAIL_FLAG == "Y")
                                {
                                    var DEATH_DETAIL_ALL_Json = OutputDetail["DEATH_DETAIL_ALL"];
                                    objectData.DEATH_DETAIL_POPUP = new BenefitPopupModel()
                                    {
                                        strTitle = "ผลประโยชน์กรณีเสียชีวิต",
                                        strDetail = new string[(DEATH_DETAIL_ALL_Json.Count())],
                                    };

                                    for (var i = 0; i < DEATH_DETAIL_ALL_Json.Count(); i++)
                                    {
                                        objectData.DEATH_DETAIL_POPUP.strDetail[i] = DEATH_DETAIL_ALL_Json[i].ToString();
                                    }
                                }
                                #endregion

                                #region PENSION_DETAIL_POPUP
                                if (objectData.PENSION_DETAIL_FLAG == "Y")
                                {
                                    var PENSION_DETAIL_ALL_Json = OutputDetail["PENSION_DETAIL_ALL"];
                                    objectData.PENSION_DETAIL_POPUP = new BenefitPopupModel()
                                    {
                                        strTitle = "เงินบำนาญ",
                                        strDetail = new string[(PENSION_DETAIL_ALL_Json.Count())],
                                    };

                                    for (var i = 0; i < PENSION_DETAIL_ALL_Json.Count(); i++)
                                    {
                                        objectData.PENSION_DETAIL_POPUP.strDetail[i] = PENSION_DETAIL_ALL_Json[i].ToString();
                                    }
                                }
                                #endregion

                                #region PE_RIDER_POPUP
                                // This flag is named PE_RIDER_FLG, not ..._FLAG. It is read from
                                // the PE_RIDER_DETAIL_POPUP key and drives both this block and the
                                // icon on the matching row.
                                if (objectData.PE_RIDER_FLG == "Y")
                                {
                                    var PE_RIDER_DETAIL_ALL_Json = OutputDetail["PE_RIDER_DETAIL_ALL"];
                                    objectData.PE_RIDER_POPUP = new BenefitPopupModel()
                                    {
                                        strTitle = "สัญญามีผลประโยชน์พิเศษ (มพ.)",
                                        strDetail = new string[(PE_RIDER_DETAIL_ALL_Json.Count())],
                                    };

                                    for (var i = 0; i < PE_RIDER_DETAIL_ALL_Json.Count(); i++)
                                    {
                                        objectData.PE_RIDER_POPUP.strDetail[i] = PE_RIDER_DETAIL_ALL_Json[i].ToString();
                                    }
                                }
                                #endregion

                                #region PAR_DETAIL_POPUP
                                // Unlike the blocks above, PAR_DETAIL_ALL is not walked item by
                                // item. Its whole text, whether string or array, becomes the only
                                // entry of the detail array.
                                if (objectData.PAR_DETAIL_FLG == "Y")
                                {
                                    objectData.PAR_DETAIL_POPUP = new BenefitPopupModel()
                                    {
                                        strTitle = "เงินปันผล (ขึ้นอยู่กับผลการดำเนินงานของบริษัท)",
                                        strDetail = new string[] { OutputDetail["PAR_DETAIL_ALL"].ToString()},
                                    };
                                }
                                #endregion

                                // Header labels are set only after the model is complete. A throw
                                // while reading fields therefore leaves the labels unchanged.
                                LbTitleHeader.Text = objectData.TitleHeader;
                                LbTitle.Text = objectData.Title;

                                #region StackLayout HL
                                // First section: status, terms and the benefit lines, in a fixed
                                // order. Rows built with CreateGridLineEx1 get an info icon when
                                // their flag is "Y".
                                MainStack.Children.Add(new StackLayout()
                                {
                                    Padding = new Thickness(0, 15),
                                    Spacing = 0,

                                    Children =
                                    {
                                        //สถานะ
                                        CreateGridLine("สถานะ : ", objectData.STATUS),

                                        //ระยะเวลาเอาประกันภัย
                                        CreateGridLine("ระยะเวลาเอาประกันภัย : ", objectData.ASS_TERM),

                                        //ระยะเวลาชำระเบี้ย
                                        CreateGridLine("ระยะเวลาชำระเบี้ย : ", objectData.PAY_TERM),

                                        //เงินครบกำหนด
                                        CreateGridLineEx1("เงินครบกำหนด : ", objectData.MATURITY_DETAIL, objectData.MATURITY_DETAIL_FLAG, objectData.MATURITY_DETAIL_POPUP),

                                        //เงินจ่ายตามเงื่อนไข
                                        CreateGridLineEx1("เงินจ่ายตามเงื่อนไข : ", objectData.DEVIDEND_DETAIL, objectData.DEVIDEND_DETAIL_FLAG, objectData.DEVIDEND_DETAIL_POPUP),

                                        //การจ่ายเงินปันผล/เงินสมนาคุณ
                                        CreateGridLineEx1("การจ่ายเงินปันผล/เงินสมนาคุณ : ", objectData.BNS_DETAIL, objectData.BNS_DETAIL_FLAG, objectData.BNS_DETAIL_POPUP),

                                        //ผลประโยชน์กรณีเสียชีวิต
                                        CreateGridLineEx1("ผลประโยชน์กรณีเสียชีวิต : ", objectData.DEATH_DETAIL, objectData.DEATH_DETAIL_FLAG, objectData.DEATH_DETAIL_POPUP),

                                        //เงินจ่ายคืนพิเศษ
                                        CreateGridLine("เงินจ่ายคืนพิเศษ : ", objectData.SPECIAL_BONUS_DETAIL),

                                        //เงินบำนาญ
                                        CreateGridLineEx1("เงินบำนาญ : ", objectData.PENSION_DETAIL, objectData.PENSION_DETAIL_FLAG, objectData.PENSION_DETAIL_POPUP),

                                        //สัญญามีผลประโยชน์พิเศษ
                                        CreateGridLineEx1("สัญญามีผลประโยชน์พิเศษ (มพ.) : ", objectData.PE_RIDER_DETAIL, objectData.PE_RIDER_FLG, objectData.PE_RIDER_POPUP),

                                        //เงินปันผล (ขึ้นอยู่กับผลการดำเนินงานของบริษัท)
                                        CreateGridLineEx1("เงินปันผล (ขึ้นอยู่กับผลการดำเนินงานของบริษัท) : ", objectData.PAR_DETAIL, objectData.PAR_DETAIL_FLG, objectData.PAR_DETAIL_POPUP),
                                    }
                                });

                                // One-pixel light gray divider between sections; the same divider
                                // follows each later section.
                                MainStack.Children.Add(new BoxView() { BackgroundColor = Color.LightGray, HeightRequest = 1 });

                                // Second section: sum assured, premium, payment mode and the
                                // dates, under a centered blue heading on a light background.
                                MainStack.Children.Add(new StackLayout()
                                {
                                    Padding = new Thickness(0, 15),
                                    BackgroundColor = Color.WhiteSmoke,
                                    Spacing = 0,

                                    Children =
                                    {
                                        new Label()
                                        {
                                            Margin = new Thickness(0, 0, 0, 5),
                                            Text = "ความคุ้มครองตามกรมธรรม์",
                                            Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                                            TextColor = Color.FromHex("#0057a8"),
                                            HorizontalOptions = LayoutOptions.Center
                                        },

                                        CreateGridLine("ทุนประกัน : ", objectData.SUMM),
                                        CreateGridLine("เบี้ยประกันต่องวด : ", objectData.PREMIUM),
                                        CreateGridLine("ชำระเบี้ยราย : ", objectData.P_MODE),
                                        CreateGridLine("เริ่มคุ้มครอง : ", objectData.ISU_DT),
                                        CreateGridLine("ครบกำหนดสัญญา : ", objectData.MAT_DT),
                                        CreateGridLine("ชำระเบี้ยงวดถัดไป : ", objectData.NXTDUE_DT),
                                    }
                                });

                                MainStack.Children.Add(new BoxView() { BackgroundColor = Color.LightGray, HeightRequest = 1 });
                                #endregion

                                #region CreateRider
                                // Second request, to a different endpoint but with the same
                                // posttData. It runs only after the detail succeeded, so a failing
                                // detail never shows riders.
                                var ResultRider = await publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/GetDataPolBenefitByPolicyId/", posttData);

                                // Unlike the detail response, this one goes through JObject.Parse,
                                // which throws on text that is not a JSON object. The catch then
                                // shows the message, and the document list below is skipped as
                                // well.
                                var joResponse_dataRider = JObject.Parse(ResultRider);
                                if (joResponse_dataRider != null)
                                {
                                    if (joResponse_dataRider["status"].ToString() == "True")
                                    {
                                        JObject OutputRider = JObject.Parse(joResponse_dataRider["output"].ToString());
                                        if (OutputRider != null)
                                        {
                                            var DataRider = OutputRider["DATA_POL_BENEFIT_BY_POLICY_ID"];
                                            // A JSON null prints as an empty string, so the whole
                                            // rider section, heading included, is left out when
                                            // the service sends no data.
                                            if (DataRider.ToString() != "")
                                            {
                                                StackLayout StackRider = new StackLayout()
                                                {
                                                    Padding = new Thickness(0, 15),
                                                    BackgroundColor = Color.WhiteSmoke,
                                                    Spacing = 0,

                                                    Children =
                                                    {
                                                        new Label()
                                                        {
                                                            Margin = new Thickness(0, 0, 0, 5),
                                                            Text = "สัญญาเพิ่มเติม",
                                                            Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                                                            TextColor = Color.FromHex("#0057a8"),
                                                            HorizontalOptions = LayoutOptions.Center
                                                        }
                                                    }
                                                };

                                                // Rows keep the order the service sends. DISPLAY_HL
                                                // "Y" makes a row that opens BenefitDetailPromise;
                                                // any other value makes a plain label pair.
                                                for (var i = 0; i < DataRider.Count(); i++)
                                                {
                                                    if (DataRider[i]["DISPLAY_HL"].ToString() == "Y")
                                                    {
                                                        var PlanTitle = DataRider[i]["PLAN_TITLE"].ToString() != "" ? DataRider[i]["PLAN_TITLE"].ToString() : "-";

                                                        var StrSummDtl = DataRider[i]["STR_SUMM_DTL"].ToString() != "" ? DataRider[i]["STR_SUMM_DTL"].ToString() : "-";

                                                        // A missing plan id or sum defaults to "0" rather
                                                        // than "-". These values are not displayed; they are
                                                        // passed on to BenefitDetailPromise.
                                                        var RDPLAN_ID = DataRider[i]["RDPLAN_ID"].ToString() != "" ? DataRider[i]["RDPLAN_ID"].ToString() : "0";

                                                        var SUMM = DataRider[i]["SUMM"].ToString() != "" ? DataRider[i]["SUMM"].ToString() : "0";

                                                        StackRider.Children.Add(CreateGridLineEx2(PlanTitle, StrSummDtl, RDPLAN_ID, SUMM));
                                                    }
                                                    else
                                                    {
                                                        // Plain row: the title gets " : " appended here,
                                                        // while CreateGridLineEx2 appends it itself, so both
                                                        // kinds of row read the same.
                                                        var PlanTitle = DataRider[i]["PLAN_TITLE"].ToString() != "" ? DataRider[i]["PLAN_TITLE"].ToString() : "-";

                                                        var StrSummDtl = DataRider[i]["STR_SUMM_DTL"].ToString() != "" ? DataRider[i]["STR_SUMM_DTL"].ToString() : "-";

                                                        StackRider.Children.Add(CreateGridLine(PlanTitle + " : ", StrSummDtl));
                                                    }
                                                }

                                                MainStack.Children.Add(StackRider);

                                                MainStack.Children.Add(new BoxView() { BackgroundColor = Color.LightGray, HeightRequest = 1 });
                                            }
                                        }
                                    }
                                }
                                #endregion

                                #region CreateRiderDocument
                                // Attached documents come from a separate lookup keyed by the raw,
                                // unencrypted policy id. The header and rows are added only when
                                // the result holds at least one item; otherwise the section is
                                // simply absent.
                                var resultLifeDocument_Data = await PublicClass.publicClassApi.GetDataLifeDocument(_PolicyId);

                                //สัญญาหลัก
                                if (resultLifeDocument_Data != null && resultLifeDocument_Data.Any())
                                {
                                    // The header is added before the rows so that it sits above
                                    // them in MainStack.
                                    await CreateHeaderDocumentList();

                                    foreach (ResultCoverageDocument dataObject in resultLifeDocument_Data)
                                    {
                                        // Awaited one at a time so rows are appended in result
                                        // order.
                                        await CreateGridDocumentList(dataObject);
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // Failure reported by the service: show its message, then leave
                                // the page without animation. The finally still hides the loading
                                // popup afterwards.
                                await DisplayAlert("แจ้งเตือน", OutputDetail["ProcessResult"]["ErrorMessage"].ToString(), "OK");
                                await Navigation.PopAsync(false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the rider or document calls, shows its
                // message. Rows already added before the throw stay on screen.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        //Cover method RiderDocument 
        private async Task RefreshData_RiderDocument()
        {
            try
            {
                await PopupExtension.ShowLoading();  
                
                // The rider path uses the policy id together with the coverage group. No detail
                // request is made, so the header text comes from the constructor arguments.
                var resultLifeDocuments = await publicClassApi.GetDataRiderDocument(_PolicyId, _CovGroup);

                if (resultLifeDocuments != null && resultLifeDocuments.Any())
                {
                    // IsNotNull is the project's own string extension; when it reports false, the
                    // header shows "-".
                    LbTitleHeader.Text = (_PlanTitle.IsNotNull()) ? _PlanTitle : "-";
                    // The policy number is appended as given; a null concatenates as an empty
                    // string.
                    LbTitle.Text = "กรมธรรม์เลขที่ " + _policy_NO;

                    await CreateHeaderDocumentList();

                    foreach (ResultCoverageDocument dataObject in resultLifeDocuments)
                    {
                        await CreateGridDocumentList(dataObject);
                    }
                }
                else
                {
                    // An empty or null result is turned into an exception. The catch below then
                    // shows a single "not found" alert through the same path as real errors.
                    throw new Exception("ไม่พบข้อมูล RiderDocument!");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        #region Create GridLine Detail
        /// <summary>
        /// Builds one label/value row. The name sits on the left in a star column and the value on
        /// the right in an auto column, right-aligned, word-wrapped and blue. Both labels take
        /// labelHeaderStyle from the application resources.
        /// </summary>
        private Grid CreateGridLine(string Name, string Value)
        {
            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            #region Col 0
            // Column 0 gets a 15 left margin to match the value's 15 right margin, so both edges
            // line up with the other rows in the section.
            grid.Children.Add(new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                Text = Name,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Default,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 0);
            #endregion

            #region Col 1
            // The value column sizes to its text. Long values wrap at word boundaries instead of
            // running past the screen edge.
            grid.Children.Add(new Label
            {
                Margin = new Thickness(0, 0, 15, 0),
                Text = Value,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            }, 1, 0);
            #endregion

            return grid;
        }

        /// <summary>
        /// Like CreateGridLine, but column 0 is a horizontal stack: the title, plus an info icon
        /// when Flag is "Y". Tapping the icon opens BenefitDetailSpacial with the popup model for
        /// that row.
        /// </summary>
        private Grid CreateGridLineEx1(string Title, string Value, string Flag, BenefitPopupModel Data)
        {
            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            #region Col 0
            StackLayout StackTitle = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0,

                Children =
                {
                    //Left
                    new Label
                    {
                        Margin = new Thickness(15, 0, 0, 0),
                        Text = Title,
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.Default,
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    }
                }
            };

            //Center
            if (Flag == "Y")
            {
                // The icon appears only for flag "Y". In RefreshData_PolicyDetail that is also the
                // only case in which Data is assigned, so the pushed page always gets a non-null
                // model.
                StackTitle.Children.Add(new Image
                {
                    Source = ImageSource.FromFile("BlueIicon"),
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = 0,

                    //Command Create
                    GestureRecognizers =
                    {
                        new TapGestureRecognizer
                        {
                            // The command captures this row's Data, so each icon opens its own
                            // popup model even though all rows share one builder.
                            Command = new Command(async () =>
                            {
                                if(FlagClick)
                                {
                                    FlagClick = false;
                                    // FlagClick becomes true again as soon as the push finishes,
                                    // not when the pushed page closes.
                                    await Navigation.PushAsync(new BenefitDetailSpacial(Data), false);
                                    FlagClick = true;
                                }
                            })
                        }
                    }
                });
            }

            grid.Children.Add(StackTitle, 0, 0);
            #endregion

            #region Col 1
            grid.Children.Add(new Label
            {
                Margin = new Thickness(15, 0),
                Text = Value,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            }, 1, 0);
            #endregion

            return grid;
        }

        /// <summary>
        /// Overload with a fixed title. Value1 "Y" adds the icon and shows the affirmative word on
        /// the right; anything else shows the negative word and no icon. Value2 is passed as a
        /// string to BenefitDetailSpacial.
        /// </summary>
        private Grid CreateGridLineEx1(string Value1, string Value2)
        {
            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            #region Col 0
            StackLayout StackTitle = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0,

                Children =
                {
                    //Left
                    new Label
                    {
                        Margin = new Thickness(15, 0, 0, 0),
                        Text = "สัญญามีผลประโยชน์พิเศษ [มพ.] : ",
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.Default,
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    }
                }
            };

            //Center
            if (Value1 == "Y")
            {
                StackTitle.Children.Add(new Image
                {
                    Source = ImageSource.FromFile("BlueIicon"),
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = 0,

                    //Command Create
                    GestureRecognizers =
                    {
                        new TapGestureRecognizer
                        {
                            Command = new Command(async () =>
                            {
                                if(FlagClick)
                                {
                                    FlagClick = false;
                                    await Navigation.PushAsync(new BenefitDetailSpacial(Value2), false);
                                    FlagClick = true;
                                }
                            })
                        }
                    }
                });
            }

            grid.Children.Add(StackTitle, 0, 0);
            #endregion

            #region Col 1
            // The right column shows only whether the flag is "Y"; it does not show any detail
            // text.
            grid.Children.Add(new Label
            {
                Margin = new Thickness(15, 0),
                Text = (Value1 == "Y" ? "มี" : "ไม่มี"),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            }, 1, 0);
            #endregion

            return grid;
        }

        /// <summary>
        /// Rider row that always shows the icon. A tap opens BenefitDetailPromise with the plan id,
        /// the sum and the plan title, and the right column shows Value2.
        /// </summary>
        private Grid CreateGridLineEx2(string Value1, string Value2, string RDPLAN_ID, string SUMM)
        {
            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            #region Col 0
            // The title and the icon share one horizontal stack in column 0, so the icon sits
            // right after the title text.
            grid.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0,

                Children =
                {
                    //Left
                    new Label
                    {
                        Margin = new Thickness(15, 0, 0, 0),
                        Text = Value1 + " : ",
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.Default,
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    },

                    //Center
                    new Image
                    {
                        Source = ImageSource.FromFile("BlueIicon"),
                        HeightRequest = 18,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Margin = 0,

                        //Command Create
                        GestureRecognizers =
                        {
                            new TapGestureRecognizer
                            {
                                Command = new Command(async () =>
                                {
                                    if(FlagClick)
                                    {
                                        FlagClick = false;
                                        // Argument order: RDPLAN_ID, then SUMM, then the plan
                                        // title taken from Value1.
                                        await Navigation.PushAsync(new BenefitDetailPromise(RDPLAN_ID, SUMM, Value1), false);
                                        FlagClick = true;
                                    }
                                })
                            }
                        }
                    }
                }
            }, 0, 0);
            #endregion

            #region Col 1
            grid.Children.Add(new Label
            {
                Margin = new Thickness(15, 0),
                Text = Value2,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            }, 1, 0);
            #endregion

            return grid;
        }
        #endregion

        #region CreateDocumentList

        /// <summary>
        /// Adds a bordered header box with the document section title. Column 0 is left empty at 40
        /// wide, so the title lines up with the file names in rows that have the PDF icon there.
        /// The box has no tap handler and awaits nothing.
        /// </summary>
        private async Task CreateGridHeadDocList()
        {
            var TitleDoc = "เอกสารความคุ้มครองแนบกรมธรรม์" ;

            var GridRadius = new GridRadius
            {
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Gray,
                RoundedCornerRadius = 8,
                BorderWidth = 2,
                Margin = new Thickness(10, 10, 10, 10)
            };

            Grid GridDataRow = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // A fixed 40-unit icon column and a star column for text, in one 60-high row; every
            // document row uses this same layout.
            GridDataRow.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            GridDataRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            GridDataRow.RowDefinitions.Add(new RowDefinition { Height = 60 });

            #region Right Col
            // Tablets get a 12 margin on every side; phones get none.
            GridDataRow.Children.Add(new Label
            {
                Text = TitleDoc,
                TextColor = Color.Gray,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,

                Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(12, 12, 12, 12) : new Thickness(0, 00, 0, 0),
            }, 1, 0);
            #endregion

            GridRadius.Children.Add(GridDataRow);
            MainStack.Children.Add(GridRadius);
        }

        /// <summary>
        /// Adds one bordered row for a V_RIDERDOCS entry: the PDF icon, the shortened file name,
        /// and a tap that fetches the file and previews it.
        /// </summary>
        private async Task CreateGridDocList(V_RIDERDOCS V_RIDERDOCS_DATA)
        {
            //TitleDoc
            var TitleDoc = "" ;
            // Names are shortened by hand. On a phone, a name longer than 40 keeps its first 39
            // characters plus "..."; on a tablet, a name longer than 80 keeps 79 plus "...".
            // Example: a 45-character name on a phone becomes 42 characters, while a name of
            // exactly 40 stays whole. A null or empty name, or any device type other than phone or
            // tablet, gives an empty title.
            if(Device.Idiom==TargetIdiom.Phone)
                TitleDoc = V_RIDERDOCS_DATA.FILE_NAME != null && V_RIDERDOCS_DATA.FILE_NAME != "" ? V_RIDERDOCS_DATA.FILE_NAME.Length>40 ? V_RIDERDOCS_DATA.FILE_NAME.Substring(0,39)+ "..." : V_RIDERDOCS_DATA.FILE_NAME : "";
            else if(Device.Idiom==TargetIdiom.Tablet)
                TitleDoc = V_RIDERDOCS_DATA.FILE_NAME != null && V_RIDERDOCS_DATA.FILE_NAME != "" ? V_RIDERDOCS_DATA.FILE_NAME.Length>80 ? V_RIDERDOCS_DATA.FILE_NAME.Substring(0,79)+ "..." : V_RIDERDOCS_DATA.FILE_NAME : "";

            //Create GridRadius
            var GridRadius = new GridRadius
            {
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Gray,
                RoundedCornerRadius = 8,
                BorderWidth = 2,
                Margin = new Thickness(10, 10, 10, 10)
            };

            Grid GridDataRow = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(10, 0, 10, 0),
            };

            GridDataRow.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            GridDataRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            GridDataRow.RowDefinitions.Add(new RowDefinition { Height = 60 });

            #region Left Col
            GridDataRow.Children.Add(new Image
            {
                Source = ImageSource.FromFile("icon_pdf"),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);
            #endregion

            #region Right Col
            GridDataRow.Children.Add(new Label
            {
                Text = TitleDoc,
                TextColor = Color.Gray,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(12, 12, 12, 12) : new Thickness(0, 00, 0, 0),
            }, 1, 0);
            #endregion

            //Create GridDataRow
            GridDataRow.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        try
                        {
                            // The request identifies the file by the entry's image id, document
                            // code and tag id.
                            var posttData = new
                            {
                                img_id = V_RIDERDOCS_DATA.IMAGE_ID,
                                document_code = V_RIDERDOCS_DATA.DOCUMENT_CODE,
                                flag_tag = V_RIDERDOCS_DATA.TAG_ID
                            };

                            var returnData = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/HealthOtherCoverage/GetDocument/", posttData);

                            var joResponse = JObject.Parse(returnData);
                            if (joResponse != null)
                            {
                                if (joResponse["status"].ToString() == "True")
                                {
                                    // A "True" status with empty output ends without any message
                                    // or preview.
                                    if (joResponse["output"].ToString() != "")
                                    {
                                        JObject OutputDetail = JObject.Parse(joResponse["output"].ToString());
                                        if (OutputDetail != null)
                                        {
                                            // This comparison is case-sensitive, unlike the detail
                                            // check; a lower-case "true" shows nothing.
                                            if (OutputDetail["ProcessResult"]["Successed"].ToString() == "True")
                                            {
                                                // FileData is base64 text. Invalid text throws
                                                // FormatException, and the catch below shows its
                                                // message.
                                                var File_Document = System.Convert.FromBase64String(OutputDetail["DATA_FILE"]["FileData"].ToString());

                                                // The stream is disposed as soon as PDFPreview
                                                // returns, so the preview has to have read it by
                                                // then. The content type is fixed to PDF for this
                                                // endpoint.
                                                using (MemoryStream memoryStream = new MemoryStream(File_Document))
                                                {
                                                    await Utility.PDFPreview(OutputDetail["DATA_FILE"]["FileName"].ToString(), "application/pdf", memoryStream, PDFOpenContext.InApp);
                                                }

                                                File_Document = null;
                                            }
                                            OutputDetail = null;
                                        }
                                    }
                                }
                                else
                                {
                                    // Only the status-not-"True" case shows textError. If that key
                                    // is missing, the lookup throws and the catch shows that
                                    // message instead.
                                    await DisplayAlert("แจ้งเตือน", joResponse["textError"].ToString(), "OK");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                        }

                        // Set after the catch, so the flag is restored on success and after
                        // handled errors alike. This handler shows no loading popup.
                        FlagClick = true;
                    }
                })
            });

            GridRadius.Children.Add(GridDataRow);
            MainStack.Children.Add(GridRadius);
        }

        //Get CreateGridLifeDocument
        private async Task CreateGridDocumentList(ResultCoverageDocument dataObject)
        {
            // The file name is used as given; long names are cut by the label's truncation mode
            // instead of by hand.
            var TitleDoc = dataObject.FileName;

            var GridRadius = new GridRadius
            {
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Gray,
                RoundedCornerRadius = 8,
                BorderWidth = 2,
                Margin = new Thickness(10, 5, 10, 5)
            };

            Grid GridDataRow = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(10, 0, 10, 0),
            };

            GridDataRow.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            GridDataRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            GridDataRow.RowDefinitions.Add(new RowDefinition { Height = 60 });

            #region Left Col
            GridDataRow.Children.Add(new Image
            {
                Source = ImageSource.FromFile("icon_pdf"),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);
            #endregion

            #region Right Col
            // TailTruncation shortens the name to the available width, instead of the fixed
            // character cut used in CreateGridDocList.
            GridDataRow.Children.Add(new Label
            {
                Text = TitleDoc,
                TextColor = Color.Gray,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,

                Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(12, 12, 12, 12) : new Thickness(0, 00, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
            }, 1, 0);
            #endregion

            //Create GridDataRow
            GridDataRow.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        try
                        {
                            // Unlike CreateGridDocList, this handler shows the loading popup and
                            // hides it again in finally.
                            await PopupExtension.ShowLoading();

                            // The download is keyed only by the entry's DocumentToken.
                            DataFile Datafile = await PublicClass.publicClassApi.DownloadLifeDocument(dataObject.DocumentToken);

                            // All five checks must pass: a result, non-null bytes, at least one
                            // byte, a file name and a content type. If any fails, a "not found"
                            // exception is thrown and shown as an alert.
                            if (Datafile != null && Datafile.FileData != null && Datafile.FileData.Any() && Datafile.FileName.IsNotNull() && Datafile.ContentType.IsNotNull())
                            {
                                using (MemoryStream memoryStream = new MemoryStream(Datafile.FileData))
                                {
                                    // The content type comes from the download rather than being
                                    // fixed, so the same preview call handles whatever type the
                                    // service reports.
                                    await Utility.PDFPreview(Datafile.FileName, Datafile.ContentType, memoryStream, PDFOpenContext.InApp);
                                }
                            }
                            else
                            {
                                throw new Exception("ไม่พบ File LifeDocument!");
                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                        }
                        finally
                        {
                            await PopupExtension.HideLoading();
                        }

                        // Reset after finally, so the next tap is accepted only after the loading
                        // popup has been asked to hide.
                        FlagClick = true;
                    }
                })
            });

            GridRadius.Children.Add(GridDataRow);
            MainStack.Children.Add(GridRadius);
        }
        #endregion

        //สำหรับหน้า BenefitItemDetail.xaml
        private async Task CreateHeaderDocumentList()
        {
            try
            {
                // Section heading for the document list, with a thin gray line below it. Both go
                // straight into MainStack, so this must be called before the rows are added.
                StackLayout StackHeaderDoc = new StackLayout()
                {
                    Padding = 0,
                    BackgroundColor = Color.FromHex("#f9f9f9f9"),
                    Spacing = 0,
                    Children =
                    {
                        new Label()
                        {
                            Text = "เอกสารความคุ้มครองแนบกรมธรรม์",
                            FontAttributes =FontAttributes.Bold,
                            FontSize = 23,
                            TextColor = Color.FromHex("#000000"),
                            Margin = new Thickness(15, 8, 15, 5),
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                        }
                    }
                };
                MainStack.Children.Add(StackHeaderDoc);

                //เส้นคั่น
                BoxView BoxView = new BoxView();
                BoxView.Margin = new Thickness(15, 8, 15, 5);
                BoxView.HeightRequest = 1;
                BoxView.BackgroundColor = Color.Gray;
                BoxView.HorizontalOptions = LayoutOptions.FillAndExpand;
                MainStack.Children.Add(BoxView);
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }

        #region Touch

        /// <summary>
        /// Gatekeeper used before loading. For user type "" or "C": no user id opens the login
        /// popup, a pending passcode check opens the PIN popup, and otherwise the login time is
        /// stamped and true is returned. Any other user type is sent to UserIsP. Every false return
        /// has already started that navigation.
        /// </summary>
        public bool ShowNavigationLogin(INavigation Navigation)
        {
            // Resets the shared ExFlag to "0" on every call, before any branch is taken.
            ExFlag.MyProperty = "0";

            if (PublicClass.UserType.MyProperty == "" || PublicClass.UserType.MyProperty == "C")
            {
                if (PublicClass.UserId.MyProperty == "")
                {
                    //Create Popup(Login)
                    GotoLogin(Navigation, "");
                    return false;
                }
                else
                {
                    if (Utilitys.Utility.CheckRequestPasscodeVerify())
                    {
                        //Create Popup(Passcode)
                        GotoLoginPin(Navigation, "");
                        return false;
                    }
                    else
                    {
                        // Records the time of this successful check as UTC ticks in text form.
                        PublicClass.UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }
                }
            }
            else
            {
                //Create Page(UserIsP)
                GotoUserIsP(Navigation);
                return false;
            }
        }

        /// <summary>
        /// Makes the same decision as ShowNavigationLogin, including the reset and the time stamp,
        /// but opens no page. It is used after the PIN popup closes, when a failed check should
        /// simply do nothing.
        /// </summary>
        public bool ShowNavigationLogin_FLAG()
        {
            ExFlag.MyProperty = "0";

            if (PublicClass.UserType.MyProperty == "" || PublicClass.UserType.MyProperty == "C")
            {
                if (PublicClass.UserId.MyProperty == "")
                {
                    return false;
                }
                else
                {
                    if (Utilitys.Utility.CheckRequestPasscodeVerify())
                    {
                        return false;
                    }
                    else
                    {
                        PublicClass.UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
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
        /// Closes any open popups first, then shows the login popup. No Disappearing handler is
        /// attached here, so data is loaded again only when OnAppearing runs.
        /// </summary>
        private async void GotoLogin(INavigation Navigation, string NamePage)
        {
            // CloseAllPopUp returns before its pop-all finishes, so the closing and the following
            // push run at the same time.
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            PopupLoginPage Nav = new PopupLoginPage(0, NamePage);
            await Navigation.PushPopupAsync(Nav);
        }

        private async void GotoLoginPin(INavigation Navigation, string NamePage)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            PopupLoginPin Nav = new PopupLoginPin(0, NamePage);
            // Reloads once the PIN popup disappears. Each new popup instance gets its own handler.
            Nav.Disappearing += Nav_Disappearing;
            await Navigation.PushPopupAsync(Nav);
        }

        /// <summary>
        /// Re-checks without navigating. Only when the check now passes does it repeat
        /// OnAppearing's dispatch to the matching refresh method.
        /// </summary>
        private async void Nav_Disappearing(object sender, EventArgs e)
        {
            if (ShowNavigationLogin_FLAG())
            {
                if (_Method_Name == "RiderDocument")
                {
                    await RefreshData_RiderDocument();
                }
                else
                {
                    await RefreshData_PolicyDetail();
                }
            }
        }

        /// <summary>
        /// Replaces the top page with UserIsP. Inserting it before that page and popping without
        /// animation leaves UserIsP where the top page was.
        /// </summary>
        private async void GotoUserIsP(INavigation Navigation)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
            UserIsP Nav = new UserIsP();
            if (Navigation.NavigationStack.Count > 0)
            {
                // The last entry is the top of the stack, which is normally this page.
                Page PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                Navigation.InsertPageBefore(Nav, PageBeforeNav);
                await Navigation.PopAsync(false);
            }
        }

        /// <summary>
        /// Static and async void, so callers cannot await it; it returns once the pop-all has
        /// started.
        /// </summary>
        public static async void CloseAllPopUp(INavigation Navigation)
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }
        #endregion
    }
}
