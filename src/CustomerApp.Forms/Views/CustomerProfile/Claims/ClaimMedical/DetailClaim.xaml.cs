/*
 * Shows the details of one medical claim, looked up by its claim document number, as one or more
 * cards in the page's MainStack. Each time the page appears it checks the connection and then
 * calls RefreshData, or shows the no-internet popup instead. RefreshData posts the encrypted claim
 * number to the claims service, maps each returned record into a DetailClaimModel with "-" for
 * empty fields, clears MainStack, and adds one card per record built by CreateDesignGridRadius. A
 * card's buttons open DetailPerClaim, or a popup listing the record's document requests.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailClaim : ContentPage
    {
        /// <summary>
        /// Claim document number given to the constructor; RefreshData reads it on every reload.
        /// </summary>
        string _clmDocNo;
        /// <summary>
        /// OnPlatform&lt;string&gt; converts implicitly to the string for the running platform, so
        /// this holds the font family name used for the icon glyph.
        /// </summary>
        string fontFontAwesomeSolid = (Application.Current.Resources["FontAwesomeSolid"] as OnPlatform<string>);
        /// <summary>
        /// Static, so one flag is shared by every DetailClaim instance; it blocks a second tap from
        /// pushing another DetailPerClaim while a push is still being awaited.
        /// </summary>
        private static bool FlagClick = true;
        /// <summary>
        /// Only stores the claim number and sets up the page; no data is loaded here, because
        /// OnAppearing starts the first load.
        /// </summary>
        public DetailClaim(string clmDocNo)
        {
            this._clmDocNo = clmDocNo;
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            //Menubutton
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "DetailClaim", this, true, false, false);
            // Hides the menu that SetResposiveMainMenu has just configured for this page.
            TabMenuModel.Showmenu = false;
        }

        /// <summary>
        /// Loads and renders the claim records; async void, so callers cannot await it and
        /// exceptions never leave the method.
        /// </summary>
        private async void RefreshData()
        {
            // Any exception in parsing or mapping lands in the catch below, so a malformed
            // response ends in an alert rather than a crash.
            try
            {
                // The loading popup is always closed in the finally block, whether the load
                // succeeds or fails.
                await PopupExtension.ShowLoading();
                // The claim number is encrypted before it is sent, then wrapped in the service's
                // parameter envelope.
                BaseParameters<string> paramClaimNo = new BaseParameters<string>(publicClassApi.EncryptQueryString(_clmDocNo));
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsMedicalByPolicy/", paramClaimNo);
                // JObject.Parse throws on text that is not a JSON object; that exception goes to
                // the catch and its message is shown to the user.
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // A JSON boolean true renders as "True" through ToString, which is what this
                    // compares against; any other status, or an empty output, leaves the current
                    // cards untouched.
                    if (jsonDoc["status"].ToString() == "True" && jsonDoc["output"].ToString() != "")
                    {
                        // Re-parsing the output's text accepts output sent either as an embedded
                        // JSON string or as an array token.
                        JToken resource = JToken.Parse(jsonDoc["output"].ToString());
                        if (resource != null)
                        {
                            List<DetailClaimModel> DataDetailModel = new List<DetailClaimModel>();
                            // Each element is read by index, so output is expected to be an array
                            // of claim objects; a missing field makes its ToString call throw, and
                            // the load stops with an alert.
                            for (int i = 0; i < resource.Count(); i++)
                            {
                                // Each text field becomes "-" when empty, so the card never shows
                                // a blank value.
                                var temp = new DetailClaimModel
                                {
                                    clmDocNo = resource[i]["clmDocNo"].ToString() != "" ? resource[i]["clmDocNo"].ToString() : "-",
                                    policyNumber = resource[i]["policyNumber"].ToString() != "" ? resource[i]["policyNumber"].ToString() : "-",
                                    certNumber = resource[i]["certNumber"].ToString() != "" ? resource[i]["certNumber"].ToString() : "-",
                                    recieptAmounts = resource[i]["recieptAmounts"].ToString() != "" ? $"{PublicClassConvert.StringToMoneyMinDotTwo(resource[i]["recieptAmounts"].ToString())} บาท" : "-",
                                    payAmounts = resource[i]["payAmounts"].ToString() != "" ? $"{PublicClassConvert.StringToMoneyMinDotTwo(resource[i]["payAmounts"].ToString())} บาท" : "-",
                                    isPolicyDetails = resource[i]["isPolicyDetails"].ToString() != "" ? resource[i]["isPolicyDetails"].ToString() : "-",
                                    stepDetail = resource[i]["stepDetail"].ToString() != "" ? resource[i]["stepDetail"].ToString() : "-",
                                };

                                // The explicit JToken to DateTime? conversion yields null for a
                                // missing or null date; the two timestamps use the AndTime
                                // converter and the next two use the date-only one.
                                temp.stepDetailDate = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)resource[i]["stepDetailDate"]);
                                temp.clmDocDate = PublicClassConvert.ConvertDateNumThaiYearAndTime((DateTime?)resource[i]["clmDocDate"]);
                                temp.claimDate = PublicClassConvert.ConvertDateNumThaiYear((DateTime?)resource[i]["claimDate"]);
                                temp.hqRcvDate = PublicClassConvert.ConvertDateNumThaiYear((DateTime?)resource[i]["hqRcvDate"]);

                                // A missing documentRequest gives null here, and the card then has
                                // no document icon; a value that is not an array makes the cast
                                // throw.
                                JArray JA_DocumentRequests = (JArray)resource[i]["documentRequest"];
                                if (JA_DocumentRequests != null && JA_DocumentRequests.Any())
                                {
                                    // The array is turned back into text and deserialized into
                                    // typed models, which the popup opened from the card's icon
                                    // receives.
                                    var DocumentRequests = JsonConvert.DeserializeObject<DetailClaim_DocumentRequestModel[]>(JA_DocumentRequests.ToString());
                                    if (DocumentRequests != null && DocumentRequests.Any())
                                    {
                                        temp.documentRequest = DocumentRequests.ToArray();
                                    }
                                }
                                // The model list is fully built before any view is touched, so a
                                // failure partway through leaves the previous cards on screen.
                                DataDetailModel.Add(temp);
                            }

                            // The old cards are cleared first because OnAppearing reloads every
                            // time the page returns into view; without this the cards would pile
                            // up.
                            if (MainStack.Children != null)
                                MainStack.Children.Clear();

                            // One card per record, in the order the service returned them.
                            foreach (DetailClaimModel Data in DataDetailModel)
                            {
                                MainStack.Children.Add(CreateDesignGridRadius(Data));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The alert shows the raw exception message under a Thai title.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs after both success and failure.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Runs on every appearance, including a return from DetailPerClaim or from the document
        /// popup, so the data is fetched again each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // With no connection, only the internet popup is shown and the existing cards stay as
            // they were.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                // Not awaited: OnAppearing returns while the request is still running.
                RefreshData();
            }
        }

        /// <summary>
        /// Builds one claim card as a nine-row, two-column grid inside a rounded container. Rows: 0
        /// header, 1 receipt amount, 2 approved amount, 3 optional detail button, 4 status, 5 to 8
        /// dates. Later code sets column spans by child index, so the order of Children.Add calls
        /// here must not change.
        /// </summary>
        private GridRadius CreateDesignGridRadius(DetailClaimModel Data)
        {
            // Outer rounded container; the grid below is its only child.
            GridRadius dtlcont = new GridRadius
            {
                BorderColor = Color.WhiteSmoke,
                BorderWidth = 2,
                BackgroundColor = Color.FromHex("#E8E8E8"),
                RoundedCornerRadius = 8
            };
            // The grid itself; its fixed row and column layout is listed below.
            Grid MainGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.WhiteSmoke,
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = {
                            new ColumnDefinition
                            {
                                // Two equal star columns: labels sit in column 0 and values in
                                // column 1, each half the card's width.
                                Width = new GridLength(
                                    1,
                                    GridUnitType.Star)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(
                                    1,
                                    GridUnitType.Star)
                            }
                        },
                RowDefinitions = {             new RowDefinition
                            {
                                // All nine rows are Auto, so each row is as tall as its content.
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(
                                1,
                                GridUnitType.Auto)
                            },
                        }
            };
            // The grid goes into the rounded container, which is the value returned.
            dtlcont.Children.Add(MainGrid);
            // Children[0], the header background in column 0 only.
            MainGrid.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#4fc3f7") }, 0, 0);
            // Children[1], a second header background that the next line spans across both
            // columns.
            MainGrid.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#4fc3f7"), Margin = new Thickness(0, 0, 0, 0) }, 0, 0);
            Grid.SetColumnSpan(MainGrid.Children[1], 2);

            // Horizontal stack so the policy number and the claim number sit side by side on the
            // header.
            StackLayout stockheader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(0, 0, 0, 0)
            };
            // Becomes Children[2], which is why the span below uses index 2.
            MainGrid.Children.Add(stockheader, 0, 0);
            Grid.SetColumnSpan(MainGrid.Children[2], 2);
            // Suffix appended to the policy number; it holds "/certNumber" only when the cert
            // number parses to a positive integer.
            string policyNumberNotZero = "";
            // A cert number of "-" or other non-numeric text makes Convert.ToInt32 throw a
            // FormatException, and the catch leaves the suffix empty.
            try
            {
                // Example: certNumber "5" gives 5, so the suffix is "/5"; "0" gives 0, so no
                // suffix is added.
                int convertToInt = Convert.ToInt32(Data.certNumber);
                policyNumberNotZero = convertToInt > 0 ? $"/{Data.certNumber}" : "";
            }
            catch
            {
                policyNumberNotZero = "";
            }
            // The header title: the policy number followed by the optional cert suffix.
            Label label_title = new Label
            {
                Text = $"กรมธรรม์เลขที่ {Data.policyNumber}{policyNumberNotZero}",
                TextColor = Color.White,
                Margin = new Thickness(5, 0, 5, 0),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalTextAlignment = TextAlignment.Center
            };
            // Claim number label shown next to the title in the header.
            Label numberClaim = new Label
            {
                Text = $"เรียกร้องเคลมเลขที่ {Data.clmDocNo}",
                TextColor = Color.White,
                Margin = new Thickness(5, 0, 5, 0),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalTextAlignment = TextAlignment.Center
            };
            // Title first, claim number second.
            stockheader.Children.Add(label_title);
            stockheader.Children.Add(numberClaim);

            // Children[3]: a background box added before the row's two labels so that it is drawn
            // behind them, then spanned across both columns.
            MainGrid.Children.Add(new BoxView { BackgroundColor = Color.WhiteSmoke, Margin = new Thickness(0, 0, 0, 0) }, 0, 1);
            Grid.SetColumnSpan(MainGrid.Children[3], 2);
            // Receipt-amount caption, Children[4].
            MainGrid.Children.Add(new Label
            {
                Text = "เงินตามใบเสร็จ : ",
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 1);
            // Receipt amount, already formatted as money with a baht suffix, or "-".
            MainGrid.Children.Add(new Label
            {
                Text = $"{Data.recieptAmounts}",
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            }, 1, 1);
            // Children[6], the background for row 2, which the next line spans.
            MainGrid.Children.Add(new BoxView { BackgroundColor = Color.White, Margin = new Thickness(0, 0, 0, 0) }, 0, 2);
            Grid.SetColumnSpan(MainGrid.Children[6], 2);
            // Approved-amount caption, Children[7].
            MainGrid.Children.Add(new Label
            {
                Text = "เงินอนุมัติจ่าย : ",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 2);
            // Approved amount, Children[8], formatted the same way as the receipt amount.
            MainGrid.Children.Add(new Label
            {
                Text = $"{Data.payAmounts}",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            }, 1, 2);
            // Children[9], the background for row 3; it is added even when no detail button
            // follows.
            MainGrid.Children.Add(new BoxView { BackgroundColor = Color.White, Margin = new Thickness(0, 0, 0, 0) }, 0, 3);
            Grid.SetColumnSpan(MainGrid.Children[9], 2);
            // isPolicyDetails holds the text form of the service value, so only "True" shows the
            // button; "-" or "False" skips it.
            if (Data.isPolicyDetails == "True")
            {
                // Rounded, tappable container acting as the "details by additional contract"
                // button.
                GridRadius isPolicyTouch = new GridRadius
                {
                    BorderColor = Color.FromHex("#c9eefb"),
                    BorderWidth = 2,
                    BackgroundColor = Color.Transparent,
                    RoundedCornerRadius = 12,
                    Margin = new Thickness(40, 10, 40, 10)
                };
                // Light-blue stack that fills the button and holds its two caption lines.
                StackLayout stockin = new StackLayout
                {
                    BackgroundColor = Color.FromHex("#c9eefb"),
                    Padding = new Thickness(0, 4),
                };
                // Stack goes inside the rounded button.
                isPolicyTouch.Children.Add(stockin);
                // First caption line of the button.
                Label label_titleIsPloicy = new Label
                {
                    Text = "รายละเอียด",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#0057a8"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                // Added before the second line so the two read top to bottom.
                stockin.Children.Add(label_titleIsPloicy);
                // Second caption line of the button.
                Label label_titleIsPloicy2 = new Label
                {
                    Text = "แยกตามสัญญาเพิ่มเติม",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#0057a8"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                // Completes the button's caption.
                stockin.Children.Add(label_titleIsPloicy2);

                // A tap opens DetailPerClaim with this card's whole model.
                isPolicyTouch.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        // FlagClick is false while a push is in progress, so repeated taps do
                        // nothing until it completes.
                        if (FlagClick)
                        {
                            FlagClick = false;

                            await Navigation.PushAsync(new DetailPerClaim(Data), false);

                            // Set back only after PushAsync has completed, so the next tap on any
                            // DetailClaim page works again.
                            FlagClick = true;
                        }
                    })
                });

                // On tablets the button gets wider side margins, and the page's MainStack margin
                // is also changed from inside this card builder.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    isPolicyTouch.Margin = new Thickness(190, 30, 190, 30);
                    MainStack.Margin = new Thickness(25, 20, 25, 20);
                }
                // Placed in row 3 over the background box.
                MainGrid.Children.Add(isPolicyTouch, 0, 3);
                // Index 10 is this button because it is the eleventh child added; when
                // isPolicyDetails is not "True" the button, and this span, are skipped.
                Grid.SetColumnSpan(MainGrid.Children[10], 2);
            }
            // Status caption in row 4, column 0; it is not spanned, so index-based spans are not
            // needed from here on.
            MainGrid.Children.Add(new Label
            {
                Text = "สถานะเคลม : ",
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 4);

            // Inner grid for the status value: a star column for the text and a fixed 40-unit
            // column for the document icon.
            Grid gridIcon = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = {
                            new ColumnDefinition
                            {
                                Width = new GridLength(
                                                1,
                                                GridUnitType.Star)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(40, GridUnitType.Absolute)
                            }
                        }
            };

            // Status text, aligned to the end so it sits next to the icon.
            Label lblStepDetail = new Label
            {
                Text = $"{Data.stepDetail}",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(0, 10, 0, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            // Status text in the first column of the inner grid.
            gridIcon.Children.Add(lblStepDetail, 0, 0);

            // The icon is shown only when the record has at least one document request.
            if (Data.documentRequest != null && Data.documentRequest.Any())
            {
                // A FontAwesome glyph in the font family read from resources at construction.
                Label Btn_Icon = new Label
                {
                    Text = "\uF06E",
                    TextColor = Color.FromHex("#0057a8"),
                    FontFamily = fontFontAwesomeSolid,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Transparent, shadowless frame with no padding, so only the glyph is visible
                // while the frame is the tap target.
                Frame frameIcon = new Frame
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HasShadow = false,
                    Content = Btn_Icon
                };
                // Tapping the icon opens the document-request popup; this tap has no FlagClick
                // guard.
                frameIcon.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        // Passes the deserialized requests of this card's record.
                        await Navigation.PushPopupAsync(new PopUpDocumentRequest(Data.documentRequest));
                    })
                });
                // Icon in the fixed-width second column.
                gridIcon.Children.Add(frameIcon, 1, 0);
            }
            else
            {
                gridIcon.Children.Add(lblStepDetail, 0, 0);
                // Without an icon, the status text spans both inner columns and uses the full
                // width.
                Grid.SetColumnSpan(gridIcon.Children[0], 2);
            }
            // The status value sits in row 4, column 1, next to its caption.
            MainGrid.Children.Add(gridIcon, 1, 4);
            // Rows 5 to 8 each pair a black caption in column 0 with a blue value in column 1;
            // this row shows stepDetailDate.
            MainGrid.Children.Add(new Label
            {
                Text = "วันที่พิจารณาเสร็จ : ",
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 5);
            // Date and time of the latest claim step, or whatever the converter returned for a
            // missing date.
            MainGrid.Children.Add(new Label
            {
                Text = $"{Data.stepDetailDate}",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            }, 1, 5);

            // Row 6 caption, paired with clmDocDate.
            MainGrid.Children.Add(new Label
            {
                Text = "วันที่เรียกร้อง : ",
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 6);
            // clmDocDate, formatted with the same converter as stepDetailDate.
            MainGrid.Children.Add(new Label
            {
                Text = $"{Data.clmDocDate}",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            }, 1, 6);

            // Row 7 caption, paired with claimDate.
            MainGrid.Children.Add(new Label
            {
                Text = "วันที่เกิดเหตุ : ",
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 7);
            // claimDate, formatted with the date-only converter.
            MainGrid.Children.Add(new Label
            {
                Text = $"{Data.claimDate}",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            }, 1, 7);

            // Row 8 caption, paired with hqRcvDate.
            MainGrid.Children.Add(new Label
            {
                Text = "วันที่บริษัทได้รับเรื่อง : ",
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 8);
            // hqRcvDate, formatted with the date-only converter; it is the last row of the card.
            MainGrid.Children.Add(new Label
            {
                Text = $"{Data.hqRcvDate}",
                TextColor = Color.FromHex("#0057a8"),
                Margin = new Thickness(10, 10, 10, 10),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            }, 1, 8);

            // The caller adds this container to MainStack.
            return dtlcont;
        }
    }
}
