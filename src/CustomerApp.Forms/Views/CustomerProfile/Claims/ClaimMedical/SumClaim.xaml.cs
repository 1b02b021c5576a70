/*
 * Shows medical claim amounts grouped by benefit group for the array of payment numbers passed in.
 * The constructor stores that array, builds the menu and applies tablet spacing. Each time the
 * page appears, it either pushes a no-connection popup or calls RefreshData. RefreshData posts the
 * array to the API, parses the JSON output and sorts the groups by code. It then fills a
 * three-column grid with one row per group plus separator lines, and writes the summed claimed and
 * paid amounts into two labels.
 */
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.Controller;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SumClaim : ContentPage
    {
        /// <summary>
        /// Set once by the constructor and sent unchanged as the post payload on every refresh.
        /// </summary>
        string[] _ClmPayNo;
        public SumClaim(string[] ClmPayNo)
        {
            _ClmPayNo = ClmPayNo;

            // InitializeComponent creates the XAML elements (TabMenuModel, StackMain, LB1,
            // GdMainData) that the following lines and RefreshData use, so it must run first.
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "SumClaim", this, true, false, false);

            Responsive();
        }

        /// <summary>
        /// This is async void and is not awaited by OnAppearing. Every exception is caught inside
        /// so that it reaches the alert instead of escaping.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                string _resultApiMedical = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/ClaimsMedicalBenefitGroup/", _ClmPayNo);

                JObject jObject_medical = JObject.Parse(_resultApiMedical);
                if (jObject_medical != null)
                {
                    // A boolean true in the JSON becomes the text "True" through ToString. Any
                    // other status, or an empty output, changes nothing, so the grid and totals
                    // keep their earlier values. A missing "status" key gives a null token, and
                    // ToString on it throws into the catch.
                    if (jObject_medical["status"].ToString() == "True" && jObject_medical["output"].ToString() != "")
                    {
                        // The output is JSON text itself, so it is parsed again. It is read as an
                        // array indexed by position.
                        JToken jTokenmedical = JToken.Parse(jObject_medical["output"].ToString());

                        // The grid is cleared only after a good response, so repeated appearances
                        // do not stack duplicate rows.
                        GdMainData.Children?.Clear();
                        GdMainData.RowDefinitions?.Clear();

                        if (jTokenmedical != null)
                        {
                            double SumAll1 = 0;
                            double SumAll2 = 0;
                            int iP = 0;
                            List<benefitGroup> benefitGroups = new List<benefitGroup>();
                            for (int i = 0; i < jTokenmedical.Count(); i++)
                            {
                                benefitGroup benefitGroup = new benefitGroup();
                                // Empty codes and names become "-" and empty amounts become 0. A
                                // non-numeric amount makes double.Parse throw, which leaves the
                                // grid cleared and shows an alert.
                                benefitGroup.benefitGroupCode = jTokenmedical[i]["benefitGroupCode"].ToString() != "" ? jTokenmedical[i]["benefitGroupCode"].ToString() : "-";
                                benefitGroup.benefitGroupName = jTokenmedical[i]["benefitGroupName"].ToString() != "" ? jTokenmedical[i]["benefitGroupName"].ToString() : "-";
                                benefitGroup.claimAmounts = jTokenmedical[i]["claimAmounts"].ToString() != "" ? double.Parse(jTokenmedical[i]["claimAmounts"].ToString()) : 0;
                                benefitGroup.payAmounts = jTokenmedical[i]["payAmounts"].ToString() != "" ? double.Parse(jTokenmedical[i]["payAmounts"].ToString()) : 0;
                                // The received text is kept for display, so the formatter gets the
                                // API's own digits rather than double's ToString output.
                                benefitGroup.strclaimAmounts = jTokenmedical[i]["claimAmounts"].ToString() != "" ? jTokenmedical[i]["claimAmounts"].ToString() : "0";
                                benefitGroup.strpayAmounts = jTokenmedical[i]["payAmounts"].ToString() != "" ? jTokenmedical[i]["payAmounts"].ToString() : "0";


                                // For example, claims of "1200.50" and "300" give SumAll1 =
                                // 1500.5.
                                SumAll1 += benefitGroup.claimAmounts;
                                SumAll2 += benefitGroup.payAmounts;

                                benefitGroups.Add(benefitGroup);
                            }

                            // The sort happens after summing, so it only changes display order,
                            // not the totals.
                            benefitGroups = benefitGroups.OrderBy(x => x.benefitGroupCode).ToList();

                            foreach (var item in benefitGroups)
                            {
                                #region แสดงข้อมูล
                                // Each group uses two grid rows: an auto-height row with its name,
                                // claimed and paid labels, then a 1-unit separator row. iP tracks
                                // the next free row, so group k fills rows 2k and 2k+1.
                                GdMainData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                                GdMainData.Children.Add(new Label
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Start,
                                    TextColor = Color.FromHex("#666666"),
                                    Text = item.benefitGroupName,
                                    Margin = 10,
                                    Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                }, 0, iP);

                                GdMainData.Children.Add(new Label
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.End,
                                    TextColor = Color.FromHex("#666666"),
                                    Text = PublicClass.PublicClassConvert.StringToMoneyMinDotTwo(item.strclaimAmounts),
                                    Margin = 10,
                                    Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                }, 1, iP);

                                GdMainData.Children.Add(new Label
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.End,
                                    TextColor = Color.FromHex("#004D9D"),
                                    Text = PublicClass.PublicClassConvert.StringToMoneyMinDotTwo(item.strpayAmounts),
                                    Margin = 10,
                                    Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                                }, 2, iP);
                                iP++;

                                GdMainData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

                                BoxView boxView = new BoxView
                                {
                                    BackgroundColor = Color.FromHex("#E8E8E8")
                                };
                                GdMainData.Children.Add(boxView, 0, iP);
                                // The separator spans all three columns so that the line runs
                                // under the whole row.
                                Grid.SetColumnSpan(boxView, 3);
                                iP++;

                                #endregion
                            }
                            // The doubles are turned back into strings because the formatter takes
                            // text. For example, 1500.5 is passed as "1500.5".
                            LbSumAll1.Text = PublicClass.PublicClassConvert.StringToMoneyMinDotTwo(SumAll1.ToString());
                            LbSumAll2.Text = PublicClass.PublicClassConvert.StringToMoneyMinDotTwo(SumAll2.ToString());
                            benefitGroups = null;
                        }
                        jTokenmedical = null;
                    }
                }
                _resultApiMedical = null;
                jObject_medical = null;
            }
            catch (Exception ex)
            {
                // Failures in the request, the parsing or the layout all show their exception
                // message here.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs after both success and failure, so the loading popup shown at the start is
                // always hidden.
                await PopupExtension.HideLoading();
            }
        }

        #region "----- method -----"
        private void Responsive()
        {
            // Only tablets get the larger padding and margin; other idioms keep the XAML values.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                StackMain.Padding = new Thickness(35, 35, 35, 35);
                LB1.Margin = new Thickness(15, 15, 15, 15);
            }
        }
        #endregion

        #region "------ class ------"
        /// <summary>
        /// Holds one parsed group. The double fields feed the totals, and the string fields feed
        /// the displayed amounts.
        /// </summary>
        private class benefitGroup { public string benefitGroupCode { get; set; } public string benefitGroupName { get; set; } public double claimAmounts { get; set; } public double payAmounts { get; set; } public string strclaimAmounts { get; set; } public string strpayAmounts { get; set; } }
        #endregion

        #region "------- Event -------"
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // With no connection, only the popup is pushed and no data is requested. The check
            // runs again the next time the page appears.
            if (PublicClass.publicClassApi.CheckConnect() == false)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                RefreshData();
            }
        }
        #endregion


    }
}
