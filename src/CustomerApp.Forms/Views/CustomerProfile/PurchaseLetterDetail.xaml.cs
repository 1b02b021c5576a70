/*
 * Shows one policy's details and the letters filed under it. Each letter is a card that expands to
 * show a document reference and a download button. The policy constructor fills the header from
 * the passed model, then starts two calls without awaiting them. RefreshGetData overwrites the
 * start date, description and year labels with server values, while RefreshData rebuilds stackMain
 * with one card per letter from CreateDesignStack and records each card in ListStackLayoutClick
 * for the picker filter. A download tap posts the letter's image id and type and hands the
 * returned file to the platform IDownloader, whose progress and completion events drive the
 * LoadProgerss bar.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.PublicClass;
using CustomerApp.Controls;
using Acr.UserDialogs;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseLetterDetail : ContentPage
    {
        /// <summary>
        /// Policy passed to the second constructor. RefreshData reads its POLICY_ID, so it must be
        /// set before that call runs. The parameterless constructor leaves it null.
        /// </summary>
        private ELECTRONIC_DOCUMENT_MODEL _policyData;
        /// <summary>
        /// Every card built by CreateDesignStack, in display order. It is recreated on each
        /// RefreshData, and the picker handler reads each card's ClassId to decide its visibility.
        /// </summary>
        List<StackLayout> ListStackLayoutClick;

        /// <summary>
        /// Shared by the download taps of all cards. It is false while a download request is
        /// running, so a further tap on any card is ignored until that request returns.
        /// </summary>
        bool FlagClick = true;

        private static int policyID;

        /// <summary>
        /// Builds only the layout and the menu. No policy is loaded and nothing is fetched, so
        /// _policyData stays null.
        /// </summary>
        public PurchaseLetterDetail()
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "PurchaseLetterDetail", this, true, false, false);
        }

        /// <summary>
        /// Fills the header synchronously from the passed model, then starts both server refreshes.
        /// Both are async void, so the constructor returns before either finishes, and they may
        /// complete in either order.
        /// </summary>
        public PurchaseLetterDetail(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            InitializeComponent();
            _policyData = new ELECTRONIC_DOCUMENT_MODEL();
            _policyData = policyData;

            this.lbPolicyTitle.Text = _policyData.TITLE;
            this.lbPolicyId.Text = "กรมธรรม์เลขที่ "+_policyData.POLICY;
            // Money fields are formatted by StringToMoney and followed by a currency word.
            this.lbInfsumm.Text = PublicClassConvert.StringToMoney(_policyData.INFSUMM) + " บาท";
            this.lbTPremium.Text = PublicClassConvert.StringToMoney(_policyData.T_PREMIUM) + " บาท";
            // Shows year and term joined by a slash; for example, 3 and 10 give "3/10".
            // RefreshGetData may later replace this with YRLT.
            this.lbPolLT.Text = _policyData.POL_YR + "/" + _policyData.POL_LT;
            // Keeps only the text before the first space. If ISU_DT contains no space, the whole
            // string is shown. RefreshGetData can later overwrite it with ISU_DT_STR.
            this.LbStartProtectionDate.Text = _policyData.ISU_DT.Split(' ')[0];
            this.lbDescription.Text = _policyData.DESCRIPTION;
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "PurchaseLetterDetail", this, true, false, false);
            RefreshGetData(_policyData.POLICY_ID);
            RefreshData();
        }

        /// <summary>
        /// Filters cards by picker index. Index 0 shows every card; any other index shows only the
        /// card whose ClassId equals it. For example, index 2 shows just the second letter, because
        /// RefreshData numbers cards from 1.
        /// </summary>
        private void DocTypeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selected = (Picker)sender;

            foreach (var Item in ListStackLayoutClick)
            {
                if (selected.SelectedIndex == 0)
                    Item.IsVisible = true;
                else if (selected.SelectedIndex == int.Parse(Item.ClassId))
                    Item.IsVisible = true;
                else
                    Item.IsVisible = false;

            }
        }

        /// <summary>
        /// Fetches the policy detail using the id encrypted by EncryptQueryString and the current
        /// user id, then replaces three header labels. Nothing changes unless status reads "True".
        /// Any exception, including a missing key, ends in an alert showing its message.
        /// </summary>
        async void RefreshGetData(string policY_ID)
        {
            try
            {
                var paramPolicyId = new { policyid = publicClassApi.EncryptQueryString(policY_ID.ToString()), userid = UserId.MyProperty };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetPolicyDetail/", paramPolicyId);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {

                    if (jsonDoc["status"].ToString() == "True")
                    {
                        var resource = JToken.Parse(jsonDoc["output"].ToString());
                        if (resource != null)
                        {
                            // Each field falls back to "-" when the server sends an empty string,
                            // so an empty value never blanks the label.
                            this.LbStartProtectionDate.Text = resource["ISU_DT_STR"].ToString() != "" ? resource["ISU_DT_STR"].ToString() : "-";
                            this.lbDescription.Text = resource["STATUS"].ToString() != "" ? resource["STATUS"].ToString() : "-";
                            this.lbPolLT.Text = resource["YRLT"].ToString() != "" ? resource["YRLT"].ToString() : "-";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Rebuilds the letter list. It shows the loading popup, clears stackMain, starts a fresh
        /// ListStackLayoutClick and posts the user id with the encrypted policy id. The popup is
        /// hidden in finally, whichever branch is taken.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // Clearing first means a repeat call replaces the cards rather than appending
                // duplicates.
                this.stackMain.Children.Clear();
                

                ListStackLayoutClick = new List<StackLayout>();


                var paramRequest = new { userid = UserId.MyProperty, policYID = publicClassApi.EncryptQueryString(_policyData.POLICY_ID) };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetPurchaseLetterDetail/", paramRequest);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                   
                    // Status is compared as text. A JSON boolean true prints as "True", so only
                    // that form counts as success.
                    if (jsonDoc["status"].ToString() == "True")
                    {

                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            var resourceList = JToken.Parse(jsonDoc["output"].ToString());

                            // A missing data key yields null, which sends control to the else
                            // branch below.
                            var ListData = resourceList["data"];

                            if (ListData != null)
                            {
                                List<PURCHASELETTER_LIST_MODEL> listDoc = new List<PURCHASELETTER_LIST_MODEL>();
                                listDoc = JsonConvert.DeserializeObject<List<PURCHASELETTER_LIST_MODEL>>(ListData.ToString());
                                if (listDoc.Count > 0)
                                {
                                    // Numbering starts at 1 because picker index 0 means "show
                                    // all". The nth card therefore gets ClassId n.
                                    int Index = 1;
                                    foreach (var datas in listDoc)
                                    {
                                        this.stackMain.Children.Add(CreateDesignStack(datas, Index));
                                        Index++;
                                    }
                                }



                            }
                            else
                            {

                                // When data is missing, an output containing "[]" is treated as an
                                // empty result and the page stays open. Any other output shows an
                                // error alert and pops this page without animation.
                                if (!jsonDoc["output"].ToString().Contains("[]"))
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                    await Navigation.PopAsync(false);
                                }
                                

                            }

                        }
                        else
                        {
                            
                                // Blank output shows the error text with the server's textError
                                // appended.
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                        }

                    }
                    else
                    {
                        // A status other than "True" takes the same alert path, also appending
                        // textError.
                        await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                    }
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
        /// Builds one letter card: a header row with the letter date and an arrow, a hidden detail
        /// grid holding the reference and the download button, and a separator. Tapping the card
        /// toggles the details. The card is added to ListStackLayoutClick before it is returned,
        /// with indexs as its ClassId.
        /// </summary>
        private StackLayout CreateDesignStack(PURCHASELETTER_LIST_MODEL data, int indexs)
        {
            var StackMain = new StackLayout()
            {
                ClassId = indexs.ToString()
            };


            var gridBase = new Grid() { ColumnSpacing = 0, RowSpacing = 0 };


            // The title takes the remaining width (Star) and the arrow only what it needs (Auto).
            // Two rows are declared here; a third is added later for the separator.
            gridBase.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridBase.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            gridBase.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            gridBase.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            StackMain.Children.Add(gridBase);

            var LabelTitle = new Label()
            { 
               Text = "วันที่จดหมาย : "+ data.LETTER_DT_STR,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                Margin = Device.Idiom == TargetIdiom.Desktop ? new Thickness(10, 5, 10, 10) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridBase.Children.Add(LabelTitle, 0, 0);

            Image imageArrow = new Image()
            {
                Source = ImageSource.FromFile("ArrowBlue.png"),
                Margin = new Thickness(10, 5, 10, 10),
                Rotation = 0,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 12,
                WidthRequest = 12,
                VerticalOptions = LayoutOptions.Center
            };
            gridBase.Children.Add(imageArrow, 1, 0);

            // Each title's requested height is pinned to its measured height whenever its size
            // changes.
            LabelTitle.SizeChanged += this.LabelTitle_SizeChanged;
            // Details start hidden; the card's tap handler shows them.
            var gridData = new Grid() { IsVisible = false, ColumnSpacing = 0, RowSpacing = 10 };
            gridData.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridData.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            gridData.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            gridData.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            gridBase.Children.Add(gridData, 0, 1);
            // Spans both columns so the details use the full card width beneath the title and
            // arrow.
            Grid.SetColumnSpan(gridData, 2);


            var LabelRefCode1 = new Label()
            {
                Text = "เลขที่เอกสาร:",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Desktop ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            gridData.Children.Add(LabelRefCode1, 0, 0);

            var LabelRefCode2 = new Label()
            {
                Text = data.LETTER_REF,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Desktop ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };

            gridData.Children.Add(LabelRefCode2, 1, 0);


            var LabelDLCoord = new Label()
            {
                Text = "ดาวน์โหลดเอกสาร :",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Desktop ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            gridData.Children.Add(LabelDLCoord, 0, 1);

            // This rounded, bordered frame acts as the download button; the tap recognizer is
            // attached to it, not to the inner label.
            var gridLayout = new GridRadius()
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.FromHex("#4fc3f7"),
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                HeightRequest = 23,
                Margin = new Thickness(0,0,10,10
                ),
                Children = {
                        new StackLayout()
                        {
                            BackgroundColor = Color.FromHex("#4fc3f7"),
                            Padding = new Thickness(0,4),
                            Children =
                            {
                                new Label()
                                {
                                    Text = "ดาวน์โหลด",
                                    Style = (Style)Application.Current.Resources["labelStyle"],
                                    TextColor = Color.White,
                                    HorizontalOptions=LayoutOptions.CenterAndExpand,
                                    HorizontalTextAlignment=TextAlignment.Center,
                                    VerticalTextAlignment=TextAlignment.Center,
                                    VerticalOptions=LayoutOptions.Center,
                                    Margin=new Thickness(0,0)
                                }
                            }
                        }

                    },


            };

            // Captures this letter's image id and type. This object is posted unchanged as the
            // request body by DownloadClick.
            var objDownload = new { ImageID = data.IMAGE_ID, ImageType = data.IMAGE_TYPE };
            var tapGestureDownload = new TapGestureRecognizer();
            tapGestureDownload.Tapped += async (s, e) =>
            {
                // Drops a tap while any card's download request is still awaiting. The flag is set
                // back once DownloadClick returns.
                if (FlagClick)
                {
                    FlagClick = false;
                    await DownloadClick(objDownload);
                    FlagClick = true;
                }
            };

            gridLayout.GestureRecognizers.Add(tapGestureDownload);


            gridData.Children.Add(gridLayout, 1, 1);



            // The third row holds the separator line, so rows 0 to 2 are title, details and
            // separator.
            gridBase.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            var label_bottom = new BoxView()
            {
                BackgroundColor = Color.FromHex("#EDEDED"),
                HeightRequest = 1,
                Margin = new Thickness(0, 10, 0, 0)
            };
            gridBase.Children.Add(label_bottom, 0, 2);
            Grid.SetColumnSpan(label_bottom, 2);

            // A tap on the card flips the details' visibility and turns the arrow between 0 and
            // 180 degrees.
            var TapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer.Tapped += (async (s, e) =>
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
            });
            StackMain.GestureRecognizers.Add(TapGestureRecognizer);

            // Registering the card lets DocTypeList_SelectedIndexChanged filter it later.
            ListStackLayoutClick.Add(StackMain);
            return StackMain;
        }

        /// <summary>
        /// Sets the label's HeightRequest to its current Height on every size change, so later
        /// layout passes request the measured height.
        /// </summary>
        void LabelTitle_SizeChanged(object sender, EventArgs e)
        {
            var lab=sender as Label;
            lab.HeightRequest = lab.Height;
        }

        /// <summary>
        /// Posts the image id and type, reads FileData and FileName from output.data, and passes
        /// them to the platform IDownloader. The loading popup covers only the request. Saving the
        /// file continues after this method returns and reports through the two handlers below.
        /// </summary>
        private async Task DownloadClick(object objDownload)
        {
            try
            {
                await PopupExtension.ShowLoading();
                object paramRequest = objDownload;
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/DownloadPurchaseLetter/", paramRequest);

                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                   
                    if (jsonDoc["status"].ToString() == "True")
                    {

                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            var resourceList = JToken.Parse(jsonDoc["output"].ToString());

                            var ListData = resourceList["data"];

                            if (ListData != null)
                            {


                                PURCHASELETTER_DOWNLOAD_DATA_MODEL fileData = new PURCHASELETTER_DOWNLOAD_DATA_MODEL();
                                fileData=JsonConvert.DeserializeObject<PURCHASELETTER_DOWNLOAD_DATA_MODEL>(ListData.ToString());

                                
                                var downloader = DependencyService.Get<IDownloader>();
                                // Removing before adding leaves at most one subscription per
                                // handler, even when an earlier download never reported a saved
                                // file. Without this, progress and completion would be handled
                                // more than once. Removing a handler that is not attached does
                                // nothing.
                                downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                                downloader.OnFileDownloaded -= OnFileDownloaded;
                                // Both branches subscribe and start the download the same way;
                                // only the non-iOS branch shows an extra alert after starting.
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
                                // Both outcomes show the same generic error message.
                                if (jsonDoc["output"].ToString().Contains("[]"))
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                else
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
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }

        }

        /// <summary>
        /// Converts the 0–100 percentage to the 0–1 range the progress bar uses; for example, 45
        /// becomes 0.45. At exactly 100 the bar is hidden instead.
        /// </summary>
        void Downloader_OnFileDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
          
            if (e.ProgressPercentage != 100)
            {
                LoadProgerss.IsVisible = true;

                double ProgressValue = double.Parse(e.ProgressPercentage.ToString()) / 100;

                LoadProgerss.Progress = ProgressValue;
            }
            else
            {
                LoadProgerss.IsVisible = false;
            }
        }

        /// <summary>
        /// When the file is reported saved, hides the bar and detaches both handlers, so the next
        /// download starts with none attached. Otherwise an alert is shown and the handlers stay
        /// subscribed.
        /// </summary>
        void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved == true)
            {
                LoadProgerss.IsVisible = false;
                var downloader = DependencyService.Get<IDownloader>();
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
