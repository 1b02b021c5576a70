/*
 * Fills the policy detail page from one insurance record and attaches the page's tap actions.
 * Refresh shows a loading popup and fetches the record through publicClassApi only while
 * dataInsurance is null. It copies the record's fields into labels, using '-' for missing values.
 * It then derives the e-loan and e-withdraw verification ids and flags, and these decide which
 * buttons, notices and grid rows are visible. Every tap handler it attaches checks and clears the
 * shared FlagClick field before it navigates, opens a web view or popup, or sends tracking, and
 * sets the field back afterwards. Errors become an alert, and the finally block hides the loading
 * popup.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceDetail : ContentPage
    {
        /// <summary>
        /// Because this is async void, callers cannot await it or catch its exceptions, so all
        /// failures are handled inside. When dataInsurance is still null, _PolicyId must already
        /// hold the policy to fetch.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                // ShowLoading is paired with HideLoading in the finally block, so the loading
                // popup is removed on success and on error.
                await PopupExtension.ShowLoading();
                // The record is fetched once per page instance and then cached in dataInsurance. A
                // later Refresh reuses the cached record and does not request the policy again.
                if (dataInsurance == null)
                {

                    // If the fetch throws, control jumps to the catch block and none of the labels
                    // or handlers below are set.
                    dataInsurance = await publicClassApi.GetDataPolicyDetail(_PolicyId);
                }

                // Each label takes its field when IsNotNull passes and '-' otherwise. The dash
                // matters later: the loan and deposit checks treat '-' like a zero amount. For
                // example, a null LOAN gives LbLOAN.Text '-', which takes the no-loan branch when
                // _Flag_Eloan is empty.
                LB_PlanName.Text = dataInsurance.TITLE.IsNotNull() ? dataInsurance.TITLE : "-";
                // Only the policy number gets a fixed text prefix. A missing number shows the bare
                // dash, with no prefix.
                LB_PolicyNo.Text = dataInsurance.POLICY.IsNotNull() ? "กรมธรรม์เลขที่ " + dataInsurance.POLICY : "-";
                LB_Summary.Text = dataInsurance.SUMM.IsNotNull() ? dataInsurance.SUMM : "-";
                LB_Premium.Text = dataInsurance.PREMIUM.IsNotNull() ? dataInsurance.PREMIUM : "-";
                LB_PayMode.Text = dataInsurance.P_MODE.IsNotNull() ? dataInsurance.P_MODE : "-";
                LB_AssTerm.Text = dataInsurance.ASS_TERM.IsNotNull() ? dataInsurance.ASS_TERM : "-";
                LB_PayTerm.Text = dataInsurance.MAX_PAY_YR.IsNotNull() ? dataInsurance.MAX_PAY_YR : "-";
                LB_YearLot.Text = dataInsurance.NEW_POL_YR.IsNotNull() ? dataInsurance.NEW_POL_YR : "-";
                LbStartDate.Text = dataInsurance.ISU_DT_STR.IsNotNull() ? dataInsurance.ISU_DT_STR : "-";
                LbEndDate.Text = dataInsurance.MAT_DT_STR.IsNotNull() ? dataInsurance.MAT_DT_STR : "-";
                LbStatus.Text = dataInsurance.STATUS.IsNotNull() ? dataInsurance.STATUS : "-";
                LB_NextDueDate.Text = dataInsurance.NXTDUE_DT_STR.IsNotNull() ? dataInsurance.NXTDUE_DT_STR : "-";
                LbCV.Text = dataInsurance.CV.IsNotNull() ? dataInsurance.CV : "-";
                LbDEBT.Text = dataInsurance.DEBT.IsNotNull() ? dataInsurance.DEBT : "-";
                LbLOAN.Text = dataInsurance.LOAN.IsNotNull() ? dataInsurance.LOAN : "-";
                LbPAY_BENFEIT_OPTION.Text = dataInsurance.PAY_BENFEIT_OPTION.IsNotNull() ? dataInsurance.PAY_BENFEIT_OPTION : "-";

                // The id is reset before Docs_Eloan is read, so a record without a usable id
                // leaves it empty and the e-loan taps show the alert instead of opening a URL.
                // _Flag_Eloan is not reset here. When Docs_Eloan is null, it keeps its earlier
                // value, which is null on the first run.
                _Eloan_verificationId = string.Empty;
                if (dataInsurance.Docs_Eloan != null)
                {
                    // The flag is "Y" or "N" from isvalid alone, independent of whether an id
                    // exists.
                    _Flag_Eloan = dataInsurance.Docs_Eloan.isvalid ? "Y" : "N";

                    // The id is stored only when the document is valid and the id passes
                    // IsNotNull. A valid document with no id therefore gives flag "Y", which shows
                    // the loan button, but an empty id, so tapping the button shows the alert.
                    if (dataInsurance.Docs_Eloan.isvalid && dataInsurance.Docs_Eloan.verificationId.IsNotNull())
                    {
                        _Eloan_verificationId = dataInsurance.Docs_Eloan.verificationId;
                    }
                }

                // The loan button handler reads _Eloan_verificationId when tapped, not when
                // attached, so it uses whatever value the latest Refresh stored.
                btnTakeLoan.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>     {

                        // FlagClick is one field shared by every handler on this page. A tap that
                        // arrives while another handler is between clearing and restoring it does
                        // nothing, for example a quick double tap on the loan button.
                        if (FlagClick)
                        {
                                FlagClick = false;

                                if (!string.IsNullOrEmpty(_Eloan_verificationId))
                                {
                                    // With verification id "abc" and MyProperty "u1", the URL is
                                    // UrlEloanEWithdraw +
                                    // "/home/eloan?verificationID=abc&type_page=B&insuranPolicyID=&nameId=u1&OpenByWebView=M".
                                    // Note that insuranPolicyID is sent empty.
                                    string Url = publicClassApi.UrlEloanEWithdraw
                                            + "/home/eloan?verificationID=" + _Eloan_verificationId
                                            + "&type_page=B&insuranPolicyID="
                                            + "&nameId=" + UserId.MyProperty + "&OpenByWebView=M";

                                    string string_Head = "กู้กรมธรรม์ (E-Loan)";
                                    // The web view page is pushed without animation, and its
                                    // header text is the e-loan title.
                                    await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);

                                    // The condition popup is pushed one second after the web view
                                    // page, so it is layered over that page rather than this one.
                                    await Task.Delay(1000);
                                    await Navigation.PushPopupAsync(new PopupEloanCondition(), false);

                                    // The analytics parameter carries the policy title, with an
                                    // empty string when TITLE is null.
                                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail-กู้กรมธรรม์", null, dataInsurance.TITLE ?? ""));

                                   // The tracking payload has fixed empty Tags and form fields.
                                   // Only the event name identifies the action.
                                   var myEvent = new EventTrackingModel
                                    {
                                       Event = TrackEventValue.Eloan_Policydetail.ToString(),
                                       Tags = "",
                                       FormFields = new EventEloanModel
                                       {
                                           nameId = "",
                                           Campaign = ""
                                       }
                                   };

                                    // The call is not awaited, so FlagClick is restored without
                                    // waiting for the tracking request to finish.
                                    publicClassApi.EventTrackingApiAsync(myEvent);
                                }
                                else
                                {
                                    // An empty verification id, whether missing, invalid or never
                                    // set, ends here with an alert and no navigation.
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-000-0000", "ตกลง");
                                }
                                // FlagClick is restored after either branch so that later taps
                                // work again.
                                FlagClick = true;
                        }
                        
                    })
                });

                // The info icon builds the same e-loan URL as the loan button. It differs only in
                // the popup it shows, PopupInformation built from _Id as a string, and it makes no
                // eventTracker call.
                InformationIcon.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            if (!string.IsNullOrEmpty(_Eloan_verificationId))
                            {
                                string Url = publicClassApi.UrlEloanEWithdraw + "/home/eloan?verificationID=" + _Eloan_verificationId + "&type_page=B&insuranPolicyID=&nameId=" + UserId.MyProperty + "&OpenByWebView=M";
                                string string_Head = "กู้กรมธรรม์ (E-Loan)";
                                await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);

                                await Task.Delay(1000);
                                // The _Id overload of PopupInformation is used here, while the
                                // e-withdraw icon uses the bool overload.
                                await Navigation.PushPopupAsync(new PopupInformation(_Id.ToString()), false);

                                var myEvent = new EventTrackingModel
                                {
                                    Event = TrackEventValue.Eloan_Policydetail.ToString(),
                                    Tags = "",
                                    FormFields = new EventEloanModel
                                    {
                                        nameId = "",
                                        Campaign = ""
                                    }
                                };

                                publicClassApi.EventTrackingApiAsync(myEvent);
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-000-0000", "ตกลง");
                            }
                            FlagClick = true;
                        }
                    })
                });

                // E-withdraw repeats the e-loan rule: the id is cleared first and is filled only
                // from a valid document with a non-null id. _Flag_Ewithdraw is also left unchanged
                // when Docs_Ewithdraw is null.
                _Ewithdraw_verificationId = string.Empty;
                if (dataInsurance.Docs_Ewithdraw != null)
                {
                    _Flag_Ewithdraw = dataInsurance.Docs_Ewithdraw.isvalid ? "Y" : "N";

                    if (dataInsurance.Docs_Ewithdraw.isvalid && dataInsurance.Docs_Ewithdraw.verificationId.IsNotNull())
                    {
                        _Ewithdraw_verificationId = dataInsurance.Docs_Ewithdraw.verificationId;
                    }
                }


                // The e-withdraw info icon opens the e-withdraw web view and then PopupInformation
                // in its e-withdraw mode.
                InformationIcon_ewithdraw.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick)
                        {
                            FlagClick = false;
                            if (!string.IsNullOrEmpty(_Ewithdraw_verificationId))
                            {
                                // This URL uses the /home/ewithdraw path and omits the type_page
                                // and insuranPolicyID parameters that the e-loan URL carries. With
                                // id "abc" and user "u1", it ends in
                                // "?verificationID=abc&nameId=u1&OpenByWebView=M".
                                string Url = publicClassApi.UrlEloanEWithdraw + "/home/ewithdraw?verificationID=" + _Ewithdraw_verificationId + "&nameId=" + UserId.MyProperty + "&OpenByWebView=M";
                                string string_Head = "E-Withdraw";
                                await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);
                                await Task.Delay(1000);
                                bool flag_information_ewithdraw = true;
                                // Passing true selects the bool constructor of PopupInformation
                                // instead of the string one used for e-loan.
                                await Navigation.PushPopupAsync(new PopupInformation(flag_information_ewithdraw), false);

                                var myEvent = new EventTrackingModel
                                {
                                    Event = TrackEventValue.Ewd_Policydetail.ToString(),
                                    Tags = "",
                                    FormFields = new EventEloanModel
                                    {
                                        nameId = "",
                                        Campaign = ""
                                    }
                                };

                                publicClassApi.EventTrackingApiAsync(myEvent);
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-000-0000", "ตกลง");
                            }
                            FlagClick = true;
                        }
                    })
                });

                // The e-withdraw button follows the e-withdraw icon's flow but shows the
                // withdrawal condition popup and sends no eventTracker call.
                btnTakeEwithdraw.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>{
                        if (FlagClick)
                        {
                            FlagClick = false;

                            if (!string.IsNullOrEmpty(_Ewithdraw_verificationId))
                            {
                                string Url = publicClassApi.UrlEloanEWithdraw + "/home/ewithdraw?verificationID="
                                    + _Ewithdraw_verificationId + "&nameId="
                                    + UserId.MyProperty + "&OpenByWebView=M";
                                string string_Head = "E-Withdraw";
                                await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);

                                await Task.Delay(1000);
                                await Navigation.PushPopupAsync(new PopupEwithdrawCondition(), false);

                                var myEvent = new EventTrackingModel
                                {
                                    Event = TrackEventValue.Ewd_Policydetail.ToString(),
                                    Tags = "",
                                    FormFields = new EventEloanModel
                                    {
                                        nameId = "",
                                        Campaign = ""
                                    }
                                };

                                publicClassApi.EventTrackingApiAsync(myEvent);
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูล token ของท่าน กรุณาลองใหม่อีกครั้ง หรือติดต่อ CallCenter 02-000-0000", "ตกลง");
                            }

                            FlagClick = true;
                        }
                        
                    })
                });


                //Check Policy for Designated Criterions
                if (_Flag_Eloan != null && _Flag_Eloan != "")
                {
                    // Flag "Y" shows the loan button, the loan notice and the loan amount, and
                    // hides the disabled notice and its info icon.
                    if (_Flag_Eloan == "Y")
                    {
                        btnTakeLoan.IsVisible = true;
                        ShowEloan.IsVisible = true;
                        DissEloan.IsVisible = false;
                        InformationIcon.IsVisible = false;
                        LbLOAN.IsVisible = true;
                        // Rows 23 to 25 are set to Auto so they size to their content. Both flag
                        // values set them, which undoes any zero height a previous run left on row
                        // 25.
                        Gridmain.RowDefinitions[23].Height = GridLength.Auto;
                        Gridmain.RowDefinitions[24].Height = GridLength.Auto;
                        Gridmain.RowDefinitions[25].Height = GridLength.Auto;
                    }
                    else
                    {
                        // Flag "N" reverses the visibility: the disabled notice and info icon
                        // appear, and the loan amount label is hidden.
                        btnTakeLoan.IsVisible = false;
                        ShowEloan.IsVisible = false;
                        DissEloan.IsVisible = true;
                        InformationIcon.IsVisible = true;
                        LbLOAN.IsVisible = false;
                        Gridmain.RowDefinitions[23].Height = GridLength.Auto;
                        Gridmain.RowDefinitions[24].Height = GridLength.Auto;
                        Gridmain.RowDefinitions[25].Height = GridLength.Auto;

                        // On tablets the two columns split the width 4:6. For example, a 1000-unit
                        // row gives 400 and 600.
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            Row24COl0.Width = new GridLength(4, GridUnitType.Star);
                            Row24COl1.Width = new GridLength(6, GridUnitType.Star);
                            DissEloan.Margin = new Thickness(0, 5, 0, 0);
                        }
                    }
                }
                else
                {
                    // With no e-loan flag, the loan amount text decides instead. The text "0 บาท"
                    // or the '-' placeholder set above counts as no loan. Grid rows are only set
                    // to Auto in the else branch.
                    if (LbLOAN.Text == "0 บาท" || LbLOAN.Text == "-")
                    {
                        btnTakeLoan.IsVisible = false;
                        ShowEloan.IsVisible = false;
                        DissEloan.IsVisible = true;
                        InformationIcon.IsVisible = true;
                        LbLOAN.IsVisible = false;

                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            Row24COl0.Width = new GridLength(4, GridUnitType.Star);
                            Row24COl1.Width = new GridLength(6, GridUnitType.Star);
                            DissEloan.Margin = new Thickness(0, 5, 0, 0);
                        }
                    }
                    else
                    {
                        // A non-zero loan amount shows the loan button even without an e-loan
                        // flag, and tapping it still depends on _Eloan_verificationId being set.
                        btnTakeLoan.IsVisible = true;
                        ShowEloan.IsVisible = true;
                        DissEloan.IsVisible = false;
                        InformationIcon.IsVisible = false;
                        LbLOAN.IsVisible = true;
                        Gridmain.RowDefinitions[23].Height = GridLength.Auto;
                        Gridmain.RowDefinitions[24].Height = GridLength.Auto;
                        Gridmain.RowDefinitions[25].Height = GridLength.Auto;
                    }
                }

                //for Ewithdraw
                if (_Flag_Ewithdraw != null && _Flag_Ewithdraw != "")
                {
                    // The deposit label is filled only when an e-withdraw flag exists, using the
                    // same '-' fallback as the other fields.
                    LbEwithdrawAmount.Text = dataInsurance.DEPOSIT.IsNotNull() ? dataInsurance.DEPOSIT : "-";

                    // A zero or placeholder deposit hides the whole e-withdraw grid and collapses
                    // row 27 to zero height, whatever the flag says.
                    if (LbEwithdrawAmount.Text == "0 บาท" || LbEwithdrawAmount.Text == "-")
                    {
                        GridEwithdraw.IsVisible = false;
                        Gridmain.RowDefinitions[27].Height = 0;
                    }
                    else
                    {
                        // With a deposit present, the flag chooses between the active withdraw
                        // button and the disabled notice with its info icon.
                        if (_Flag_Ewithdraw == "Y")
                        {
                            btnTakeEwithdraw.IsVisible = true;
                            DissEwithdraw.IsVisible = false;
                            InformationIcon_ewithdraw.IsVisible = false;
                        }
                        else
                        {
                             btnTakeEwithdraw.IsVisible = false;
                             DissEwithdraw.IsVisible = true;
                             InformationIcon_ewithdraw.IsVisible = true;

                            // The disabled e-withdraw layout reuses the Row24COl0 and Row24COl1
                            // columns. Tablets get a 3:7 split; phones get 4:6 plus a negative
                            // left margin on the notice.
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                Row24COl0.Width  = new GridLength(3, GridUnitType.Star);
                                Row24COl1.Width = new GridLength(7, GridUnitType.Star);
                            }
                            else
                            {
                                Row24COl0.Width = new GridLength(4, GridUnitType.Star);
                                Row24COl1.Width = new GridLength(6, GridUnitType.Star);
                                DissEwithdraw.Margin = new Thickness(-10, 0, 0, 0);
                            }
                        }
                    }
                }
                else
                {
                    // With no e-withdraw flag, the grid is hidden and row 25 is collapsed to zero
                    // height.
                    GridEwithdraw.IsVisible = false;
                    Gridmain.RowDefinitions[25].Height = 0;
                }


                // String concatenation treats a null part as empty. For example, "X" + "12" + null
                // gives "X12".
                string planid = dataInsurance.PL_BLOCK + dataInsurance.PL_CODE + dataInsurance.PL_CODE2;
            
                
                // Only these two exact plan ids show the two fund info sections and attach their
                // tap handlers. Every other plan hides both sections.
                if (planid == "A31500" || planid == "A31800")
                {
                    fun.IsVisible = true;
                    btnfundetail.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () => {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                // The user token goes into the query as is, while the policy id is
                                // passed through EncryptQueryString first.
                                string Url = publicClassApi.UrlUnitLinkedFundinfo + "?TokenNameId=" + UserId.MyProperty + "&TokenPolicyId=" + publicClassApi.EncryptQueryString(_PolicyId.ToString());
                                // The URL is handed to the platform to open outside the app's
                                // navigation stack, so FlagClick is restored at once.
                                Device.OpenUri(new Uri(Url));
                                FlagClick = true;
                            }
                        })
                    });

                    fun2.IsVisible = true;
                    btnfundetail2.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () => {
                            if (FlagClick)
                            {
                                FlagClick = false;
                                // This uses the same query shape as the first fund link but a
                                // different base address.
                                string Url = publicClassApi.UrlUnitLinkedFundinfoOther + "?TokenNameId=" + UserId.MyProperty + "&TokenPolicyId=" + publicClassApi.EncryptQueryString(_PolicyId.ToString());
                                Device.OpenUri(new Uri(Url));
                                FlagClick = true;
                            }
                        })
                    });
                }
                else
                {
                    fun.IsVisible = false;
                    fun2.IsVisible = false;
                }

                // Both recurring payment controls push the same landing page with the recurring
                // URL, the user token, the encrypted policy id and the "RE" argument.
                btnPaymentRecurring.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () => {
                        if (FlagClick)
                        {

                            FlagClick = false;
                            await Navigation.PushAsync(new WebViewLanding(publicClassApi.UrlRecurring, UserId.MyProperty, publicClassApi.EncryptQueryString(_PolicyId.ToString()), "RE"), false);
                            eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail-ข้อมูลหักบัตรเครดิต/หักบัญชี", null, dataInsurance.TITLE ?? ""));
                            FlagClick = true;
                        }
                    })
                });

                // This handler is an exact copy of the one above, attached to the second recurring
                // control.
                btnPaymentRecurring1.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () => {
                        if (FlagClick)
                        {

                            FlagClick = false;
                            await Navigation.PushAsync(new WebViewLanding(publicClassApi.UrlRecurring, UserId.MyProperty, publicClassApi.EncryptQueryString(_PolicyId.ToString()), "RE"), false);

                            eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail-ข้อมูลหักบัตรเครดิต/หักบัญชี", null, dataInsurance.TITLE ?? ""));
                            FlagClick = true;
                        }
                    })
                });

                //เพิ่มข้อมูลตัวแทน
                if (dataInsurance.AGENT_DETAIL != null)
                {

                    // Name and email get the '-' fallback. The phone label and number depend on
                    // the agent status below.
                    AgentName.Text = dataInsurance.AGENT_DETAIL.AGENT_NAME.IsNotNull() ? dataInsurance.AGENT_DETAIL.AGENT_NAME : "-";
                    AgentEmail.Text = dataInsurance.AGENT_DETAIL.EMAIL.IsNotNull() ? dataInsurance.AGENT_DETAIL.EMAIL : "-";

                    // Status "D" shows TELEPHONE under one label text, and any other status shows
                    // MB_PHONE under another. A null AG_STATUS throws here, and the catch block
                    // reports it.
                    if (dataInsurance.AGENT_DETAIL.AG_STATUS.Equals("D"))
                    {
                        AgentPhoneText.Text = "เบอร์โทรศัพท์ : ";
                        AgentPhone.Text = dataInsurance.AGENT_DETAIL.TELEPHONE.IsNotNull() ? dataInsurance.AGENT_DETAIL.TELEPHONE : "-";
                    }
                    else
                    {
                        AgentPhoneText.Text = "เบอร์โทรศัพท์มือถือ : ";
                        AgentPhone.Text = dataInsurance.AGENT_DETAIL.MB_PHONE.IsNotNull() ? dataInsurance.AGENT_DETAIL.MB_PHONE : "-";
                    }
                }
                else
                {
                    // With no agent record, the three value labels show '-'. AgentPhoneText keeps
                    // its current text.
                    AgentName.Text = "-";
                    AgentPhone.Text = "-";
                    AgentEmail.Text = "-";
                }

                //Recurring payment and payment
                if (dataInsurance.PAY_PREMIUM_FLG == "Y")
                {
                    // This branch runs when PAY_PREMIUM_FLG is "Y". It hides the call-center
                    // prompt, shows the next due date, and restores Lb8 to a one-column label.
                    LB_CallPhone.IsVisible = false;
                    LBTitle_CallPhone.IsVisible = false;

                    LB_NextDueDate.IsVisible = true;
                    Lb8.Text = "ชำระเบี้ยงวดถัดไป :";
                    Grid.SetColumnSpan(Lb8, 1);

                    if (dataInsurance.V_PAYMENT_LIST_Collection != null)
                    {
                        // The amounts are compared as strings, so a value such as 0.0 would format
                        // as "0" and be treated as zero. A non-zero PPM or PMI means a premium is
                        // due.
                        if (dataInsurance.V_PAYMENT_LIST_Collection.PPM.ToString() != "0" || dataInsurance.V_PAYMENT_LIST_Collection.PMI.ToString() != "0")
                        {
                            // When a premium is due, both recurring controls are hidden and the
                            // pay button takes their place.
                            btnPaymentRecurring.IsVisible = false;
                            btnPaymentRecurring1.IsVisible = false;

                            btnPayment.IsVisible = true;
                            // The pay button opens the payment page for _Id directly, with no UNL
                            // check or tracking, unlike the label handler below.
                            btnPayment.GestureRecognizers.Add(new TapGestureRecognizer()
                            {
                                Command = new Command(async () => {

                                    if (FlagClick)
                                    {
                                        FlagClick = false;
                                        await Navigation.PushAsync(new InsurancePayment(_Id), false);
                                        FlagClick = true;
                                    }
                                })
                            });

                            // The label's recognizers are cleared first, so after this branch it
                            // carries only the handler added next.
                            LabelPayMent.GestureRecognizers?.Clear();
                            LabelPayMent.GestureRecognizers.Add(new TapGestureRecognizer()
                            {
                                Command = new Command(async () => {
                                    if (FlagClick)
                                    {
                                        FlagClick = false;
                                        // When InsuranceUNLUnPay_FLG is "Y", the label only shows
                                        // an alert telling the user to pay through other channels,
                                        // and does not open the payment page.
                                        if (dataInsurance.InsuranceUNLUnPay_FLG == "Y")
                                        {
                                            await DisplayAlert("แจ้งเตือน", "กรุณาติดต่อตัวแทนที่ดูแล / สำนักงานใหญ่ / สาขาบริษัท เพื่อชำระเบี้ย", "ตกลง");
                                        }
                                        else
                                        {
                                            await Navigation.PushAsync(new InsurancePayment(_Id), false);
                                            eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail", null, dataInsurance.TITLE ?? ""));
                                        }

                                        FlagClick = true;
                                    }
                                })
                            });
                        }
                        else
                        {
                            // With no premium due, the pay button is hidden, but
                            // btnPaymentRecurring keeps its current visibility.
                            btnPayment.IsVisible = false;
                            btnPaymentRecurring1.IsVisible = false;

                            LabelPayMent.GestureRecognizers?.Clear();
                            // Non-zero LNP or LNA, compared as strings in the same way, routes the
                            // label to the loan payment page with the policy title.
                            if (dataInsurance.V_PAYMENT_LIST_Collection.LNP.ToString() != "0" || dataInsurance.V_PAYMENT_LIST_Collection.LNA.ToString() != "0")
                            {
                                LabelPayMent.GestureRecognizers.Add(new TapGestureRecognizer()
                                {
                                    Command = new Command(async () => {
                                        if (FlagClick)
                                        {
                                            FlagClick = false;
                                            await Navigation.PushAsync(new InsurancePaydayloan(_Id, dataInsurance.TITLE), false);
                                            eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail", null, dataInsurance.TITLE ?? ""));
                                            FlagClick = true;
                                        }
                                    })
                                });
                            }
                            else
                            {
                                // When all four amounts are "0", tapping the label only reports
                                // that there is nothing to pay and sends the click event.
                                LabelPayMent.GestureRecognizers.Add(new TapGestureRecognizer()
                                {
                                    Command = new Command(async () => {
                                        if (FlagClick)
                                        {
                                            FlagClick = false;
                                            await DisplayAlert("แจ้งเตือน", "ไม่มีรายการที่ต้องชำระ", "OK");
                                            eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail", null, dataInsurance.TITLE ?? ""));
                                            FlagClick = true;
                                        }
                                    })
                                });
                            }
                        }
                    }
                    else
                    {
                        // A missing payment collection is treated the same as having nothing to
                        // pay.
                        btnPayment.IsVisible = false;
                        btnPaymentRecurring1.IsVisible = false;
                        LabelPayMent.GestureRecognizers?.Clear();
                        LabelPayMent.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(async () => {
                                if (FlagClick)
                                {
                                    FlagClick = false;
                                    await DisplayAlert("แจ้งเตือน", "ไม่มีรายการที่ต้องชำระ", "OK");
                                    eventTracker.SendEvent("insurance_policy_detail", Utility.SetFirebaseAnalyticParam("click-policy_detail", null, dataInsurance.TITLE ?? ""));
                                    FlagClick = true;
                                }
                            })
                        });
                    }

                }
                else
                {
                    // This branch is taken for any PAY_PREMIUM_FLG other than "Y", including null.
                    // It hides both payment buttons and the due date and shows the call-center
                    // prompt instead.
                    btnPaymentRecurring.IsVisible = false;
                    btnPayment.IsVisible = false;
                    LB_NextDueDate.IsVisible = false;
                    Lb8.Text = "หากต้องการชำระเบี้ยประกันภัย สอบถามข้อมูล CALL CENTER";
                    // Lb8 spans both columns here because LB_NextDueDate, which shares its row, is
                    // hidden.
                    Grid.SetColumnSpan(Lb8, 2);

                    LB_CallPhone.IsVisible = true;
                    LBTitle_CallPhone.IsVisible = true;

                    // This label tap goes to the page's BtnPayment_Clicked event handler instead
                    // of a command, so FlagClick does not guard it.
                    TapGestureRecognizer tgrPayAlert = new TapGestureRecognizer();
                    tgrPayAlert.Tapped += BtnPayment_Clicked;
                    LabelPayMent.GestureRecognizers.Add(tgrPayAlert);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the body is shown as an alert with its message. Handlers
                // attached before the failure stay in place.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // This runs after success or failure, so the loading popup never stays on screen
                // after Refresh ends.
                await PopupExtension.HideLoading();
            }
        }
    }
}
