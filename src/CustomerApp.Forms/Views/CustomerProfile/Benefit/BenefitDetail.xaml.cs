/*
 * Builds the benefit summary page for one insurance policy from two service calls. When the page
 * appears, OnAppearing clears the layout and checks connectivity and login. It then calls
 * RefreshData, which fetches the policy detail and turns it into a BenefitDetailModel, with "-"
 * standing in for empty fields and popup models built for each section whose flag is "Y". The row
 * builders lay out label/value rows in MainStack, and some rows get an info icon that opens a
 * detail page. All tap handlers share the FlagClick guard, so only one detail page can be pushed
 * at a time.
 */
using System;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.Model;
using CustomerApp.Controller;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitDetail : ContentPage
    {
        /// <summary>
        /// Policy id passed to the constructor; RefreshData encrypts it with EncryptQueryString and
        /// sends it to both service calls.
        /// </summary>
        int _id = 0;
        /// <summary>
        /// Shared by every tap handler on this page. It is set false while a detail page is being
        /// pushed and reset once the push completes, so a second tap on any icon during that time
        /// is ignored.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Only sets up the page and stores the id; no data is loaded here, because OnAppearing
        /// triggers the load each time the page becomes visible.
        /// </summary>
        public BenefitDetail(int policY_ID)
        {
            this.InitializeComponent();
            // Keeps the content inside the iOS safe area so it is not drawn under the notch or the
            // home indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            // Replaces TabMenuModel with whatever SetResposiveMainMenu returns for this page's
            // name and navigation stack, passing three fixed boolean options.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation,
                                                               nameof(BenefitDetail), this, true, false, false);
            // Must be set before the first OnAppearing, since RefreshData reads _id to build its
            // request.
            _id = policY_ID;

        }
        /// <summary>
        /// Declared async void, so callers cannot await it and any exception is handled by the
        /// catch at the end. Both API responses are wrapped as { status, output }, with output
        /// holding a JSON payload that is parsed a second time. The loading popup is hidden on the
        /// normal path and in the catch.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                // Shown before any network call. Every path that returns normally, including the
                // error-alert branch, reaches HideLoading below.
                await PopupExtension.ShowLoading();
                // The same request object is reused for the second call below, so both endpoints
                // receive the same encrypted policy id and user id.
                var obj = new
                {
                    Policyid = publicClassApi.EncryptQueryString(_id.ToString()),
                    UserId = UserId.MyProperty

                };
                // The result is copied into a local string and the variable cleared before
                // parsing; only strPolicyDetailAPI is used after this.
                var GetPolicyDetailAPI = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetPolicyDetail/", obj);
                string strPolicyDetailAPI = GetPolicyDetailAPI;
                GetPolicyDetailAPI = null;
                // This parse goes through the StringExtension helper and is null-checked. When the
                // result is null, none of the sections are built and the page stays empty apart
                // from its header.
                var _policyDetailJobj = StringExtension.JObjectParse(strPolicyDetailAPI); ;
                if (_policyDetailJobj != null)
                {
                    // The comparison is case-sensitive against "True". A JSON boolean true
                    // converts to "True" through JToken.ToString and passes, but a string "true"
                    // does not.
                    if (_policyDetailJobj["status"].ToString() == "True")
                    {
                        // Re-parsing output's text covers two cases. If output is a JSON string,
                        // ToString yields its contents. If it is already an object, ToString
                        // yields its JSON text. Both parse to the same token.
                        var resource = Newtonsoft.Json.Linq.JToken.Parse(_policyDetailJobj["output"].ToString());
                        if (resource != null)
                        {
                            // Unlike the status check above, this one is lowercased, so "True",
                            // "true" and a boolean true all pass. Any other value shows the
                            // service's ErrorMessage and leaves the page.
                            if (resource["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                            {


                                // Each field becomes its raw text when non-empty and "-" when
                                // empty; terms get a unit suffix and money values are formatted
                                // with StringToMoney plus a currency suffix. Indexing with
                                // resource["X"].ToString() requires every key to be present,
                                // because a missing key throws and ends in the catch alert. The
                                // PAR fields use Value<string> instead, so a missing key or JSON
                                // null gives "-". The *_FLAG fields hold the *_POPUP value and
                                // decide below whether a popup model is built.
                                BenefitDetailModel detailModels = new BenefitDetailModel
                                {

                                    PolicyID = resource["POLICY_ID"].ToString() != "" ? resource["POLICY_ID"].ToString() : "",
                                    TitleHeader = resource["TITLE"].ToString() != "" ? resource["TITLE"].ToString() : "-",
                                    Title = resource["POLICY"].ToString() != "" ? "กรมธรรม์เลขที่ " + resource["POLICY"].ToString() : "-",
                                    ASS_TERM = resource["ASS_TERM"].ToString() != "" ? resource["ASS_TERM"].ToString() + " ปี" : "-",
                                    PAY_TERM = resource["PAY_TERM"].ToString() != "" ? resource["PAY_TERM"].ToString() + " ปี" : "-",
                                    MATURITY_DETAIL = resource["MATURITY_DETAIL"].ToString() != "" ? resource["MATURITY_DETAIL"].ToString() : "-",
                                    MATURITY_DETAIL_FLAG = resource["MATURITY_DETAIL_POPUP"].ToString() != "" ? resource["MATURITY_DETAIL_POPUP"].ToString() : "-",
                                    DEVIDEND_DETAIL = resource["DEVIDEND_DETAIL"].ToString() != "" ? resource["DEVIDEND_DETAIL"].ToString() : "-",
                                    DEVIDEND_DETAIL_FLAG = resource["DEVIDEND_DETAIL_POPUP"].ToString() != "" ? resource["DEVIDEND_DETAIL_POPUP"].ToString() : "-",
                                    PENSION_DETAIL = resource["PENSION_DETAIL"].ToString() != "" ? resource["PENSION_DETAIL"].ToString() : "-",
                                    PENSION_DETAIL_FLAG = resource["PENSION_DETAIL_POPUP"].ToString() != "" ? resource["PENSION_DETAIL_POPUP"].ToString() : "-",
                                    DEATH_DETAIL = resource["DEATH_DETAIL"].ToString() != "" ? resource["DEATH_DETAIL"].ToString() : "-",
                                    DEATH_DETAIL_FLAG = resource["DEATH_DETAIL_POPUP"].ToString() != "" ? resource["DEATH_DETAIL_POPUP"].ToString() : "-",
                                    SPECIAL_BONUS_DETAIL = resource["SPECIAL_BONUS_DETAIL"].ToString() != "" ? resource["SPECIAL_BONUS_DETAIL"].ToString() : "-",
                                    BNS_DETAIL = resource["BNS_DETAIL"].ToString() != "" ? resource["BNS_DETAIL"].ToString() : "-",
                                    BNS_DETAIL_FLAG = resource["BNS_DETAIL_POPUP"].ToString() != "" ? resource["BNS_DETAIL_POPUP"].ToString() : "-",
                                    PE_RIDER_FLG= resource["PE_RIDER_DETAIL_POPUP"].ToString() != "" ? resource["PE_RIDER_DETAIL_POPUP"].ToString() : "-",
                                    PE_RIDER_DETAIL = resource["PE_RIDER_DETAIL"].ToString() != "" ? resource["PE_RIDER_DETAIL"].ToString() : "-",
                                    PAR_DETAIL_FLG = resource.Value<string>("PAR_DETAIL_POPUP")!=null ? resource.Value<string>("PAR_DETAIL_POPUP") : "-",
                                    PAR_DETAIL = resource.Value<string>("PAR_DETAIL") != null ? resource.Value<string>("PAR_DETAIL") : "-",
                                    SUMM = resource["SUMM"].ToString() != "" ? PublicClassConvert.StringToMoney(resource["SUMM"].ToString()) + " บาท" : "-",
                                    PREMIUM = resource["PREMIUM"].ToString() != "" ? PublicClassConvert.StringToMoney(resource["PREMIUM"].ToString()) + " บาท" : "-",
                                    P_MODE = resource["P_MODE"].ToString() != "" ? resource["P_MODE"].ToString() : "-",
                                    ISU_DT = resource["ISU_DT_STR"].ToString() != "" ? resource["ISU_DT_STR"].ToString() : "-",
                                    MAT_DT = resource["MAT_DT_STR"].ToString() != "" ? resource["MAT_DT_STR"].ToString() : "-",
                                    STATUS = resource["STATUS"].ToString() != "" ? resource["STATUS"].ToString() : "-",
                                    NXTDUE_DT = resource["NXTDUE_DT_STR"].ToString() != "" ? resource["NXTDUE_DT_STR"].ToString() : "-"
                                };

                                //เงินครบกำหนด
                                if (detailModels.MATURITY_DETAIL_FLAG == "Y")
                                {

                                    // Built only when the flag is exactly "Y"; otherwise
                                    // MATURITY_DETAIL_POPUP stays unset and its row gets no info
                                    // icon. The array is sized from the child count of
                                    // MATURITY_DETAIL_ALL, so that key must exist whenever the
                                    // flag is "Y".
                                    detailModels.MATURITY_DETAIL_POPUP = new BenefitPopupModel
                                    {

                                        strTitle = "เงินครบกำหนด",
                                        strDetail = new string[resource["MATURITY_DETAIL_ALL"].Count()]
                                        
                                    };
                                    // Copies each entry's text in order. For example,
                                    // MATURITY_DETAIL_ALL = ["a","b","c"] gives strDetail =
                                    // {"a","b","c"}. The same fill pattern repeats for the
                                    // sections below.
                                    for (int i = 0; i < resource["MATURITY_DETAIL_ALL"].Count(); i++)
                                    {
                                        detailModels.MATURITY_DETAIL_POPUP.strDetail[i] = resource["MATURITY_DETAIL_ALL"][i].ToString();
                                    }


                                }

                                //เงินจ่ายตามเงื่อนไข
                                if (detailModels.DEVIDEND_DETAIL_FLAG == "Y")
                                {



                                    // Same pattern as the maturity popup, using
                                    // DEVIDEND_DETAIL_ALL.
                                    detailModels.DEVIDEND_DETAIL_POPUP = new BenefitPopupModel
                                    {

                                        strTitle = "เงินจ่ายตามเงื่อนไข",
                                        strDetail = new string[resource["DEVIDEND_DETAIL_ALL"].Count()]
                                    
                                };
                                    for (int i = 0; i < resource["DEVIDEND_DETAIL_ALL"].Count(); i++)
                                    {
                                        detailModels.DEVIDEND_DETAIL_POPUP.strDetail[i] = resource["DEVIDEND_DETAIL_ALL"][i].ToString();
                                    }


                                }

                                //การจ่ายเงินปันผล/เงินสมนาคุณ
                                if (detailModels.BNS_DETAIL_FLAG == "Y")
                                {



                                    // Same pattern, using BNS_DETAIL_ALL.
                                    detailModels.BNS_DETAIL_POPUP = new BenefitPopupModel
                                    {

                                        strTitle = "การจ่ายเงินปันผล/เงินสมนาคุณ"
                                    ,
                                        strDetail = new string[resource["BNS_DETAIL_ALL"].Count()]
                                    };
                                    for (int i = 0; i < resource["BNS_DETAIL_ALL"].Count(); i++)
                                    {
                                        detailModels.BNS_DETAIL_POPUP.strDetail[i] = resource["BNS_DETAIL_ALL"][i].ToString();
                                    }
                                }

                                //ผลประโยชน์กรณีเสียชีวิต
                                if (detailModels.DEATH_DETAIL_FLAG == "Y")
                                {



                                    // Same pattern, using DEATH_DETAIL_ALL.
                                    detailModels.DEATH_DETAIL_POPUP = new BenefitPopupModel
                                    {

                                        strTitle = "ผลประโยชน์กรณีเสียชีวิต",
                                        strDetail = new string[resource["DEATH_DETAIL_ALL"].Count()]
                                        
                                    };
                                    for (int i = 0; i < resource["DEATH_DETAIL_ALL"].Count(); i++)
                                    {
                                        detailModels.DEATH_DETAIL_POPUP.strDetail[i] = resource["DEATH_DETAIL_ALL"][i].ToString();
                                    }
                                }

                                //เงินบำนาญ
                                if (detailModels.PENSION_DETAIL_FLAG == "Y")
                                {



                                    // Same pattern, using PENSION_DETAIL_ALL.
                                    detailModels.PENSION_DETAIL_POPUP = new BenefitPopupModel
                                    {

                                        strTitle = "เงินบำนาญ",
                                        strDetail = new string[resource["PENSION_DETAIL_ALL"].Count()]
                                        
                                    };
                                    for (int i = 0; i < resource["PENSION_DETAIL_ALL"].Count(); i++)
                                    {
                                        detailModels.PENSION_DETAIL_POPUP.strDetail[i] = resource["PENSION_DETAIL_ALL"][i].ToString();
                                    }
                                }

                                //สัญญามีผลประโยชน์พิเศษ
                                if (detailModels.PE_RIDER_FLG == "Y")
                                {


                                    // Same pattern, using PE_RIDER_DETAIL_ALL. Its flag field is
                                    // PE_RIDER_FLG rather than a *_FLAG name.
                                    detailModels.PE_RIDER_POPUP = new BenefitPopupModel
                                    {

                                        strTitle = "สัญญามีผลประโยชน์พิเศษ (มพ.)",
                                        strDetail = new string[resource["PE_RIDER_DETAIL_ALL"].Count()]
                                        
                                    };
                                    for (int i = 0; i < resource["PE_RIDER_DETAIL_ALL"].Count(); i++)
                                    {
                                        detailModels.PE_RIDER_POPUP.strDetail[i] = resource["PE_RIDER_DETAIL_ALL"][i].ToString();
                                    }
                                }

                                //เงินปันผล
                                if (detailModels.PAR_DETAIL_FLG == "Y")
                                {



                                    // Unlike the other popups, the whole PAR_DETAIL_ALL token
                                    // becomes one string. If it is an array, strDetail holds a
                                    // single element containing that array's JSON text.
                                    detailModels.PAR_DETAIL_POPUP = new BenefitPopupModel
                                    {

                                        strTitle = "เงินปันผล (ขึ้นอยู่กับผลการดำเนินงานของบริษัท)",
                                        strDetail = new [] {resource["PAR_DETAIL_ALL"].ToString()}
                                       

                                    };
                                }



                                // LbTitleHeader and LbTitle are declared in the page's XAML. Only
                                // these two come from the model directly; everything else is built
                                // in code into MainStack.
                                LbTitleHeader.Text = detailModels.TitleHeader;
                                LbTitle.Text = detailModels.Title;


                                // First section: status, terms and the benefit rows. The Ex1 rows
                                // receive their popup model even when it was never built. This is
                                // harmless because CreateGridLineEx1 adds the tappable icon only
                                // when the flag is "Y", which is exactly when the model exists.
                                MainStack.Children.Add(new StackLayout
                                {
                                    Padding = new Thickness(0, 15),
                                    Spacing = 0,

                                    Children = {
                                        CreateGridLine("สถานะ : ",detailModels.STATUS),
                                        CreateGridLine("ระยะเวลาเอาประกันภัย : ",detailModels.ASS_TERM),
                                        CreateGridLine("ระยะเวลาชำระเบี้ย : ",detailModels.PAY_TERM),
                                        CreateGridLineEx1("เงินครบกำหนด : ",detailModels.MATURITY_DETAIL,detailModels.MATURITY_DETAIL_FLAG,detailModels.MATURITY_DETAIL_POPUP),
                                        CreateGridLineEx1("เงินจ่ายตามเงื่อนไข : ",detailModels.DEVIDEND_DETAIL,detailModels.DEVIDEND_DETAIL_FLAG,detailModels.DEVIDEND_DETAIL_POPUP),
                                        CreateGridLineEx1("การจ่ายเงินปันผล/เงินสมนาคุณ : ",detailModels.BNS_DETAIL,detailModels.BNS_DETAIL_FLAG,detailModels.BNS_DETAIL_POPUP),
                                        CreateGridLineEx1("ผลประโยชน์กรณีเสียชีวิต : ",detailModels.DEATH_DETAIL,detailModels.DEATH_DETAIL_FLAG,detailModels.DEATH_DETAIL_POPUP),
                                        CreateGridLine("เงินจ่ายคืนพิเศษ : ",detailModels.SPECIAL_BONUS_DETAIL),
                                        CreateGridLineEx1("เงินบำนาญ : ",detailModels.PENSION_DETAIL,detailModels.PENSION_DETAIL_FLAG,detailModels.PENSION_DETAIL_POPUP),
                                        CreateGridLineEx1("สัญญามีผลประโยชน์พิเศษ (มพ.) : ",detailModels.PE_RIDER_DETAIL,detailModels.PE_RIDER_FLG,detailModels.PE_RIDER_POPUP),
                                        CreateGridLineEx1("เงินปันผล (ขึ้นอยู่กับผลการดำเนินงานของบริษัท) : ",detailModels.PAR_DETAIL,detailModels.PAR_DETAIL_FLG,detailModels.PAR_DETAIL_POPUP),
                                    }
                                });


                                // A one-pixel light gray BoxView is the separator placed after
                                // every section added to MainStack.
                                MainStack.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 });
                                MainStack.Children.Add(new StackLayout
                                {
                                    Padding = new Thickness(0, 15),
                                    BackgroundColor = Color.WhiteSmoke,
                                    Spacing = 0,
                                    Children = {
                                        new Label {
                                           Margin = new Thickness(0,0,0,5),
                                           Text = "ความคุ้มครองตามกรมธรรม์",
                                            Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                                            TextColor = Color.FromHex("#0057a8"),
                                            HorizontalOptions = LayoutOptions.Center,
                                        },
                                        CreateGridLine("ทุนประกัน : ",detailModels.SUMM),
                                        CreateGridLine("เบี้ยประกันต่องวด : ",detailModels.PREMIUM),
                                        CreateGridLine("ชำระเบี้ยราย : ",detailModels.P_MODE),
                                        CreateGridLine("เริ่มคุ้มครอง : ",detailModels.ISU_DT),
                                        CreateGridLine("ครบกำหนดสัญญา : ",detailModels.MAT_DT),
                                        CreateGridLine("ชำระเบี้ยงวดถัดไป : ",detailModels.NXTDUE_DT),
                                    }
                                });
                                MainStack.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 });

                                //รายละเอียดอื่น
                                var _polBenefit = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataPolBenefitByPolicyId/", obj);
                                string strPolBenefit = _polBenefit;
                                _polBenefit = null;
                                // This second response is parsed with JObject.Parse directly, so
                                // malformed text throws and reaches the catch instead of skipping
                                // the section.
                                var polBenefitJobj = Newtonsoft.Json.Linq.JObject.Parse(strPolBenefit);
                                if (polBenefitJobj != null)
                                {
                                    // A status other than "True" skips only the extra-contracts
                                    // section. The unit-linked button check further down still
                                    // runs.
                                    if (polBenefitJobj["status"].ToString() == "True")
                                    {
                                        // Here output must parse as a JSON object. A bare array or
                                        // primitive throws, and the exception goes to the catch.
                                        JObject _polBenefitOut = JObject.Parse(polBenefitJobj["output"].ToString());
                                        if (_polBenefitOut != null)
                                        {
                                            // Expected to be an array of rider entries, each read
                                            // by key inside the loop below.
                                            var DataList = _polBenefitOut["DATA_POL_BENEFIT_BY_POLICY_ID"];

                                            // Only an empty text skips the section. An empty array
                                            // converts to "[]", so it still adds a section that
                                            // holds just its header label.
                                            if (DataList.ToString() != "")
                                            {
                                                // Holds the header label and one row per entry; it
                                                // is added to MainStack only after the loop has
                                                // filled it.
                                                StackLayout stackRoom = new StackLayout
                                                {
                                                    Padding = new Thickness(0, 15),
                                                    BackgroundColor = Color.WhiteSmoke,
                                                    Spacing = 0,
                                         
                                               };
                                               
                                                stackRoom.Children.Add(new Label {
                                                    Margin = new Thickness(0,0,0,5),
                                                    Text = "สัญญาเพิ่มเติม",
                                                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                                                    TextColor = Color.FromHex("#0057a8"),
                                                    HorizontalOptions = LayoutOptions.Center,
                                                });
                                                // stackEx refers to the same StackLayout as
                                                // stackRoom, not a copy, so rows added through
                                                // either name land in one layout.
                                                var stackEx = stackRoom;

                                                // Entries keep their array order on screen. Each one
                                                // becomes either a tappable row or a plain row,
                                                // depending on DISPLAY_HL.
                                                for (int i = 0; i < DataList.Count(); i++)
                                                {
                                                    // Only "Y" gets the info icon that opens
                                                    // BenefitDetailPromise. Every other value, including
                                                    // empty, gets a plain label/value row.
                                                    if (DataList[i]["DISPLAY_HL"].ToString() == "Y")//แสดงผล
                                                    {
                                                        var strPLAN_TITLE = DataList[i]["PLAN_TITLE"].ToString() != "" ? DataList[i]["PLAN_TITLE"].ToString() : "-";
                                                        var strSTR_SUMM_DTL = DataList[i]["STR_SUMM_DTL"].ToString() != "" ? DataList[i]["STR_SUMM_DTL"].ToString() : "-";
                                                        // Empty ids and sums fall back to "0" rather than
                                                        // "-", because they are passed on to
                                                        // BenefitDetailPromise instead of being displayed.
                                                        var strRDPLAN_ID = DataList[i]["RDPLAN_ID"].ToString() != "" ? DataList[i]["RDPLAN_ID"].ToString() : "0";
                                                        var strSUMM = DataList[i]["SUMM"].ToString() != "" ? DataList[i]["SUMM"].ToString() : "0";
                                                        stackEx.Children.Add(CreateGridLineEx2(strPLAN_TITLE, strSTR_SUMM_DTL,strRDPLAN_ID, strSUMM));
                                                    }
                                                    else
                                                    {
                                                        // For plain rows, the " : " separator is appended
                                                        // here. CreateGridLineEx2 appends its own for
                                                        // tappable rows.
                                                        var strPLAN_TITLE = DataList[i]["PLAN_TITLE"].ToString() != "" ? DataList[i]["PLAN_TITLE"].ToString() : "-";
                                                        var strSTR_SUMM_DTL = DataList[i]["STR_SUMM_DTL"].ToString() != "" ? DataList[i]["STR_SUMM_DTL"].ToString() : "-";
                                                        stackEx.Children.Add(CreateGridLine(strPLAN_TITLE + " : ", strSTR_SUMM_DTL));

                                                    }
                                                }
                                                // Added only after all entries are processed, so the
                                                // header and rows appear together, followed by a
                                                // separator.
                                                MainStack.Children.Add(stackEx);
                                                MainStack.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 });

                                            }
                                        }
                                    }
                                }

                                // Joins three code fields into one key. For example, PL_BLOCK "A",
                                // PL_CODE "315" and PL_CODE2 "00" give "A31500". Each key must be
                                // present, or the ToString call throws and the catch reports it.
                                string PL = resource["PL_BLOCK"].ToString() + resource["PL_CODE"].ToString() + resource["PL_CODE2"].ToString();

                                // Only these two fixed codes get the extra button section; every
                                // other policy ends after the extra-contracts section.
                                if (PL == "A31500" || PL == "A31800")
                                {



                                    Button btn = new Button
                                    {
                                        BackgroundColor = Color.FromHex("0057a8"),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.Center,
                                        Text = "ผลประโยชน์สำหรับแบบประกันยูนิต ลิงค์",
                                        TextColor = Color.White,
                                        BorderRadius = 6,
                                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                                    };
                                    // The handler captures resource and re-encrypts its POLICY_ID
                                    // on each click. It then pushes WebViewLanding with the fixed
                                    // address, the user id, the encrypted id and a fixed tag,
                                    // without animation. This handler does not use the FlagClick
                                    // guard.
                                    btn.Clicked += async (sender, args) =>
                                    {
                                        await Navigation.PushAsync(new WebViewLanding("https://fundinfo.example/UnitLinkedFundinfo/FundBenefit/RedirectHappyLife",
                                            UserId.MyProperty,
                                            publicClassApi.EncryptQueryString(resource["POLICY_ID"].ToString()),
                                            "FBFund"), false);
                                    };
                                    // The button is wrapped in a padded, shaded StackLayout so it
                                    // matches the other sections' background.
                                    MainStack.Children.Add(new StackLayout
                                    {
                                        Padding = new Thickness(10, 10, 10, 10),
                                        BackgroundColor = Color.WhiteSmoke,
                                        Spacing = 0,
                                        Children = {
                                        btn
                                        }
                                    });
                                    MainStack.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 });

                                }

                            }
                            else
                            {
                                // Runs when ProcessResult.Successed is not true. The service's
                                // ErrorMessage text is shown, and the page is popped only after
                                // the user dismisses the alert.
                                await this.DisplayAlert("แจ้งเตือน", resource["ProcessResult"]["ErrorMessage"].ToString(), "OK");
                                // After the pop, execution continues to HideLoading below, so the
                                // loading popup is still removed.
                                await Navigation.PopAsync(false);
                            }
                        }
                    }
                }
                // Also reached when status is not "True" or the first parse returns null. In those
                // cases the page stays empty with no alert.
                await PopupExtension.HideLoading();
            }
            catch (Exception ex)
            {
                // Any exception from parsing, a missing key, or a failed call ends here. The alert
                // is awaited first, so the loading popup is hidden only after the user dismisses
                // it, and sections added before the failure stay on screen.
                await this.DisplayAlert("แจ้งเตือน", ex.Message, "OK");

                await PopupExtension.HideLoading();
            }
        }
        /// <summary>
        /// Builds a plain row with two columns. The first column is star-sized and takes the
        /// leftover width; the second is auto-sized to its value. The name is left-aligned with a
        /// 15-unit left margin, and the value is right-aligned with a 15-unit right margin.
        /// </summary>
        private Grid CreateGridLine(string Name, string Value)
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            // Star width for the name column, so a long value in the auto column pushes the name
            // narrower rather than the reverse.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

          

            // Grid.Children.Add(view, column, row): the name goes to column 0, row 0.
            grid.Children.Add(new Label { Margin = new Thickness(15, 0, 0, 0), Text = Name, Style = (Style)Application.Current.Resources["labelHeaderStyle"], TextColor = Color.Default, HorizontalOptions = LayoutOptions.Start }, 0, 0);
            // The value wraps by words so that a long value spreads over several lines.
            grid.Children.Add(new Label
            {
                Margin = new Thickness(0, 0, 15, 0),
                Text = Value,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
            }, 1, 0);

            return grid;
        }


        /// <summary>
        /// Builds a row whose left cell holds the title and, only when Flag is "Y", a tappable info
        /// icon. Tapping opens BenefitDetailSpacial with the popup model. Data is used only inside
        /// the tap handler, so it may be null when Flag is not "Y".
        /// </summary>
        private Grid CreateGridLineEx1(string Title, string Value,string Flag,BenefitPopupModel Data)
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // A horizontal StackLayout keeps the icon directly after the title text inside the
            // star-sized column.
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0
            };
            stackLayout.Children.Add(new Label {
                Margin = new Thickness(15, 0, 0, 0),
                Text = Title,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Default,
                HorizontalOptions = LayoutOptions.StartAndExpand
            });

            // Exact, case-sensitive match. "y", "-" or empty all give a row without an icon.
            if(Flag=="Y")
            {
                

                // The image is loaded by the file name "BlueIicon" from the platform's bundled
                // resources, at an 18-unit height.
                var imge = new Image
                {
                    Source = ImageSource.FromFile("BlueIicon"),
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0)
                };
                stackLayout.Children.Add(imge);

                // The tap recognizer is attached to the icon only, so tapping the title or value
                // does nothing.
                imge.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        // Skips the tap while any earlier push from this page's icons is still in
                        // progress, so a quick double tap opens one page instead of two.
                        if (FlagClick)
                        {
                            // Cleared before awaiting the push and restored after it completes. If
                            // the push throws, the flag stays false and later taps are ignored.
                            FlagClick = false;
                            await Navigation.PushAsync(new BenefitDetailSpacial(Data), false);
                            FlagClick = true;


                        }
                      
                    }),

                });
               
                

            }
            // The title-and-icon stack goes in column 0; the value label goes in column 1.
            grid.Children.Add(stackLayout, 0, 0);

            // Unlike CreateGridLine, this value label sets no word-wrap mode and has 15-unit
            // margins on both sides.
            grid.Children.Add(new Label
            {
                Margin = new Thickness(15, 0),
                Text = Value,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
            }, 1, 0);

            return grid;
        }


        /// <summary>
        /// An overload with a fixed title. Value1 decides whether the icon appears and which of two
        /// fixed words is shown on the right. Value2 is handed to BenefitDetailSpacial as a string
        /// rather than as a popup model.
        /// </summary>
        private Grid CreateGridLineEx1(string Value1, string Value2)
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0
            };
            stackLayout.Children.Add(new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                Text = "สัญญามีผลประโยชน์พิเศษ [มพ.] : ",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Default,
                HorizontalOptions = LayoutOptions.StartAndExpand
            });

            // Only "Y" adds the tappable icon; any other value, null included, leaves the row
            // without one.
            if (Value1 == "Y")
            {
               

                var imge = new Image
                {
                    Source = ImageSource.FromFile("BlueIicon"),
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0)
                };
                stackLayout.Children.Add(imge);

                imge.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            // Uses the string overload of BenefitDetailSpacial and is guarded by
                            // the same shared FlagClick flag as the other rows.
                            await Navigation.PushAsync(new BenefitDetailSpacial(Value2), false);
                            FlagClick = true;


                        }

                    }),

                });
            }
            grid.Children.Add(stackLayout, 0, 0);

            // Shows one fixed word when Value1 is "Y" and another for every other value.
            grid.Children.Add(new Label
            {
                Margin = new Thickness(15, 0),

                Text = Value1 == "Y" ? "มี" : "ไม่มี",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            }, 1, 0);

            return grid;
        }
        /// <summary>
        /// Builds a row for a displayed rider entry. Value1 is the plan title and gets " : "
        /// appended, Value2 is shown on the right, and the info icon is always present. Tapping
        /// opens BenefitDetailPromise with the rider plan id, the sum and the title.
        /// </summary>
        private Grid CreateGridLineEx2(string Value1,string Value2,string RDPLAN_ID,string SUMM)
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0
            };
            stackLayout.Children.Add(new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                Text = Value1+" : ",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.Default,
                HorizontalOptions = LayoutOptions.StartAndExpand
            });

          
               

                // Unlike CreateGridLineEx1, there is no flag check; RefreshData calls this only
                // for entries whose DISPLAY_HL is "Y".
                var imge = new Image
                {
                    Source = ImageSource.FromFile("BlueIicon"),
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0)
                };
                stackLayout.Children.Add(imge);

                imge.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            // The argument order is plan id, sum, title; the "0" fallbacks from
                            // RefreshData reach this page unchanged.
                            await Navigation.PushAsync(new BenefitDetailPromise(RDPLAN_ID, SUMM, Value1), false);
                            FlagClick = true;


                        }

                    }),

                });
            
            grid.Children.Add(stackLayout, 0, 0);

            grid.Children.Add(new Label
            {
                Margin = new Thickness(15, 0),
                Text = Value2,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
            }, 1, 0);

            return grid;
        }

        /// <summary>
        /// Runs on the first display and again whenever the page becomes visible after a pushed
        /// page is popped. Each time, the layout is cleared and both service calls are repeated.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Clearing first stops each reappearance from appending a second copy of every section
            // that RefreshData adds.
            if (MainStack.Children != null)
                MainStack.Children.Clear();
            // Without a connection, no data is requested. The page stays empty behind the popup
            // until it appears again.
            if (!publicClassApi.CheckConnect())
            {

                // PushPopupAsync comes from Rg.Plugins.Popup and shows PopUpInternetPage over the
                // current page, animated.
                await base.Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                // RefreshData runs only when ShowNavigationLogin returns true for this navigation
                // stack.
                FunctionLogin function = new FunctionLogin();

                // RefreshData is not awaited because it is async void, so OnAppearing returns
                // while the load continues in the background.
                if (function.ShowNavigationLogin(Navigation))
                    RefreshData();
            }
        }

        /// <summary>
        /// Adds nothing beyond the base behaviour; the rebuilt sections are cleared on the next
        /// OnAppearing, not here.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

    }
}
