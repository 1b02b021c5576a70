/*
 * Loads the compensation details for one claim document number and builds them into the page as
 * rows of policy, benefit and amount, with a grand-total row at the bottom. Each time the page
 * appears, OnAppearing checks connectivity and then starts RefreshData, which posts the encrypted
 * number to the service and parses the nested JSON reply. RefreshData fills a list of
 * CompensationClaimDetailModel while summing the amounts, then turns each entry into a
 * three-column grid. A loading popup covers the whole fetch and build and is hidden whether it
 * succeeds or ends in an alert.
 */
using CustomerApp.Controller;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.PublicClass;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using RestSharp;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.Model;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimCompensated 
{
    public partial class CompensationClaimDetail1 : ContentPage
    {
        /// <summary>
        /// Claim document number given to the constructor; it is the only input RefreshData sends
        /// to the service.
        /// </summary>
        string _clmDocNo;
        public CompensationClaimDetail1(string clmDocNo)
        {
            _clmDocNo = clmDocNo;

            InitializeComponent();

            //for iphone x
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true);

            // The page name string and this page are handed to MainControl, and the model it
            // returns replaces TabMenuModel.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "CompensationClaimDetail1", this, true, false, false);
        }

        async void RefreshData()
        {
            //show popup loading
            await PopupExtension.ShowLoading();

            try
            {
                // The claim number is passed through EncryptQueryString, and that result, not the
                // raw number, is what gets posted.
                string getuser_id = publicClassApi.EncryptQueryString(_clmDocNo);

                var json = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsCompensatedByClmDocNo/", getuser_id);

                JObject data = JObject.Parse(json);

                if (data != null)
                {
                    // A JSON boolean true prints as "True" through ToString, so this string
                    // compare matches it; any other status leaves the page unchanged.
                    if (data["status"].ToString() == "True")
                    {
                        if (data["output"].ToString() != "")
                        {
                            // The "output" field is read as a string and parsed again as its own
                            // JSON, giving the array of detail rows.
                            JToken dt = JToken.Parse(data["output"].ToString());

                            if (dt != null)
                            {
                                // Old rows are cleared here, so each reappearance of the page
                                // rebuilds the list instead of appending a second copy.
                                if (StackMainData.Children != null)
                                {
                                    StackMainData.Children.Clear();
                                }

                                // Running total of every row's pay, shown in the summary grid at
                                // the end.
                                double sum = 0;

                                List<CompensationClaimDetailModel> lisDetail = new List<CompensationClaimDetailModel>();

                                for (int i = 0; i < dt.Count(); i++)
                                {
                                    // The title comes only from the first row, because all rows
                                    // belong to the same claim document.
                                    if (i == 0)
                                    {
                                        LbTitle.Text = (dt[i]["clmDocNo"].ToString() != "" ? "เรียกร้องสินไหมเลขที่ " + dt[i]["clmDocNo"].ToString() : "-");
                                    }

                                    // Suffix for the policy number: certNumber "3" with
                                    // policyNumber "P100" gives "P100/3", while "0", a negative or
                                    // a non-integer certNumber gives no suffix.
                                    string digit = "";
                                    try
                                    {
                                        int test = int.Parse(dt[i]["certNumber"].ToString());

                                        digit = (test > 0 ? "/" + dt[i]["certNumber"].ToString() : "");
                                    }
                                    catch
                                    {
                                        digit = "";
                                    }

                                    // Each blank field shows "-" and a blank amount counts as 0;
                                    // strpay keeps the raw amount text for display while pay feeds
                                    // the total.
                                    lisDetail.Add(new CompensationClaimDetailModel()
                                    {
                                        ClaimId = dt[i]["policyNumber"].ToString() != "" ? dt[i]["policyNumber"].ToString() + digit : "-",
                                        ClaimDetail = dt[i]["benefitName"].ToString() != "" ? dt[i]["benefitName"].ToString() : "-",
                                        pay = dt[i]["payAmounts"].ToString() != "" ? double.Parse(dt[i]["payAmounts"].ToString()) : 0,
                                        strpay = dt[i]["payAmounts"].ToString()
                                    });

                                    //summary
                                    sum += lisDetail[i].pay;
                                }

                                foreach (var item in lisDetail)
                                {
                                    Grid gridl;
                                    Label LbClaimDetail;

                                    // The 0.3, 0.4 and 0.3 star columns split the row width 30%,
                                    // 40% and 30% between policy, benefit and amount.
                                    gridl = new Grid()
                                    {
                                        BackgroundColor = Color.White,
                                        RowDefinitions =
                                        {

                                            new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                                        },
                                        ColumnDefinitions = {
                                            new ColumnDefinition(){ Width = new GridLength(0.3, GridUnitType.Star)},
                                            new ColumnDefinition(){ Width = new GridLength(0.4, GridUnitType.Star)},
                                            new ColumnDefinition(){ Width = new GridLength(0.3, GridUnitType.Star)},
                                        },
                                        Padding = new Thickness(10),
                                        ColumnSpacing = 5
                                    };

                                    //per row
                                    gridl.Children.Add(new Label() { Text = item.ClaimId, Style = (Style)(Application.Current.Resources["labelStyle"]), TextColor = Color.Gray, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center }, 0, 0);
                                    // The label is assigned inside the Add call so the size
                                    // handler can be attached to it on the next line.
                                    gridl.Children.Add(LbClaimDetail = new Label()
                                    {
                                        Text = item.ClaimDetail,
                                        Style = (Style)(Application.Current.Resources["labelStyle"]),
                                        TextColor = Color.Gray,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        LineBreakMode = LineBreakMode.WordWrap
                                    }, 1, 0);
                                    // After each size change the wrapped benefit label has its
                                    // measured height written back as its requested height.
                                    LbClaimDetail.SizeChanged += Lb_SizeChanged;
                                    gridl.Children.Add(new Label() { Text = PublicClassConvert.StringToMoneyMinDotTwo(item.strpay), Style = (Style)(Application.Current.Resources["labelStyle"]), TextColor = Color.FromHex("#0057a8"), HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center }, 2, 0);
                                    //add row to stack
                                    StackMainData.Children.Add(gridl);
                                    // A one-unit-high grey BoxView follows every row as a divider.
                                    StackMainData.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#cccccc"), HeightRequest = 1 });

                                }

                                Grid gridsum;

                                // The star column takes all remaining width for the caption, and
                                // the Auto column is only as wide as the total amount.
                                gridsum = new Grid()
                                {
                                    BackgroundColor = Color.WhiteSmoke,
                                    RowDefinitions =
                                    {

                                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                                    },
                                    ColumnDefinitions = {
                                            new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star)},
                                            new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Auto)},
                                        },
                                    Padding = new Thickness(10),
                                    ColumnSpacing = 5
                                };

                                //summary
                                gridsum.Children.Add(new Label() { Text = "รวมค่าชดเชยทั้งหมด", Style = (Style)(Application.Current.Resources["labelStyle"]), TextColor = Color.FromHex("#0057a8"), HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center }, 0, 0);
                                // The total is formatted from the summed double, not from any raw
                                // text, so it passes through sum.ToString first.
                                gridsum.Children.Add(new Label() { Text = PublicClassConvert.StringToMoneyMinDotTwo(sum.ToString()), Style = (Style)(Application.Current.Resources["labelStyle"]), TextColor = Color.FromHex("#0057a8"), HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center }, 1, 0);

                                // The summary grid is added after all detail rows, so it always
                                // sits last in the stack.
                                StackMainData.Children.Add(gridsum);

                                //check padding for tablet
                                if (Device.Idiom == TargetIdiom.Tablet)
                                {
                                    // Tablets get wider margins on the title and on the main
                                    // stack; phones keep the margins set elsewhere.
                                    LbTitle.Margin = new Thickness(10, 15, 10, 15);

                                    StackMain.Margin = new Thickness(30, 20, 30, 20);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Error Message
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

            //hide popup loading
            await PopupExtension.HideLoading();
        }

        /// <summary>
        /// Copies the label's laid-out Height into HeightRequest, so later layout passes ask for
        /// that height.
        /// </summary>
        private void Lb_SizeChanged(object sender, EventArgs e)
        {
            var lb = sender as Label;

            lb.HeightRequest = lb.Height;
        }

        /// <summary>
        /// Runs on every appearance, so coming back to this page fetches the data again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!publicClassApi.CheckConnect())
            {
                // With no connection only the connectivity popup is pushed and no request is made.
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                // RefreshData is not awaited, so OnAppearing returns while the loading popup and
                // the fetch continue.
                RefreshData();
            }
        }
    }
}
