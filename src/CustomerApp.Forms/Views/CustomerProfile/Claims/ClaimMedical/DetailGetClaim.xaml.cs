/*
 * Shows the payees paid on a medical claim, built from a JSON service response for the
 * claim-payment numbers handed to the page. Each time the page appears, OnAppearing checks
 * connectivity and then RefreshData posts those numbers, maps each returned payee into a
 * ClaimsMedicalPayeeData record and rebuilds StackMain with one card per payee. CreateBoxData
 * picks the card layout from the pay mode. Transfers get a five-row grid that includes the account
 * number, and every other mode gets a four-row grid. The stored payment numbers are the only state
 * kept between loads.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailGetClaim : ContentPage
    {
        /// <summary>
        /// Payment numbers passed to the constructor and sent unchanged as the request body on
        /// every refresh.
        /// </summary>
        string[] _ClmPayNo;
        public DetailGetClaim(string[] ClmPayNo)
        {
            _ClmPayNo = ClmPayNo;
            // InitializeComponent must run first, because the menu setup and Responsive below
            // reach XAML-named elements such as StackMain.
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "SumClaim", this, true, false, false);
            Responsive();
        }

        /// <summary>
        /// Declared async void so OnAppearing can fire it without awaiting. Its exceptions are
        /// caught here, and the loading popup is hidden in the finally block whether or not the
        /// request succeeds.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                string jsonDocs = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(CustomerApp.PublicClass.publicClassApi.UrlApiHappyService, "lornevia/ClaimsMedicalPayee/", _ClmPayNo);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // The response holds a status flag and an output field that is itself a JSON
                    // string. A boolean true token renders as "True" here. If the status is false
                    // or the output is empty, nothing is rebuilt and any cards from an earlier
                    // load stay on screen.
                    if (jsonDoc["status"].ToString() == "True" && jsonDoc["output"].ToString() != "")
                    {
                        // The inner string is parsed again and then indexed by position, so output
                        // is treated as an array of payee objects.
                        var resource = JToken.Parse(jsonDoc["output"].ToString());
                        if (resource != null)
                        {
                            List<ClaimsMedicalPayeeData> lst = new List<ClaimsMedicalPayeeData>();
                            for (var i = 0; i < resource.Count(); i++)
                            {
                                ClaimsMedicalPayeeData dt = new ClaimsMedicalPayeeData();
                                // An empty field becomes "-" so the cards never show a blank
                                // value. A key missing from a payee object makes ToString throw,
                                // which ends in the alert below with no cards rebuilt.
                                dt.payeeType = resource[i]["payeeType"].ToString() != "" ? resource[i]["payeeType"].ToString() : "-";
                                dt.name = resource[i]["name"].ToString() != "" ? resource[i]["name"].ToString() : "-";
                                dt.payMode = resource[i]["payMode"].ToString() != "" ? resource[i]["payMode"].ToString() : "-";
                                dt.accountNumber = resource[i]["accountNumber"].ToString() != "" ? resource[i]["accountNumber"].ToString() : "-";
                                dt.payAmounts = resource[i]["payAmounts"].ToString() != "" ? resource[i]["payAmounts"].ToString() : "-";
                                // The explicit DateTime? cast turns a JSON null into null instead
                                // of throwing, and the converter receives that nullable value.
                                dt.payDate = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)resource[i]["payDate"]);
                                lst.Add(dt);
                            }

                            // The stack is cleared before it is refilled, so reappearing on the
                            // page replaces the cards rather than appending duplicates.
                            if (StackMain.Children != null)
                                StackMain.Children.Clear();
                            foreach (var item in lst)
                            {
                                StackMain.Children.Add(CreateBoxData(item));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from the network, parsing or a missing field, is shown to
                // the user with the exception message and is not rethrown.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Wraps the inner grid in a rounded bordered container. Only payMode "T" selects the
        /// account layout. Every other value, including the "-" placeholder, gets the cheque/draft
        /// layout.
        /// </summary>
        private Controls.GridRadius CreateBoxData(ClaimsMedicalPayeeData Data)
        {
            var grdMain = new Controls.GridRadius { BorderColor = Color.FromHex("#f5f5f5"), BorderWidth = 2, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, RoundedCornerRadius = 8 };
            if (Data.payMode == "T")
            {
                grdMain.Children.Add(CreateGridAccount(Data));
            }
            else
            {
                grdMain.Children.Add(CreateGridOther(Data));
            }
            return grdMain;
        }

        /// <summary>
        /// Builds the transfer card on five equal-height rows and two equal columns. Row 0 holds
        /// the payee header, row 1 the approved amount, row 2 the payment method, row 3 the account
        /// number in the right column, and row 4 the pay date.
        /// </summary>
        private Grid CreateGridAccount(ClaimsMedicalPayeeData Data)
        {
            var grdClaim = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.FromHex("#f5f5f5") };
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grdClaim.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The header background is added before the name label so the label draws on top of
            // it. Children added later render above earlier ones in the same cell.
            var boxview01 = new BoxView { BackgroundColor = Color.FromHex("#4fc3f7") };
            grdClaim.Children.Add(boxview01, 0, 0);
            Grid.SetColumnSpan(boxview01, 2);

            var textpayee = "";
            // The payee code chooses a prefix for the name. Codes other than "H", "A" and "C"
            // leave the prefix empty, so only the bare name shows.
            switch (Data.payeeType)
            {
                case "H": textpayee = "โรงพยาบาล "; break;
                case "A": textpayee = "ผู้เอาประกัน "; break;
                case "C": textpayee = "ผู้ปกครอง "; break;
            }

            var name = new Label { Text = textpayee + Data.name, TextColor = Color.White, Margin = new Thickness(10), VerticalTextAlignment = TextAlignment.Center, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(name, 0, 0);
            Grid.SetColumnSpan(name, 2);

            var label1 = new Label { Text = "เงินอนุมัติจ่าย :", TextColor = Color.FromHex("#0057a8"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, BackgroundColor = Color.WhiteSmoke, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label1, 0, 1);

            // The amount string is formatted for display by the shared converter. Both columns of
            // this row use a WhiteSmoke background to set the amount apart from the white rows
            // below.
            var label12 = new Label { Text = PublicClassConvert.StringToMoneyMinDotTwo(Data.payAmounts), TextColor = Color.FromHex("#0057a8"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, BackgroundColor = Color.WhiteSmoke, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label12, 1, 1);

            // White spacer boxes span both columns of rows 2 and 3 to paint the full row behind
            // the left and right labels.
            var boxview02 = new BoxView { BackgroundColor = Color.White };
            grdClaim.Children.Add(boxview02, 0, 2);
            Grid.SetColumnSpan(boxview02, 2);

            var box02 = new BoxView { BackgroundColor = Color.White };
            grdClaim.Children.Add(box02, 0, 3);
            Grid.SetColumnSpan(box02, 2);

            var label4 = new Label { Text = "ชำระโดย :", TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label4, 0, 2);

            var txt = new Label { Text = "โอนเข้าบัญชี", TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(txt, 1, 2);

            // The account number sits alone in the right column of row 3, wrapped in parentheses.
            // An empty number that was replaced earlier shows as "(-)".
            var lblaccount1 = new Label { Text = "(" + Data.accountNumber + ")", TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(lblaccount1, 1, 3);

            var boxview1 = new BoxView { BackgroundColor = Color.White };
            grdClaim.Children.Add(boxview1, 0, 4);
            Grid.SetColumnSpan(boxview1, 2);

            var label2 = new Label { Text = "เมื่อวันที่ :", TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label2, 0, 4);

            // payDate is already a formatted string from RefreshData, so it is shown as is.
            var lbl2 = new Label { Text = Data.payDate, TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(lbl2, 1, 4);

            return grdClaim;
        }

        /// <summary>
        /// Same card as the transfer layout minus the account row, so four rows remain. The date
        /// moves up to row 3.
        /// </summary>
        private Grid CreateGridOther(ClaimsMedicalPayeeData Data)
        {
            var grdClaim = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.FromHex("#f5f5f5") };
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdClaim.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grdClaim.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var boxview01 = new BoxView { BackgroundColor = Color.FromHex("#4fc3f7") };
            grdClaim.Children.Add(boxview01, 0, 0);
            Grid.SetColumnSpan(boxview01, 2);

            var textpayee = "";
            switch (Data.payeeType)
            {
                case "H": textpayee = "โรงพยาบาล "; break;
                case "A": textpayee = "ผู้เอาประกัน "; break;
                case "C": textpayee = "ผู้ปกครอง "; break;
            }

            var name = new Label { Text = textpayee + Data.name, TextColor = Color.White, Margin = new Thickness(10), VerticalTextAlignment = TextAlignment.Center, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(name, 0, 0);
            Grid.SetColumnSpan(name, 2);

            var label1 = new Label { Text = "เงินอนุมัติจ่าย :", TextColor = Color.FromHex("#0057a8"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, BackgroundColor = Color.WhiteSmoke, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label1, 0, 1);

            var label12 = new Label { Text = PublicClassConvert.StringToMoneyMinDotTwo(Data.payAmounts), TextColor = Color.FromHex("#0057a8"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, BackgroundColor = Color.WhiteSmoke, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label12, 1, 1);

            var box01 = new BoxView { BackgroundColor = Color.White };
            grdClaim.Children.Add(box01, 0, 2);
            Grid.SetColumnSpan(box01, 2);

            var label4 = new Label { Text = "ชำระโดย :", TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label4, 0, 2);

            // Only "Q" shows the cheque wording. Any other non-transfer mode, including "-", shows
            // the draft wording.
            var txt = new Label { Text = Data.payMode == "Q" ? "เช็ค" : "ดร๊าฟ", TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(txt, 1, 2);

            var boxview1 = new BoxView { BackgroundColor = Color.White };
            grdClaim.Children.Add(boxview1, 0, 3);
            Grid.SetColumnSpan(boxview1, 2);

            var label2 = new Label { Text = "เมื่อวันที่ :", TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(label2, 0, 3);

            var lbl2 = new Label { Text = Data.payDate, TextColor = Color.FromHex("#666666"), Margin = new Thickness(10), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, Style = (Style)Application.Current.Resources["labelHeaderStyle"] };
            grdClaim.Children.Add(lbl2, 1, 3);

            return grdClaim;
        }

        /// <summary>
        /// Widens the margins around the card stack on tablets only. Other idioms keep whatever
        /// margin the XAML sets.
        /// </summary>
        private void Responsive()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                StackMain.Margin = new Thickness(25, 20, 25, 20);
            }
        }

        /// <summary>
        /// Runs on every appearance, so returning to the page reloads the data. When offline, a
        /// popup is pushed and no request is made. RefreshData is not awaited, so this method
        /// returns before the cards are built.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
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
        /// A display-ready record for one payee. Every field is a string, with empty values already
        /// replaced by "-" and the date already formatted, so the card builders do no further
        /// conversion except the amount.
        /// </summary>
        private class ClaimsMedicalPayeeData
        {
            public string payeeType { get; set; }
            public string name { get; set; }
            public string payMode { get; set; }
            public string accountNumber { get; set; }
            public string payAmounts { get; set; }
            public string payDate { get; set; }

        }
    }
}
