/*
 * Shows the payees of a compensated claim as one styled card each, stacked in StackMain. The
 * constructor only keeps the request values and sets up layout and the menu. Each time the page
 * appears, OnAppearing either shows a no-connection popup or starts RefreshData. RefreshData posts
 * the stored values to the API, maps each entry of the returned "output" array into a
 * ClaimsMedicalPayeeData, and rebuilds StackMain with one card per entry from CreateBoxData. The
 * card's layout depends on the pay mode: "T" gets the bank-account grid, and any other mode gets
 * the shorter grid.
 */
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimCompensated
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompensationClaimDetail2 : ContentPage
    {
        /// <summary>
        /// Request values from the caller, kept as given and sent unchanged as the POST body on
        /// every refresh.
        /// </summary>
        private string[] _ClmPayNo;
        /// <summary>
        /// No data is loaded here; loading waits for OnAppearing, so the page can be built and
        /// pushed before any network call.
        /// </summary>
        public CompensationClaimDetail2(string[] ClmPayNo)
        {
            //Get Data
            _ClmPayNo = ClmPayNo;
            InitializeComponent();

            // Keeps content inside the iOS safe area so the menu and cards are not drawn under the
            // notch or home indicator.
            On<iOS>().SetUseSafeArea(true);
            // TabMenuModel is replaced by what this call returns, given this page's type name and
            // the page itself.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, this.GetType().Name, this, true, false, false);
            // Must come after InitializeComponent because it sets StackMain, which only exists
            // once the XAML is loaded.
            Responsive(); //ปรับ มือ ถือ - แท็ป เล็ต

        }

        /// <summary>
        /// Only tablets get the wider margin; on phones StackMain keeps whatever margin the XAML
        /// gives it.
        /// </summary>
        private void Responsive()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                StackMain.Margin = new Thickness(30, 20, 30, 20);
            }
        }

        /// <summary>
        /// Runs as async void, started without awaiting from OnAppearing, so errors are handled
        /// inside it. The loading popup is shown first and hidden in finally, whether the call
        /// succeeds, is skipped by a failed check or throws.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                //Call api
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsCompensatedPayee/", _ClmPayNo);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // A JSON boolean true prints as "True" through ToString, so this accepts that
                    // form; any other status leaves the current cards untouched.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // "output" holds JSON that is parsed a second time; an empty value skips
                        // rendering and keeps whatever cards were shown before.
                        if (jsonDoc["output"].ToString() != "")
                        {
                            var resource = JToken.Parse(jsonDoc["output"].ToString());
                            if (resource != null)
                            {
                                // Every field becomes display text, with an empty value replaced
                                // by "-". For example, an empty accountNumber is stored as "-" and
                                // later shows as "(-)".
                                List<ClaimsMedicalPayeeData> lst = new List<ClaimsMedicalPayeeData>();
                                for (int i = 0; i < resource.Count(); i++)
                                {
                                    lst.Add(new ClaimsMedicalPayeeData
                                    {
                                        payeeType = resource[i]["payeeType"].ToString() != "" ? resource[i]["payeeType"].ToString() : "-",
                                        name = resource[i]["name"].ToString() != "" ? resource[i]["name"].ToString() : "-",
                                        payMode = resource[i]["payMode"].ToString() != "" ? resource[i]["payMode"].ToString() : "-",
                                        accountNumber = resource[i]["accountNumber"].ToString() != "" ? resource[i]["accountNumber"].ToString() : "-",
                                        payAmounts = resource[i]["payAmounts"].ToString() != "" ? resource[i]["payAmounts"].ToString() : "-",
                                        payDate = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)resource[i]["payDate"])
                                    });;
                                }

                                //Set Data
                                if(StackMain.Children != null)
                                    StackMain.Children.Clear();
                                // StackMain is cleared just before this, so a refresh on each
                                // appearance replaces the cards rather than appending duplicates.
                                // An empty array leaves the stack empty.
                                foreach (var item in lst)
                                {
                                    StackMain.Children.Add(CreateBoxData(item));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as no response, invalid JSON or an entry missing one of the
                // indexed keys, ends the refresh here and shows the exception message. Cards built
                // before the failure are not added, because building happens before the stack is
                // cleared.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs after the alert is dismissed on error, or right after rendering on success.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Wraps one payee's grid in a rounded, bordered container. Only payMode "T" picks the
        /// account layout; every other value, including the "-" placeholder, gets the other layout.
        /// </summary>
        private GridRadius CreateBoxData(ClaimsMedicalPayeeData Data)
        {
            GridRadius box = new GridRadius()
            {
                //Radius Box
                BorderColor = Color.FromHex("#f5f5f5"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RoundedCornerRadius = 8,
                BorderWidth = 2,
            };


            if (Data.payMode == "T")
            {
                box.Children.Add(CreateGridAccount(Data), 0, 0);
            }
            else
            {
                box.Children.Add(CreateGridOther(Data), 0, 0);
            }

            return box;
        }

        /// <summary>
        /// Builds a five-row, two-column card. Row 0 holds the payee header on a blue band, row 1
        /// the approved amount, row 2 the payment method, row 3 the account number on the right,
        /// and row 4 the payment date. Each BoxView is added before the labels in its row, so it is
        /// drawn behind them as the row background.
        /// </summary>
        private Grid CreateGridAccount(ClaimsMedicalPayeeData Data)
        {
            Grid grid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("#f5f5f5"),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                }
            };

            BoxView row0 = new BoxView() { BackgroundColor = Color.FromHex("#4fc3f7") };
            grid.Children.Add(row0, 0, 0);
            Grid.SetColumnSpan(row0, 2);

            // Codes "H", "A" and "C" each get their own Thai prefix with a trailing space. Any
            // other code, including "-", gets no prefix, so the header shows only the name.
            string name_pay = "";
            switch (Data.payeeType)
            {
                case "H":
                    name_pay = "โรงพยาบาล ";
                    break;
                case "A":
                    name_pay = "ผู้เอาประกัน ";
                    break;
                case "C":
                    name_pay = "ผู้ปกครอง ";
                    break;
            }

            Label labelrow0 = new Label()
            {
                Text = name_pay + Data.name,
                TextColor = Color.White,
                Margin = new Thickness(10),
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            };
            grid.Children.Add(labelrow0, 0, 0);
            Grid.SetColumnSpan(labelrow0, 2);

            grid.Children.Add(new Label
            {
                Text = "เงินอนุมัติจ่าย :",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.WhiteSmoke,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 0, 1);
            // The amount goes through StringToMoneyMinDotTwo, which can receive "-" when the API
            // sent an empty amount.
            grid.Children.Add(new Label
            {
                Text = PublicClassConvert.StringToMoneyMinDotTwo(Data.payAmounts),
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.WhiteSmoke,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 1, 1);

            // Rows 2 and 3 both get white bands, so the method line and the account line below it
            // read as one white block.
            BoxView row2 = new BoxView() { BackgroundColor = Color.White };
            grid.Children.Add(row2, 0, 2);
            Grid.SetColumnSpan(row2, 2);

            BoxView row3 = new BoxView() { BackgroundColor = Color.White };
            grid.Children.Add(row3, 0, 3);
            Grid.SetColumnSpan(row3, 2);

            grid.Children.Add(new Label
            {
                Text = "ชำระโดย :",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 0, 2);
            grid.Children.Add(new Label
            {
                Text = "โอนเข้าบัญชี",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 1, 2);
            // Column 0 of row 3 stays empty, which places the bracketed account number under the
            // method text on the right.
            grid.Children.Add(new Label
            {
                Text = "(" + Data.accountNumber + ")",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 1, 3);


            // The date row gets its own white band, matching the rows above it.
            BoxView row4 = new BoxView() { BackgroundColor = Color.White };
            grid.Children.Add(row4, 0, 4);
            Grid.SetColumnSpan(row4, 2);

            grid.Children.Add(new Label
            {
                Text = "เมื่อวันที่ :",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 0, 4);
            // payDate was formatted during mapping, so it is placed here as is.
            grid.Children.Add(new Label
            {
                Text = Data.payDate,
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 1, 4);

            return grid;
        }

        /// <summary>
        /// Builds the four-row card for non-transfer payments. It has the same header and amount
        /// rows as the account card, but no account-number row, and the method text depends on the
        /// pay mode.
        /// </summary>
        private Grid CreateGridOther(ClaimsMedicalPayeeData Data)
        {
            Grid grid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("#f5f5f5"),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                }
            };

            // The blue band spans both columns, the same as in the account card.
            BoxView row0 = new BoxView() { BackgroundColor = Color.FromHex("#4fc3f7") };
            grid.Children.Add(row0, 0, 0);
            Grid.SetColumnSpan(row0, 2);

            // Uses the same payee-code prefixes as the account card, so both layouts label payees
            // the same way.
            string name_pay = "";
            switch (Data.payeeType)
            {
                case "H":
                    name_pay = "โรงพยาบาล ";
                    break;
                case "A":
                    name_pay = "ผู้เอาประกัน ";
                    break;
                case "C":
                    name_pay = "ผู้ปกครอง ";
                    break;
            }

            Label labelrow0 = new Label()
            {
                Text = name_pay + Data.name,
                TextColor = Color.White,
                Margin = new Thickness(10),
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            };
            grid.Children.Add(labelrow0, 0, 0);
            Grid.SetColumnSpan(labelrow0, 2);

            grid.Children.Add(new Label
            {
                Text = "เงินอนุมัติจ่าย :",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.WhiteSmoke,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 0, 1);
            grid.Children.Add(new Label
            {
                Text = PublicClassConvert.StringToMoneyMinDotTwo(Data.payAmounts),
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.WhiteSmoke,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 1, 1);

            // Despite its name, this band is placed in grid row 2, behind the payment-method
            // labels.
            BoxView row1 = new BoxView() { BackgroundColor = Color.White };
            grid.Children.Add(row1, 0, 2);
            Grid.SetColumnSpan(row1, 2);

            grid.Children.Add(new Label
            {
                Text = "ชำระโดย :",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 0, 2);
            // Only "Q" shows the first label; every other non-"T" mode, including "-", shows the
            // second.
            grid.Children.Add(new Label
            {
                Text = Data.payMode == "Q"? "เช็ค":"ดร๊าฟ",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 1, 2);


            // Despite its name, this band is placed in grid row 3, behind the date labels.
            BoxView row2 = new BoxView() { BackgroundColor = Color.White };
            grid.Children.Add(row2, 0, 3);
            Grid.SetColumnSpan(row2, 2);

            grid.Children.Add(new Label
            {
                Text = "เมื่อวันที่ :",
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 0, 3);
            grid.Children.Add(new Label
            {
                Text = Data.payDate,
                TextColor = Color.FromHex("#666666"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
            }, 1, 3);

            return grid;
        }

        /// <summary>
        /// Runs on every appearance, including a return from a pushed page or popup, so data is
        /// reloaded each time. When offline, only the popup is pushed and any cards already shown
        /// stay as they were.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            //ถ้า ไม่ไม่เชื่อมต่อ อินเตอร์เน็ท ให้ แจ้งเตือน หน้า ป๊อบอัพ
            if (publicClassApi.CheckConnect() == false)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                RefreshData();
            }
        }

        /// <summary>
        /// Holds one payee entry as display-ready strings: empty fields are already "-" and payDate
        /// is already formatted, so the grid builders do no further fallback handling.
        /// </summary>
        class ClaimsMedicalPayeeData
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
