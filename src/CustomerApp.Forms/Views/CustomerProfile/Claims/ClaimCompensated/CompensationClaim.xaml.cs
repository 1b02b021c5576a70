/*
 * Shows a summary of the signed-in customer's most recent compensated claim, fetched from a web
 * API each time the page loads its data. OnAppearing first checks connectivity, then calls
 * RefreshData, which sends the user id, fills the labels, and decides which detail buttons appear
 * from flags in the response. If the response is empty or reports a failure, the page shows an
 * alert and pops itself. Two static flags are shared by every instance: one blocks repeated taps
 * while a navigation is in progress, and one stops data from being reloaded once it has been
 * loaded.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimCompensated
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompensationClaim : ContentPage
    {
        /// <summary>
        /// Obtained from the DependencyService in the constructor; used for the screen name and for
        /// tap analytics events.
        /// </summary>
        IEventTracker eventTracker;

        public CompensationClaim()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "CompensationClaim", this, true, false, false);

            eventTracker = DependencyService.Get<IEventTracker>();
            // The history link is wired once here, unlike the two detail buttons, which are wired
            // only after the API says they apply.
            LabelPayMent.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // FlagClick is static, so a tap is ignored while any navigation started from
                    // this page type is still being pushed; it is set back to true only after
                    // PushAsync and the event call return.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await this.Navigation.PushAsync(new HistoryClaim2(), false);

                        eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-compensation-ประวัติเคลม", "cliam_compensation_history", null, null, null, null, null, null));
                        FlagClick = true;
                    }
                })
            });

            Responsive();
            // FlagLoad is reset on every new page, so a fresh instance always loads, even if an
            // earlier instance cleared the flag.
            FlagLoad = true;
        }

        private static bool FlagClick = true;
        private static bool FlagLoad = true;
        /// <summary>
        /// async void, so OnAppearing does not wait for it. Errors are caught here and shown as an
        /// alert, and the loading popup is hidden in every case.
        /// </summary>
        private async void RefreshData ()
        {
            // After one successful load the flag is false. Returning to this page from a pushed
            // detail page then neither refetches nor adds a second tap recognizer to the buttons.
            if (FlagLoad)
            {
                try
                {
                    await PopupExtension.ShowLoading();

                    string NameId = "";
                    try
                    {
                        // A numeric id is left-padded to 12 digits: "123" becomes "000000000123".
                        // If the value does not parse as an int, the catch sends it unchanged.
                        NameId = int.Parse(PublicClass.UserId.MyProperty).ToString("D12");
                    }
                    catch
                    {
                        NameId = PublicClass.UserId.MyProperty;
                    }
                    DateTime DtStart = DateTime.Now;

                    #region API

                    var values = new List<string>
                    {
                        NameId,
                    };

                    // The id is posted as the only element of a string list. The reply is a JSON
                    // string that must contain status and output, and textError when status is not
                    // true.
                    var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsCompensatedLatest/", values);
                    JObject jsonDoc = JObject.Parse(jsonDocs);

                    #endregion
                    DateTime DtEnd = DateTime.Now;
                    if (jsonDoc != null)
                    {
                        // A JSON boolean true turns into "True" through ToString, so this compares
                        // against that text form.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            if (jsonDoc["output"].ToString() != "")
                            {
                                // output holds a second JSON document stored as a string, so it is
                                // parsed a second time.
                                JToken output = JToken.Parse(jsonDoc["output"].ToString());
                                //Data List
                                if (output != null)
                                {
                                    // The document number falls back to "-" when empty. The same
                                    // value is captured by the policy-detail tap handler below.
                                    var clmDocNo = (output["clmDocNo"].ToString() != "") ? output["clmDocNo"].ToString() : "-";
                                    LBClmDocNo.Text = "เรียกร้องเคลมเลขที่ " + clmDocNo;
                                    LbPayAmounts.Text = (output["payAmounts"].ToString() != "") ? PublicClassConvert.StringToMoneyMinDotTwo(output["payAmounts"].ToString()) + " บาท" : "-";

                                    // Copies the clmPayNo array into plain strings for the
                                    // receiver-detail page. For example, ["P1","P2"] gives a
                                    // two-element array.
                                    var ClmPayNo = new string[output["clmPayNo"].Count ()];
                                    for (int i = 0; i < output["clmPayNo"].Count(); i++)
                                    {
                                        ClmPayNo[i] = output["clmPayNo"][i].ToString();
                                    }

                                    // The button is visible only when isPolicyDetails reads
                                    // "True". Its tap handler is attached only in that case.
                                    BtnDetailClaim.IsVisible = (output["isPolicyDetails"].ToString() == "True") ? true : false;
                                    if (BtnDetailClaim.IsVisible)
                                    {
                                        BtnDetailClaim.GestureRecognizers.Add(new TapGestureRecognizer
                                        {
                                            Command = new Command(async () =>
                                            {
                                                if (FlagClick)
                                                {
                                                    FlagClick = false;
                                                    await this.Navigation.PushAsync(new CompensationClaimDetail1(clmDocNo), false);

                                                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-compensation_detail-รายละเอียดแยกกรมธรรม์", "cliam_compensation_history", null, null, null, null, null, null));
                                                    FlagClick = true;
                                                }
                                            })
                                        });
                                    }
                                    
                                    // Same pattern for the pay-receiver button, driven by
                                    // isPayReceiver, which passes the claim pay numbers on.
                                    BtnGetClaim.IsVisible = (output["isPayReceiver"].ToString() == "True") ? true : false;
                                    if (BtnGetClaim.IsVisible)
                                    {
                                        BtnGetClaim.GestureRecognizers.Add(new TapGestureRecognizer
                                        {
                                            Command = new Command(async () =>
                                            {
                                                if (FlagClick)
                                                {
                                                    FlagClick = false;
                                                    await this.Navigation.PushAsync(new CompensationClaimDetail2 (ClmPayNo), false);

                                                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-compensation_detail-รายละเอียดผู้รับเคลม", "cliam_compensation_history", null, null, null, null, null, null));
                                                    FlagClick = true;
                                                }
                                            })
                                        });
                                    }

                                    LBStatusClaim.Text = (output["stepDetail"].ToString() != "") ? output["stepDetail"].ToString() : "-";
                                    // Casting a JToken to DateTime? gives null for a JSON null,
                                    // and the converter formats the result. The first two dates
                                    // include the time of day; the last two show only the date.
                                    LBStepDetailDate.Text = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)output["stepDetailDate"]) ;
                                    LBclmDocDate.Text = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)output["clmDocDate"]);
                                    LBclaimDate.Text = PublicClassConvert.ConvertDateNumThaiYear((DateTime?)output["claimDate"]);
                                    LBhqRcvDate.Text = PublicClassConvert.ConvertDateNumThaiYear((DateTime?)output["hqRcvDate"]);
                                    // Subscribed on each successful load. The handler pins this
                                    // label's height once its layout size is known.
                                    LBhqRcvDate.SizeChanged += LBhqRcvDate_SizeChanged;
                                    // Cleared only here, so a failed or empty response leaves the
                                    // page able to reload on its next appearance.
                                    FlagLoad = false;
                                }
                                else
                                {
                                    // An empty or null output, a false status and a null document
                                    // all end the same way: an alert, then the page is popped
                                    // without animation.
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                                    await this.Navigation.PopAsync(false);
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                                await this.Navigation.PopAsync(false);
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                            await this.Navigation.PopAsync(false);
                        }
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                        await this.Navigation.PopAsync(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception shows its message but does not pop the page, so the user stays
                    // on a partly filled screen.
                    await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                }
                finally
                {
                    // Runs on every path, including after the page has been popped, so the loading
                    // popup never stays on screen.
                    await PopupExtension.HideLoading();
                }
            }
        }

        private void LBhqRcvDate_SizeChanged(object sender, EventArgs e)
        {
            // The sender is the hqRcvDate label. Copying its measured Height into HeightRequest
            // fixes the label at that size for later layouts.
            var den = sender as Label;
            den.HeightRequest = den.Height;
        }

        protected override async void OnAppearing()
        {
            // The screen name is recorded on every appearance, even when offline.
            eventTracker.SetScreenName("cliam_compensation_history", null);
            base.OnAppearing();
            #region เช็ค internet
            // When there is no connection, the internet popup is pushed and the data load is
            // skipped for this appearance.
            if (!publicClassApi.CheckConnect())
            {
                await this.Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }
            #endregion
            RefreshData();
        }

        private void Responsive()
        {
            // Only tablets get the larger title row, margins and button spacing; phones keep the
            // layout values set in XAML.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                RowTitle.Height = 65;
                StackMain.Margin = new Thickness(25, 15, 25, 15);
                LBClmDocNo.Margin = new Thickness(10, 10, 10, 10);
                GbBtn.Padding = new Thickness(20, 0, 20, 15);
                GbBtn.ColumnSpacing = 20;
            }
        }
    }
}
