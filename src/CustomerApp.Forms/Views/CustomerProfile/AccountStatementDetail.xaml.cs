/*
 * Shows the details of one policy and a list of statement letters for it, each with a way to
 * download its document. The second constructor fills header labels from the model it is given,
 * then starts two server requests: one refreshes some header fields and the other builds one
 * collapsible card per letter into stackMain. Each card is also kept in ListStackLayoutClick so
 * the picker handler can filter cards by their index. Download taps post the card's image id and
 * type, decode the returned file data and pass it to the platform downloader service, whose
 * progress and completion events drive LoadProgerss.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountStatementDetail : ContentPage
    {

        /// <summary>
        /// Policy passed to the second constructor; RefreshData reads its POLICY_ID, so it must be
        /// set before RefreshData runs.
        /// </summary>
        ELECTRONIC_DOCUMENT_MODEL _policyData;
        /// <summary>
        /// Shared by every card's download button: it is false while a download request is awaited,
        /// so taps on any button during that time are ignored.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Holds every card made by CreateDesignStack, in display order; RefreshData replaces it
        /// before building cards and DocTypeList_SelectedIndexChanged walks it to filter them.
        /// </summary>
        List<StackLayout> ListStackLayoutClick;
        static int policyID;
        /// <summary>
        /// Only sets up layout and the menu; it loads no data and leaves _policyData and
        /// ListStackLayoutClick null.
        /// </summary>
        public AccountStatementDetail()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "AccountStatementDetail", this);
        }
        /// <summary>
        /// Fills the header from the given model first, so the page shows those values until
        /// RefreshGetData replaces some of them.
        /// </summary>
        public AccountStatementDetail(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            InitializeComponent();
            _policyData = new ELECTRONIC_DOCUMENT_MODEL();
            _policyData = policyData;
            lbPolicyTitle.Text = _policyData.TITLE;
            lbPolicyId.Text = "กรมธรรม์เลขที่ " + _policyData.POLICY;
            lbInfsumm.Text = _policyData.INFSUMM.StringToMoney() + " บาท";
            lbTPremium.Text = _policyData.T_PREMIUM.StringToMoney() + " บาท"; ;
            // Joins year and term with a slash, e.g. POL_YR "3" and POL_LT "20" give "3/20".
            lbPolLT.Text = _policyData.POL_YR + "/" + _policyData.POL_LT;
            // Keeps only the text before the first space, dropping any time part; with no space
            // the whole string is kept.
            LbStartProtectionDate.Text = _policyData.ISU_DT.Split(' ')[0];
            lbDescription.Text = _policyData.DESCRIPTION;
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "AccountStatementDetail", this);
            // Both loaders are async void and are not awaited, so the two requests run at the same
            // time and the constructor returns before either finishes.
            RefreshGetData(_policyData.POLICY_ID);
            RefreshData();
        }

        /// <summary>
        /// Picker index 0 shows every card; any other index shows only the card whose ClassId
        /// equals it. Cards are numbered from 1, so index 2 shows just the second card and hides
        /// the rest. It relies on RefreshData having created ListStackLayoutClick.
        /// </summary>
        void DocTypeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker mySearchPicker_SelectedIndexChanged = (Picker)sender;
            foreach (var item in ListStackLayoutClick)
            {
                if (mySearchPicker_SelectedIndexChanged.SelectedIndex == 0)
                {
                    item.IsVisible = true;
                }
                else if (mySearchPicker_SelectedIndexChanged.SelectedIndex == int.Parse(item.ClassId))
                {
                    item.IsVisible = true;
                }
                else
                {
                    item.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Fetches policy details and overwrites the issue date, status and year/term labels set by
        /// the constructor. The policy id is sent encrypted through EncryptQueryString, together
        /// with the current user name.
        /// </summary>
        async void RefreshGetData(string policY_ID)
        {
            try 
            {
                var paramPolicyId = new
                {
                    policyId = publicClassApi.EncryptQueryString(policY_ID.ToString()),
                    username = UserId.MyProperty
                };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetPolicyDetail/", paramPolicyId);
                // Parse throws on text that is not a JSON object; the catch below turns that into
                // an alert.
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // With Newtonsoft, both a JSON true and the string "True" print as "True", so
                    // either passes this check.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // The "output" field itself holds JSON text, so it is parsed a second
                        // time.
                        JToken resource = JToken.Parse(jsonDoc["output"].ToString());
                        if (resource != null)
                        {
                            // Each field replaces its label only when non-empty and shows "-" when
                            // empty; a missing key raises an exception that the catch reports.
                            LbStartProtectionDate.Text = resource["ISU_DT_STR"].ToString() != "" ? resource["ISU_DT_STR"].ToString() : "-";
                            lbDescription.Text = resource["STATUS"].ToString() != "" ? resource["STATUS"].ToString() : "-";
                            lbPolLT.Text = resource["YRLT"].ToString() != "" ? resource["YRLT"].ToString() : "-";

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including network or parse errors, is shown as an alert, and the
                // labels keep the constructor's values.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }





        /// <summary>
        /// Loads the statement letters for _policyData and rebuilds the card list. The loading
        /// popup shown first is hidden in finally, so it closes on every path, including the early
        /// returns and leaving the page.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Clearing the view and replacing the list before the request keeps stackMain and
                // ListStackLayoutClick in step when this runs again.
                stackMain.Children.Clear();
                ListStackLayoutClick = new List<StackLayout>();
                var paramRequest = new
                {
                    username = UserId.MyProperty,
                    policyId = publicClassApi.EncryptQueryString(_policyData.POLICY_ID)
                };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetAccountStatementDetail/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);  
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // An empty output counts as an error, reported with the server's
                        // textError.
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            JToken resourceList = JToken.Parse(jsonDoc["output"].ToString());
                            // Letters are expected under the "data" key of the parsed output.
                            JToken ListData = resourceList["data"];
                            if (ListData != null)
                            {
                                List<PURCHASELETTER_LIST_MODEL> listDoc = new List<PURCHASELETTER_LIST_MODEL>();
                                listDoc = JsonConvert.DeserializeObject<List<PURCHASELETTER_LIST_MODEL>>(ListData.ToString());
                                // DeserializeObject gives null for a JSON null; the page then
                                // shows an alert and closes itself.
                                if (listDoc == null)
                                {
                                    await DisplayAlert("Alert", "ไม่พบข้อมูล", "OK");
                                    await Navigation.PopAsync(false);
                                    return;
                                }
                                if (listDoc.Count > 0)
                                {
                                    // Numbering starts at 1 because picker index 0 means show all.
                                    int i = 1;
                                    foreach (PURCHASELETTER_LIST_MODEL datas in listDoc)
                                    {
                                        stackMain.Children.Add(CreateDesignStack(datas, i));
                                        i++;
                                    }
                                }
                            }
                            else
                            {
                                // With no "data" key, an output containing "[]" is taken as no
                                // letters and the page stays empty; any other output shows an
                                // alert and closes the page.
                                if (jsonDoc["output"].ToString().Contains("[]")) { return; }
                                else
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                    await Navigation.PopAsync(false);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // The server's textError is appended directly after the fixed message
                            // text.
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one card: a header row with the letter date and an arrow, a hidden detail grid
        /// with the document reference and a download button, and a divider line. The card is
        /// numbered by indexs through its ClassId and is added to ListStackLayoutClick before being
        /// returned.
        /// </summary>
        StackLayout CreateDesignStack(PURCHASELETTER_LIST_MODEL data, int indexs)
        {
            // ClassId carries the card number as text; DocTypeList_SelectedIndexChanged parses it
            // back to compare with the picker index.
            StackLayout stack = new StackLayout
            {
                ClassId = indexs.ToString(),
            };
            Grid gridMain = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            stack.Children.Add(gridMain);
            Label lbTitle = new Label
            {
                Text = "วันที่จดหมาย : " + data.LETTER_DT_STR,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(10,5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            gridMain.Children.Add(lbTitle,0,0);
            Image imageArrow = new Image
            {
                Source = ImageSource.FromFile("ArrowBlue.png"),
                Margin = new Thickness(10,5),
                Rotation = 0,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest =12,
                WidthRequest = 12,
                VerticalOptions = LayoutOptions.Center,
            };
            gridMain.Children.Add(imageArrow,1,0);
            // Fixes the title's height to its measured size after each size change.
            lbTitle.SizeChanged += LabelTitle_SizeChanged;
            Grid gridData = new Grid
            {
                IsVisible = false,
                ColumnSpacing = 0,
                RowSpacing = 10
            };
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The detail grid sits in row 1 and spans both columns, under the date and arrow.
            gridMain.Children.Add(gridData, 0, 1);
            Grid.SetColumnSpan(gridData, 2);
            Label lbPolicyId = new Label
            {
                Text = "เลขที่เอกสาร:",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            gridData.Children.Add(lbPolicyId,0,0);
            Label lbPolicyIdVal = new Label
            {
                Text = data.LETTER_REF,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
            };
            gridData.Children.Add(lbPolicyIdVal, 1, 0);
            Label lbStillBe = new Label
            {
                Text = "ดาวน์โหลดเอกสาร :",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            gridData.Children.Add(lbStillBe, 0, 1);
            CustomerApp.Controls.GridRadius gridButton = new CustomerApp.Controls.GridRadius
            {
                BorderColor = Color.FromHex("#4fc3f7"),
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                RoundedCornerRadius = 8,
                HeightRequest = 23,
                Margin = new Thickness(0,0,10,10),
            };
            Label btnLBDownload = new Label
            {
                Text = "ดาวน์โหลด",
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.White,
                Margin = new Thickness(0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            // The download label sits in an inner StackLayout that supplies the fill colour inside
            // the rounded, bordered grid.
            gridButton.Children.Add(new StackLayout
            {
                BackgroundColor = Color.FromHex("#4fc3f7"),
                Padding = new Thickness(0, 4),
                Children = {
                    btnLBDownload,
            }

            });
            // Captured per card; its property names become the fields of the download request body
            // sent by DownloadClick.
            var objDownload = new
            {
                imageId = data.IMAGE_ID ,
                imageType = data.IMAGE_TYPE
            };
            var TapPolicyCheck = new TapGestureRecognizer();
            // DownloadClick catches its own exceptions, so the flag is set back once it completes
            // and further taps work again.
            TapPolicyCheck.Tapped += async (s, e) =>
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    await DownloadClick(objDownload);
                    FlagClick = true;
                }
            };
            gridButton.GestureRecognizers.Add(TapPolicyCheck);
            gridData.Children.Add(gridButton, 1, 1);
            // Third row of the card holds the divider line.
            gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            BoxView bvLine3d = new BoxView
            {
                BackgroundColor = Color.FromHex("#EDEDED"),
                HeightRequest = 1,
                Margin = new Thickness(0, 10,0,0),
            };
            gridMain.Children.Add(bvLine3d, 0, 2);
            Grid.SetColumnSpan(bvLine3d, 2);
            // Tapping anywhere on the card toggles its details; the arrow is turned 180 degrees
            // when open and 0 when closed.
            var TapDetailCheck = new TapGestureRecognizer();
            TapDetailCheck.Tapped += (s, e) =>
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
            };
            stack.GestureRecognizers.Add(TapDetailCheck);
            ListStackLayoutClick.Add(stack);
            return stack;
        }

        void LabelTitle_SizeChanged(object sender, System.EventArgs e)
        {
            var label = sender as Label;
            label.HeightRequest = label.Height;
        }
        /// <summary>
        /// Posts the card's image id and type, reads the file name and content from output.data and
        /// hands them to the platform IDownloader. Errors at each step are shown as alerts, and the
        /// loading popup is hidden in finally.
        /// </summary>
        async System.Threading.Tasks.Task DownloadClick(object objDownload)
        {
            try
            {
                await PopupExtension.ShowLoading();
                object paramRequest = objDownload;
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/DownloadPurchaseLetter/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            JToken resourceList = JToken.Parse(jsonDoc["output"].ToString());
                            JToken ListData = resourceList["data"];
                            if (ListData != null)
                            {
                                PURCHASELETTER_DOWNLOAD_DATA_MODEL fileData = new PURCHASELETTER_DOWNLOAD_DATA_MODEL();
                                fileData = JsonConvert.DeserializeObject<PURCHASELETTER_DOWNLOAD_DATA_MODEL>(ListData.ToString());
                                CustomerApp.PublicClass.IDownloader downloader = DependencyService.Get<PublicClass.IDownloader>();
                                // Handlers are removed before being added so repeated downloads do
                                // not attach them twice; removing a handler that is not attached
                                // does nothing.
                                downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                                downloader.OnFileDownloaded -= OnFileDownloaded;
                                // Both branches attach the same handlers and start the same
                                // download; only non-iOS also shows an alert saying the file is
                                // stored in the Download folder.
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    downloader.OnFileDownloadProgressChanged += Downloader_OnFileDownloadProgressChanged;
                                    downloader.OnFileDownloaded += OnFileDownloaded;
                                    downloader.DownloadFile(fileData.FileData, "LORNEVIA Happy Life", fileData.FileName);
                                }
                                else
                                {
                                    downloader.OnFileDownloadProgressChanged += Downloader_OnFileDownloadProgressChanged;
                                    downloader.OnFileDownloaded += OnFileDownloaded;
                                    downloader.DownloadFile(fileData.FileData, "LORNEVIA Happy Life", fileData.FileName);
                                    await DisplayAlert("ดาวน์โหลด?", "ไฟล์จะถูกเก็บไปที่ Download", "ตกลง");
                                }
                            }
                            else
                            {
                                // Whatever the output holds, a missing "data" key gives the same
                                // retry-later alert.
                                if (jsonDoc["output"].ToString().Contains("[]"))
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                }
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
                await DisplayAlert("Alert", "เกิดข้อผิดพลาด"+ ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Turns a percentage into the 0 to 1 range the progress bar uses, e.g. 45 becomes 0.45; at
        /// exactly 100 the bar is hidden instead.
        /// </summary>
        void Downloader_OnFileDownloadProgressChanged(System.Object sender, CustomerApp.PublicClass.DownloadProgressEventArgs e)
        {
            if (e.ProgressPercentage != 100)
            {
                LoadProgerss.IsVisible = true;
                double newProgress = double.Parse(e.ProgressPercentage.ToString()) / 100;
                LoadProgerss.Progress = newProgress;
            }
            else
            {
                LoadProgerss.IsVisible = false;
            }
        }
        /// <summary>
        /// Once the file is saved, hides the progress bar and detaches both handlers from the
        /// downloader service, undoing what DownloadClick attached. Otherwise it shows an alert
        /// without awaiting it, and the handlers stay attached.
        /// </summary>
        void OnFileDownloaded(System.Object sender, CustomerApp.PublicClass.DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                LoadProgerss.IsVisible = false;
                CustomerApp.PublicClass.IDownloader downloader = DependencyService.Get<PublicClass.IDownloader>();
                downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                downloader.OnFileDownloaded -= OnFileDownloaded;
            }
            else
            {
                DisplayAlert("แจ้งเตือน", "กำลังบันทึกไฟล์อยู่", "Close");
            }
        }
    }
}
