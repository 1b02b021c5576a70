/*
 * Shows the latest medical claim of the signed-in user: when the page appears and a connection
 * exists, RefreshData posts the user's id to a claims service, parses the JSON reply and fills the
 * labels and the three detail buttons. The constructor builds the menu, applies the tablet layout
 * and wires the payment-history link. RefreshData runs only while FlagLoad is true, and success
 * clears it, so returning from a pushed detail page does not reload. All tap handlers share
 * FlagClick, so only one navigation can run at a time. Firebase analytics events go through
 * eventTracker.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CustomerApp.PublicClass;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Json;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CustomerApp.Controller;
using CustomerApp.Utilitys;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusClaim : ContentPage
    {
        /// <summary>
        /// Analytics sink resolved from the DependencyService in the constructor; OnAppearing and
        /// every tap handler call it, so it must be set before the page is shown.
        /// </summary>
        IEventTracker eventTracker;

        /// <summary>
        /// Allows exactly one automatic retry of RefreshData per page instance; nothing sets it
        /// back to true.
        /// </summary>
        bool FlagCallAgain = true;

        public StatusClaim()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            // The returned menu model replaces the current one, and its menu is then hidden on
            // this page.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "StatusClaim", this, true, true, false);
            TabMenuModel.Showmenu = false;
            //** firebase analytic**//

            eventTracker = DependencyService.Get<IEventTracker>();

            Responsive();
            TapGestureRecognizer tapGestureMyPolicyDetail = new TapGestureRecognizer();
            // The lambda drops the sender and event args because LabelPayMent_Clicked takes no
            // parameters.
            tapGestureMyPolicyDetail.Tapped += (s, e) => LabelPayMent_Clicked();
            LabelPayMent.GestureRecognizers.Add(tapGestureMyPolicyDetail);
            // Arms the first load; RefreshData clears it only after the claim has been shown.
            FlagLoad = true;

        }

        /// <summary>
        /// Shows the loading popup, requests the latest claim and binds it, or alerts and pops the
        /// page when the service reports failure or returns no claim; async void, so callers cannot
        /// await it.
        /// </summary>
        async void RefreshData()
        {
            if (FlagLoad)
            {
                try
                {
                    await PopupExtension.ShowLoading();

                    string NameId = "";

                    try
                    {
                        // A numeric id is zero-padded to 12 digits, e.g. "12345" becomes
                        // "000000012345"; a non-numeric id, or one too large for int, throws and
                        // the raw string is sent instead.
                        int idNumber = int.Parse(PublicClass.UserId.MyProperty);
                        NameId = idNumber.ToString("D12");

                    }
                    catch
                    {
                        NameId = PublicClass.UserId.MyProperty;
                    }

                    DateTime DtStart = DateTime.Now;

                    // The anonymous object yields a body whose single property is named NameId,
                    // taken from the variable name.
                    var paramNameId = new { NameId };


                    string jsonDocs = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/ClaimsMedicalLatest/", paramNameId);

                    JObject jsonDoc = JObject.Parse(jsonDocs);

                    DateTime DtEnd = DateTime.Now;

                    if (jsonDoc != null)
                    {

                        // Newtonsoft renders a JSON true as "True", so this matches a boolean
                        // status; a missing key makes ToString throw, which lands in the catch.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            if (jsonDoc["output"].ToString() != "")
                            {
								// The output value is parsed again as its own JSON, so it may
								// arrive as an embedded JSON string.
								JToken resource = JToken.Parse(jsonDoc["output"].ToString());

                                if (resource != null)
                                {
                                    // clmDocNo is kept as a local because the per-policy button's
                                    // handler captures it.
                                    string clmDocNo = resource["clmDocNo"].ToString() != "" ? resource["clmDocNo"].ToString() : "-";
                                    LBClmDocNo.Text =  "เรียกร้องเคลมเลขที่ "+clmDocNo;
                                    // Empty amounts show "-"; otherwise the formatted amount is
                                    // followed by the baht suffix.
                                    LbRecieptAmounts.Text = resource["recieptAmounts"].ToString() != "" ? PublicClassConvert.StringToMoneyMinDotTwo(resource["recieptAmounts"].ToString()) + " บาท" : "-";
                                    LbPayAmounts.Text = resource["payAmounts"].ToString() != "" ? PublicClassConvert.StringToMoneyMinDotTwo(resource["payAmounts"].ToString()) + " บาท" : "-";
                                    // Each button is shown only when its matching flag in the
                                    // reply renders as "True".
                                    BtnSumClaim.IsVisible = resource["isBenfitGroupDetails"].ToString() == "True" ? true : false;
									// Copies the clmPayNo array into plain strings, which are then
									// passed to the summary and receiver pages.
									string[] ClmPayNo = new string[resource["clmPayNo"].Count()];
									for (int i = 0; i < resource["clmPayNo"].Count(); i++)
									{
										ClmPayNo[i] = resource["clmPayNo"][i].ToString();

									}
									if (BtnSumClaim.IsVisible)
                                        BtnSumClaim.GestureRecognizers.Add(new TapGestureRecognizer
                                        {
                                            Command = new Command(async () =>
                                            {
                                                // While one push is awaited, FlagClick is false, so
                                                // repeated taps are ignored until navigation
                                                // returns.
                                                if (FlagClick)
                                                {
                                                    FlagClick = false;
                                                    await Navigation.PushAsync(new SumClaim(ClmPayNo), false);
                                                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-medical_fee_detail-รายละเอียดรวมทุกกรมธรรม์", "cliam_medical_fee_history"));
                                                    FlagClick = true;
                                                }
                                            })
                                        });
                                    // Same pattern as the summary button, but this page receives
                                    // the claim document number instead of the pay numbers.
                                    BtnOneClaim.IsVisible = resource["isPolicyDetails"].ToString() == "True" ? true : false;
                                    if (BtnOneClaim.IsVisible)
                                        BtnOneClaim.GestureRecognizers.Add(new TapGestureRecognizer
                                        {
                                            Command = new Command(async () =>
                                            {
                                                if (FlagClick)
                                                {
                                                    FlagClick = false;
                                                    await Navigation.PushAsync(new DetailClaim(clmDocNo), false);
                                                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-medical_fee_detail-รายละเอียดแยกตามกรมธรรม์", "cliam_medical_fee_history"));
                                                    FlagClick = true;
                                                }
                                            })
                                        });

                                    // The receiver page is opened with the same pay-number array
                                    // as the summary page.
                                    BtnGetClaim.IsVisible = resource["isPayReceiver"].ToString() == "True" ? true : false;

                                    if (BtnGetClaim.IsVisible)
                                        BtnGetClaim.GestureRecognizers.Add(new TapGestureRecognizer
                                        {
                                            Command = new Command(async () =>
                                            {
                                                if (FlagClick)
                                                {
                                                    FlagClick = false;
                                                    await Navigation.PushAsync(new DetailGetClaim(ClmPayNo), false);
                                                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-medical_fee_detail-รายละเอียดผู้รับเคลม", "cliam_medical_fee_history"));
                                                    FlagClick = true;
                                                }
                                            })
                                        });

                                    // Dates come from JToken conversions to DateTime?; the step
                                    // and document dates include the time, while the claim and
                                    // received dates show the date only.
                                    LBStatusClaim.Text = resource["stepDetail"].ToString() != "" ? resource["stepDetail"].ToString() : "-";
                                    LBStepDetailDate.Text = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)resource["stepDetailDate"]);
                                    LBclmDocDate.Text = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)resource["clmDocDate"]);
                                    LBclaimDate.Text = PublicClassConvert.ConvertDateNumThaiYear((DateTime?)resource["claimDate"]);
                                    LBhqRcvDate.Text = PublicClassConvert.ConvertDateNumThaiYear((DateTime?)resource["hqRcvDate"]);
                                    // Clearing the flag here, and only on this path, means a
                                    // failed or empty load retries on the next OnAppearing if the
                                    // page stays.
                                    FlagLoad = false;
                                }
                                else
                                {
                                    // "No claim data found" alert, then the page closes itself.
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                                    await Navigation.PopAsync(false);
                                }
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                                await Navigation.PopAsync(false);
                            }


                        }
                        else
                        {

                            // On a false status the service's own textError is shown before the
                            // page closes.
                            await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                            await Navigation.PopAsync(false);
                        }
                    }
                    else
                    {

                        await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                        await Navigation.PopAsync(false);

                    }
                }
                catch (Exception ex)
                {
                    // The first exception triggers a single silent reload; the finally block still
                    // runs for this call and hides the loading popup.
                    if (FlagCallAgain)
                    {
                        FlagCallAgain = false;
                        RefreshData();
                        return;
                    }

                    // A second failure shows the exception message and leaves the page open.
                    await DisplayAlert("แจ้งเตือน", ex.Message, "OK");

                }
                finally
                {
                    // Runs on every exit from the try, including the retry return and after the
                    // alert-and-pop paths.
                    await PopupExtension.HideLoading();
                }
            }

        }
        protected override async void OnAppearing()
        {
            //** firebase analytic**//

            eventTracker.SetScreenName("cliam_medical_fee_history");
            //** firebase analytic**//
            base.OnAppearing();

            // Without a connection the internet popup is pushed and no data request is made.
            if (!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }
            else
            {
                RefreshData();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Tablet-only layout; on phones the XAML layout is left untouched.
        /// </summary>
        void Responsive()
        {
            if (Device.Idiom == (TargetIdiom.Tablet))
            {
                RowTitle.Height = 65;
                StackMain.Padding = new Thickness(35, 35, 35, 35);
                LBClmDocNo.Margin = new Thickness(10);

                // The grid is rebuilt as one auto-height row with three equal star columns, and
                // the three claim buttons are placed side by side in columns 0, 1 and 2.
                MainGrid1.ColumnDefinitions?.Clear();
                MainGrid1.RowDefinitions?.Clear();
                MainGrid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                MainGrid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                MainGrid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                MainGrid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                Grid.SetColumn(BtnSumClaim, 0);
                Grid.SetRow(BtnSumClaim, 0);
                Grid.SetColumnSpan(BtnSumClaim, 1);

                Grid.SetColumn(BtnOneClaim, 1);
                Grid.SetRow(BtnOneClaim, 0);
                Grid.SetColumnSpan(BtnOneClaim, 1);

                Grid.SetColumn(BtnGetClaim, 2);
                Grid.SetRow(BtnGetClaim, 0);
                Grid.SetColumnSpan(BtnGetClaim, 1);
            }
        }

        /// <summary>
        /// Opens the claim history page, guarded by the same FlagClick as the claim buttons, then
        /// sends the history-tab analytics event.
        /// </summary>
        async void LabelPayMent_Clicked()
        {
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new HistoryClaim(), false);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-medical_tab-ประวัติเคลม", "cliam_medical_fee_history"));
                FlagClick = true;
            }
        }
    }
}
