/*
 * Shows the electronic receipts for one policy, grouped by year. The policy constructor fills the
 * header labels, then GetReceiptYear loads the available years into the picker and selects the
 * last one. That selection fires DocTypeList_SelectedIndexChanged, which stores the year and calls
 * RefreshData to rebuild the list with one collapsible card per receipt from CreateDesignStack.
 * Each card can open a history view or start DownloadClick, which hands the file bytes to the
 * platform downloader; the downloader's progress and completion events drive LoadProgerss.
 * FlagClick is shared by every card's tap handlers, so only one navigation or download runs at a
 * time.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EreceiptContractDetail : ContentPage
    {
        /// <summary>
        /// Policy model given to the second constructor; its POLICY_ID is encrypted into both the
        /// year request and the receipt-list request. The parameterless constructor leaves it null
        /// and never starts a fetch.
        /// </summary>
        private ELECTRONIC_DOCUMENT_MODEL _policyData;
        /// <summary>
        /// Shared by the history and download tap handlers on every card. It is cleared while one
        /// awaited action runs, so taps on any card are ignored until that action returns.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Null until the first RefreshData, which replaces it with a new list before any card is
        /// built. CreateDesignStack appends each card, whose ClassId holds its 1-based position.
        /// </summary>
        private List<StackLayout> ListStackLayoutClick;
        /// <summary>
        /// Text of the picker's selected year, sent encrypted as the year parameter by RefreshData;
        /// empty until the first selection.
        /// </summary>
        private string receiptyear = "";
        /// <summary>
        /// Sets up only the safe area and the menu: no policy labels, no picker handler and no data
        /// request.
        /// </summary>
        public EreceiptContractDetail()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // The menu helper gets the page key and this page, and its return value replaces
            // TabMenuModel.
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ElectronicContractDetail", this);
        }

        public EreceiptContractDetail(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            InitializeComponent();
            _policyData = new ELECTRONIC_DOCUMENT_MODEL();
            _policyData = policyData;
            lbPolicyTitle.Text = _policyData.TITLE;

            lbPolicyId.Text = "กรมธรรม์เลขที่ " + _policyData.POLICY;
            // StringToMoney formats the raw amount text, and the currency unit is appended after
            // it.
            lbInfsumm.Text = CustomerApp.PublicClass.PublicClassConvert.StringToMoney(_policyData.INFSUMM) + " บาท";
            lbTPremium.Text = CustomerApp.PublicClass.PublicClassConvert.StringToMoney(_policyData.T_PREMIUM) + " บาท";
            // Joins the two fields with a slash; for example, POL_YR "3" and POL_LT "2" display as
            // "3/2".
            lbPolLT.Text = _policyData.POL_YR + "/" + _policyData.POL_LT;
            // Keeps only the text before the first space, dropping any time part; a value with no
            // space is shown whole. ISU_DT must not be null here, because this runs in the
            // constructor outside any try.
            LbStartProtectionDate.Text = _policyData.ISU_DT.Split(' ')[0];
            lbDescription.Text = _policyData.DESCRIPTION;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ElectronicContractDetail", this);
            // Subscribed before GetReceiptYear, so the SelectedIndex it sets raises this handler
            // and loads the receipts for that year.
            docTypeList.SelectedIndexChanged += DocTypeList_SelectedIndexChanged;
            // On iOS only, an auto-width second column is added to GDCon2 with an arrow image in
            // column 1, row 0, beside the picker, and the picker gets a margin.
            if (Device.RuntimePlatform == Device.iOS)
            {
                docTypeList.Margin = new Thickness(10, 10);
                GDCon2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                Xamarin.Forms.Image b = new Xamarin.Forms.Image
                {
                    HeightRequest = 30,
                    WidthRequest = 30,
                    Source = "arrow"
                };
                GDCon2.Children.Add(b, 1, 0);
            }
            // Async void, so the constructor returns before the years arrive; GetReceiptYear
            // catches its own exceptions and reports them in an alert.
            GetReceiptYear();
        }

        /// <summary>
        /// Fills the picker with the years returned by the service. The response must be a JSON
        /// object with "status", "output" and, on failure, "textError".
        /// </summary>
        private async void GetReceiptYear()
        {
            try
            {
                var paramRequest = new
                {
                    userid = CustomerApp.PublicClass.UserId.MyProperty,
                    policyId = publicClassApi.EncryptQueryString(_policyData.POLICY_ID)
                };

                // The helper returns the response body as text, which is parsed as a JSON object.
                string jsonDocs = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetElectronicReceiptYear/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // A JSON boolean true gives "True" from ToString. If the "status" key is
                    // missing, ToString on the null token throws, and the catch shows the
                    // exception message.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // Output text that is empty or only whitespace is treated as an error and
                        // reported with the server's textError.
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            List<EDOCUMENT_RECEIPT_YEAR_MODEL> listDoc = new List<EDOCUMENT_RECEIPT_YEAR_MODEL>();
                            listDoc = JsonConvert.DeserializeObject<List<EDOCUMENT_RECEIPT_YEAR_MODEL>>(jsonDoc["output"].ToString());
                            if (listDoc.Count > 0)
                            {
                                foreach (var datas in listDoc)
                                {
                                    // Years are added in the order the server sends them, so their
                                    // picker indexes follow that order.
                                    docTypeList.Items.Add(datas.YEAR);
                                }
                                // Selects the last year; for example, three years gives index 2.
                                // This raises SelectedIndexChanged and starts RefreshData. An
                                // empty list selects nothing, so no receipts are loaded.
                                docTypeList.SelectedIndex = listDoc.Count - 1;
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, parsing and missing-key exceptions all end here as a single alert with
                // the exception message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
        }

        /// <summary>
        /// Runs on the automatic selection from GetReceiptYear and on each user choice. It sets
        /// card visibility, records the year and reloads the list.
        /// </summary>
        private void DocTypeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var dropdata = (Picker)sender;
            // Null on the first, automatic selection, so the visibility loop is skipped before any
            // cards exist.
            if (ListStackLayoutClick != null)
            {
                foreach (var stackclick in ListStackLayoutClick)
                {
                    // Index 0 makes every current card visible; the other two branches both hide
                    // the card. For example, cards "1" and "2" with index 1: card 1 matches the
                    // ClassId branch and card 2 falls to the else, so both are hidden. int.Parse
                    // relies on ClassId being the number set by CreateDesignStack.
                    if (dropdata.SelectedIndex == 0)
                    {
                        stackclick.IsVisible = true;
                    }
                    else if (dropdata.SelectedIndex == int.Parse(stackclick.ClassId))
                    {
                        stackclick.IsVisible = false;
                    }
                    else
                    {
                        stackclick.IsVisible = false;
                    }
                }
            }

            receiptyear = dropdata.SelectedItem.ToString();
            // Closes the picker so the list can reload in view.
            docTypeList.Unfocus();
            // Not awaited; RefreshData shows its own loading popup and clears and rebuilds
            // stackMain.
            RefreshData();
        }

        /// <summary>
        /// Reloads the receipt cards for receiptyear. The loading popup is hidden in finally on
        /// every path, including exceptions and the page pop.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Old cards and the card list are reset before the request, so a failed or empty
                // response leaves the list empty.
                stackMain.Children.Clear();
                ListStackLayoutClick = new List<StackLayout>();
                var paramRequest = new
                {
                    userid = CustomerApp.PublicClass.UserId.MyProperty,
                    policyId = publicClassApi.EncryptQueryString(_policyData.POLICY_ID),
                    documentcode = publicClassApi.EncryptQueryString("0"),
                    year = publicClassApi.EncryptQueryString(receiptyear)
                };

                string jsonDocs = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetEreceiptDocumentList/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // Output is treated as a receipt list only when its text contains both
                            // field names; it is then deserialized into list models.
                            if (jsonDoc["output"].ToString().Contains("POLICY_ID") && jsonDoc["output"].ToString().Contains("DESCRIPTION"))
                            {
                                List<ELECTRONIC_DOCUMENT_LIST_MODEL> listDoc = new List<ELECTRONIC_DOCUMENT_LIST_MODEL>();
                                listDoc = JsonConvert.DeserializeObject<List<ELECTRONIC_DOCUMENT_LIST_MODEL>>(jsonDoc["output"].ToString());
                                if (listDoc.Count > 0)
                                {
                                    // Numbering starts at 1, so card ClassIds run 1..n;
                                    // SelectedIndexChanged parses these and compares them with the
                                    // picker index.
                                    int i = 1;
                                    foreach (var datas in listDoc)
                                    {
                                        stackMain.Children.Add(CreateDesignStack(datas, i));
                                        i++;
                                    }
                                }
                            }
                            else if (jsonDoc["output"].ToString().Contains("[]"))
                            {
                            }
                            else
                            {
                                // Any other output shows a generic retry alert, then pops this
                                // page without animation.
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                await this.Navigation.PopAsync(false);
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one receipt card. The header row holds the title and an arrow. A hidden four-row
        /// detail grid holds the receipt number, receipt date, history count with a view icon, and
        /// a download button, and a separator line follows. Tapping the card toggles the details.
        /// It also appends the card to ListStackLayoutClick, so RefreshData must create that list
        /// first.
        /// </summary>
        private StackLayout CreateDesignStack(ELECTRONIC_DOCUMENT_LIST_MODEL data, int indexs)
        {
            // ClassId carries the card's 1-based index for SelectedIndexChanged.
            StackLayout td = new StackLayout { ClassId = indexs.ToString() };
            Grid grid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            td.Children.Add(grid);

            Label lbPolicyTitle = new Label
            {
                Text = "ใบเสร็จ (ปี/งวด) : " + data.Pol_Yr + "/" + data.Pol_Lt,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),

                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 10) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            grid.Children.Add(lbPolicyTitle, 0, 0);
            Xamarin.Forms.Image imageArrow = new Xamarin.Forms.Image
            {
                Source = Xamarin.Forms.ImageSource.FromFile("ArrowBlue.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 12,
                WidthRequest = 12,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 5, 10, 10),
                Rotation = 0
            };
            grid.Children.Add(imageArrow, 1, 0);
            // After the first layout, the title's height request is fixed at its measured height.
            lbPolicyTitle.SizeChanged += LabelTitle_SizeChanged;

            Grid gridData = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 10,
                IsVisible = false,
            };
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // The detail grid fills row 1 across both header columns.
            grid.Children.Add(gridData, 0, 1);
            Grid.SetColumnSpan(gridData, 2);

            Label lbClaimId = new Label
            {
                Text = "เลขที่ใบเสร็จรับเงิน :",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(lbClaimId, 0, 0);

            Label lbPolicyId = new Label
            {
                Text = data.FILE_NAME,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(lbPolicyId, 1, 0);

            Label lbStatus = new Label
            {
                Text = "วันที่ใบเสร็จรับเงิน :",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(lbStatus, 0, 1);

            Label lbStatusText = new Label
            {
                Text = data.CREATE_DATE,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(lbStatusText, 1, 1);

            Label lbProductTitle = new Label
            {
                Text = "ประวัติการรับเอกสารอิเล็กทรอนิกส์ :",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(lbProductTitle, 0, 2);
            StackLayout stackhistory = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill };
            gridData.Children.Add(stackhistory, 1, 2);

            // An empty expanding layout placed first pushes the count and the view icon to the
            // right end of the cell.
            StackLayout stackhistory1 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand };

            stackhistory.Children.Add(stackhistory1);
            Label lbProductCount = new Label
            {
                Text = data.DOWNLOADCOUNT,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            stackhistory.Children.Add(lbProductCount);
            Xamarin.Forms.Image imageView = new Xamarin.Forms.Image
            {
                Source = Xamarin.Forms.ImageSource.FromFile("viewicon.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 15,
                WidthRequest = 15,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 10, 0),
                Rotation = 180
            };
            stackhistory.Children.Add(imageView);

            // Built once per card from that receipt's ids and captured by the tap command below.
            var objHistoryView = new
            {
                userid = CustomerApp.PublicClass.UserId.MyProperty,
                policyId = publicClassApi.EncryptQueryString(data.POLICY_ID),
                edoccode = publicClassApi.EncryptQueryString(data.EDOCUMENT_CODE),
                pefId = publicClassApi.EncryptQueryString(data.PEF_ID)
            };
            // Tapping the history cell opens the history view for this receipt.
            stackhistory.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // The flag is restored once PushAsync completes, when the new page is shown
                    // and not when it closes.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new ElectronicContractDetailView(objHistoryView), false);
                        FlagClick = true;
                    }
                })
            });

            Label lbProductTitle2 = new Label
            {
                Text = "ดาวน์โหลดเอกสาร :",
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(lbProductTitle2, 0, 3);
            // Rounded download button: a GridRadius border around a filled stack holding a
            // centered white label.
            var chargeBtn = new GridRadius
            {
                BorderColor = Color.FromHex("#4fc3f7"),
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                HeightRequest = 23,
                RoundedCornerRadius = 8,
                Margin = new Thickness(0, 0, 10, 10),
                Children =
                            {
                                new StackLayout
                                {
                                    BackgroundColor= Color.FromHex("#4fc3f7"),
                                    Padding = new Thickness(0,4,0,4),
                                    Children =
                                    {
                                        new Label
                                        {
                                            Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"],
                                            Text = "ดาวน์โหลด",
                                            TextColor = Color.White,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            VerticalOptions = LayoutOptions.Center,
                                            Margin = new Thickness(0, 0, 0, 0)
                                        }
                                    }
                                }
                            }
            };

            // Encrypted ids for this receipt's file, built once per card and captured by the
            // Tapped handler.
            var objDownload = new
            {
                easyid = publicClassApi.EncryptQueryString(data.EASY_ID),
                pefid = publicClassApi.EncryptQueryString(data.PEF_ID),
                pepid = publicClassApi.EncryptQueryString(data.PEP_ID)
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Uses the same FlagClick guard as the history tap. DownloadClick catches its own
            // exceptions, so the flag is reset after it returns.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    await DownloadClick(objDownload);
                    FlagClick = true;
                }
            };
            chargeBtn.GestureRecognizers.Add(tapGestureRecognizer);
            gridData.Children.Add(chargeBtn, 1, 3);

            // Third auto-height header row, holding the separator line at row 2.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            BoxView line = new BoxView
            {
                BackgroundColor = Color.FromHex("#EDEDED"),
                HeightRequest = 1,
                Margin = new Thickness(0, 10, 0, 0),
            };
            grid.Children.Add(line, 0, 2);
            Grid.SetColumnSpan(line, 2);

            // Tapping anywhere on the card toggles the detail grid, turning the arrow 180 degrees
            // when open and back to 0 when closed.
            td.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (gridData.IsVisible)
                    {
                        gridData.IsVisible = false;
                        imageArrow.Rotation = 0;
                    }
                    else
                    {
                        gridData.IsVisible = true;
                        imageArrow.Rotation = 180;
                    }
                })
            });
            // Recorded so a later year change can set this card's visibility.
            ListStackLayoutClick.Add(td);
            return td;
        }

        /// <summary>
        /// Requests one receipt file and passes its bytes to the platform downloader. Progress and
        /// completion arrive later through the two event handlers, and the loading popup is hidden
        /// in finally.
        /// </summary>
        private async Task DownloadClick(object objDownload)
        {
            try
            {
                await PopupExtension.ShowLoading();

                var paramRequest = objDownload;

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/DowloadElectronicFile/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // A file is accepted only when the output text has both "fileBytes"
                            // and "fileNames" and lacks the server's "An error has occurred."
                            // text.
                            if (jsonDoc["output"].ToString().Contains("fileBytes") && jsonDoc["output"].ToString().Contains("fileNames") && !jsonDoc["output"].ToString().Contains("An error has occurred."))
                            {
                                EDOCUMENT_DOWNLOAD_DATA_MODEL fileData = new EDOCUMENT_DOWNLOAD_DATA_MODEL();
                                fileData = JsonConvert.DeserializeObject<EDOCUMENT_DOWNLOAD_DATA_MODEL>(jsonDoc["output"].ToString());

                                // DependencyService.Get returns the registered platform
                                // implementation, by default a single global instance, which
                                // OnFileDownloaded looks up again.
                                var downloader = Xamarin.Forms.DependencyService.Get<CustomerApp.PublicClass.IDownloader>();
                                // Handlers are removed before being added, so repeated downloads
                                // do not leave two subscriptions and double event calls.
                                downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                                downloader.OnFileDownloaded -= OnFileDownloaded;
                                // Both branches subscribe and call DownloadFile in the same way;
                                // only the non-iOS branch then tells the user the file goes to the
                                // Download folder.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    downloader.OnFileDownloadProgressChanged += Downloader_OnFileDownloadProgressChanged;
                                    downloader.OnFileDownloaded += OnFileDownloaded;
                                    downloader.DownloadFile(fileData.fileBytes, "LORNEVIA Happy Life", fileData.fileNames);
                                }
                                else
                                {
                                    downloader.OnFileDownloadProgressChanged += Downloader_OnFileDownloadProgressChanged;
                                    downloader.OnFileDownloaded += OnFileDownloaded;
                                    downloader.DownloadFile(fileData.fileBytes, "LORNEVIA Happy Life", fileData.fileNames);
                                    await DisplayAlert("ดาวน์โหลด?", "ไฟล์จะถูกเก็บไปที่ Download", "ตกลง");
                                }
                            }
                            else if (jsonDoc["output"].ToString().Contains("[]"))
                            {
                                // An empty-array output gets the same generic retry message as any
                                // other unrecognized output.
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                            }
                            else
                            {
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Converts the percentage to the 0..1 range the progress bar uses; for example, 45 becomes
        /// 0.45. At exactly 100 the bar is hidden instead.
        /// </summary>
        private void Downloader_OnFileDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            if (e.ProgressPercentage != 100)
            {
                LoadProgerss.IsVisible = true;
                var iProgress = (double.Parse(e.ProgressPercentage.ToString())) / 100;
                LoadProgerss.Progress = iProgress;
            }
            else
            {
                LoadProgerss.IsVisible = false;
            }
        }

        /// <summary>
        /// When the file is saved, it hides the bar and removes both handlers from the same
        /// downloader instance. Otherwise it shows a notice and leaves the handlers attached for
        /// later events.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                LoadProgerss.IsVisible = false;
                var downloader = Xamarin.Forms.DependencyService.Get<CustomerApp.PublicClass.IDownloader>();
                downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                downloader.OnFileDownloaded -= OnFileDownloaded;
            }
            else
            {
                // Not awaited, because this event handler is synchronous.
                DisplayAlert("แจ้งเตือน", "กำลังบันทึกไฟล์อยู่", "Close");
            }
        }

        /// <summary>
        /// Attached only to card title labels; it fixes each label's HeightRequest at its current
        /// rendered height.
        /// </summary>
        private void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            Label label = sender as Label;
            label.HeightRequest = label.Height;
        }

        /// <summary>
        /// Each time the page appears, the connection is checked and a no-internet popup is pushed
        /// when offline; data loading is not stopped or retried here.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
            }
        }

        /// <summary>
        /// Adds nothing beyond the base call.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
