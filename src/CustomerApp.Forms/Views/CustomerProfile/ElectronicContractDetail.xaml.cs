/*
 * Shows one policy's header data and the list of electronic documents for that policy. Each
 * document appears as a row that expands and collapses, and each row offers a download and a view
 * of its receipt history. The policy model is passed into the constructor and fills the fixed
 * labels. OnAppearing checks connectivity and login, then calls RefreshData, which fetches the
 * document list and builds one row per document through CreateDesignStack. Every row is recorded
 * in ListStackLayoutClick so the document-type picker can filter rows by their ClassId. Download
 * taps go through DownloadClick, and progress comes back through the IDownloader events handled at
 * the bottom.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElectronicContractDetail : ContentPage
    {

        /// <summary>
        /// The policy whose header labels are shown. Its POLICY_ID is the key for the document-list
        /// request, so the page only works when it is built through the constructor that takes a
        /// model.
        /// </summary>
        ELECTRONIC_DOCUMENT_MODEL _policyData;
        /// <summary>
        /// A single flag shared by every row's history tap and download tap. It is cleared while an
        /// awaited action runs and set again afterwards, so a second tap on any row is ignored
        /// until the first action finishes.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Every row built by CreateDesignStack, in build order. RefreshData replaces this list
        /// before rebuilding the rows, and DocTypeList_SelectedIndexChanged walks it to show or
        /// hide rows.
        /// </summary>
        List<StackLayout> ListStackLayoutClick;

        public ElectronicContractDetail()
        {
            InitializeComponent();
            // iOS 11 SafeArea
            On<iOS>().SetUseSafeArea(true);
            // Rebuilds the page's TabMenuModel through the shared main control, passing this page,
            // its navigation and its page name.
            this.TabMenuModel = MainControl.SetResposiveMainMenu(this.TabMenuModel, this.Navigation, "ElectronicContractDetail", this, true, false, false);
        }
        public ElectronicContractDetail(ELECTRONIC_DOCUMENT_MODEL policyData)
        {
            InitializeComponent();
            _policyData = new ELECTRONIC_DOCUMENT_MODEL();
            // Keeps the caller's model reference; the instance created just above is replaced by
            // it.
            _policyData = policyData;

            lbPolicyTitle.Text = _policyData.TITLE;
            lbPolicyId.Text = "กรมธรรม์เลขที่ " + _policyData.POLICY;
            // Both amounts are formatted by PublicClassConvert.StringToMoney and followed by a
            // space and a fixed unit suffix.
            lbInfsumm.Text = PublicClassConvert.StringToMoney(_policyData.INFSUMM) + " " + "บาท";
            lbTPremium.Text = PublicClassConvert.StringToMoney(_policyData.T_PREMIUM) + " " + "บาท";
            // Both policy values are shown as one label, joined with a slash.
            lbPolLT.Text = _policyData.POL_YR + "/" + _policyData.POL_LT;
            // Keeps only the text before the first space of ISU_DT. For a value "A B", the label
            // shows "A", so any part after the space is dropped.
            LbStartProtectionDate.Text = _policyData.ISU_DT.Split(' ')[0];
            lbDescription.Text = _policyData.DESCRIPTION;
            On<iOS>().SetUseSafeArea(true);
            this.TabMenuModel = MainControl.SetResposiveMainMenu(this.TabMenuModel, this.Navigation, "ElectronicContractDetail", this, true, false, false);


            // The handler is attached once here, while the picker items themselves are rebuilt on
            // every RefreshData.
            docTypeList.SelectedIndexChanged += DocTypeList_SelectedIndexChanged;
            // On iOS an extra auto-width column is appended to GDCon2 and an arrow image is placed
            // in column 1, row 0, beside the picker's column 0. Android tablets instead get a
            // larger picker font of 25.
            if (Device.RuntimePlatform == "iOS")
            {
                docTypeList.Margin = new Thickness(10, 10);
                GDCon2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                Image imgError = new Image
                {
                    Source = "arrow",
                    HeightRequest = 30,
                    WidthRequest = 30
                };
                GDCon2.Children.Add(imgError, 1, 0);

            }
            else
            {
                if(Device.Idiom == TargetIdiom.Tablet)
                {
                    docTypeList.AndroidItemFontSize = 25.0f;
                    docTypeList.FontSize = 25.0f;
                }
            }
        }

        /// <summary>
        /// Filters the document rows by the picker choice. Index 0 is the picker's first item,
        /// which RefreshData never removes, and selecting it shows every row. Any other index shows
        /// only the row whose ClassId equals that index. Rows are numbered from 1 in the same order
        /// their descriptions are added to the picker, so picker item k matches row k. For example,
        /// with three documents and index 2 selected, only the row with ClassId "2" stays visible.
        /// </summary>
        private void DocTypeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;

            foreach (var i in ListStackLayoutClick)
            {
                if (picker.SelectedIndex == 0)
                {
                    i.IsVisible = true;
                }
                else if (picker.SelectedIndex == int.Parse(i.ClassId))
                {
                    i.IsVisible = true;
                }
                else
                {
                    i.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// This method is async void and is started from OnAppearing, so it runs again on each
        /// appearance. It first clears the rows, the row list and every picker item after the
        /// first. That way a repeat load does not duplicate rows or picker entries. Failures are
        /// shown as alerts, and the loading popup is hidden in finally on every path.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                stackMain.Children.Clear();
                ListStackLayoutClick = new List<StackLayout>();
                // Removes items from the end until one is left, which keeps the first picker item,
                // the "show all" entry at index 0.
                while (docTypeList.Items.Count > 1)
                {
                    docTypeList.Items.RemoveAt(docTypeList.Items.Count - 1);
                }
                // The customer id is sent as stored. The policy id and the document-type value "0"
                // are each passed through EncryptQueryString before sending.
                var paramRequest = new
                {
                    dCustomer_Id = PublicClass.UserId.MyProperty,
                    policy_id = publicClassApi.EncryptQueryString( _policyData.POLICY_ID),
                    doc_type = publicClassApi.EncryptQueryString("0")
                };
                string jsonDocs;
                jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                    "lornevia/GetElectronicDocumentList/", paramRequest);

                // The response is read as an object with "status", "output" and "textError" keys.
                // A missing key would throw on ToString and end up in the catch alert.
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {

                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {

                            
                            // The output is treated as a document list only when its text contains
                            // both property names. Output containing "[]" leaves the page with no
                            // rows and no alert. Any other output shows an error alert and pops
                            // this page.
                            if (jsonDoc["output"].ToString().Contains("POLICY_ID") && jsonDoc["output"].ToString().Contains("DESCRIPTION"))
                            {
                                List<ELECTRONIC_DOCUMENT_LIST_MODEL> listDoc = new List<ELECTRONIC_DOCUMENT_LIST_MODEL>();
                                listDoc = JsonConvert.DeserializeObject<List<ELECTRONIC_DOCUMENT_LIST_MODEL>>(jsonDoc["output"].ToString());

                                if (listDoc.Count > 0)
                                {
                                    // Numbering starts at 1 because picker index 0 is taken by the
                                    // kept first item. This keeps row numbers aligned with the
                                    // picker indexes used by the filter.
                                    int i = 1;
                                    foreach (var datas in listDoc)
                                    {
                                        // One specific description gets a shorter fixed picker
                                        // label. The row itself still shows the full description.
                                        if (datas.DESCRIPTION == "เล่มกรมธรรม์ ePolicy")
                                        {
                                            docTypeList.Items.Add("กรมธรรม์");
                                        } else
                                        {
                                            docTypeList.Items.Add(datas.DESCRIPTION);
                                        }
                                        this.stackMain.Children.Add(CreateDesignStack(datas, i));
                                        i++;

                                    }
                                }
                            }
                            else if (jsonDoc["output"].ToString().Contains("[]"))
                            {
                            }
                            else
                            {
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาด กรุณาลองใหม่ภายหลัง", "OK");
                                await this.Navigation.PopAsync(false);
                            }
                        }
                        else
                        {
                            // An empty output and a status other than "True" both show the
                            // server's textError after a fixed prefix.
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
                // Any exception, including a parse failure or a missing key, is reported with its
                // message. The page stays open in this case.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Builds one document row. The outer grid holds the title and an arrow in row 0, a hidden
        /// detail grid in row 1 spanning both columns, and a separator in row 2. The detail grid
        /// has four label/value rows: file name, creation date, download count with a history link,
        /// and a download button. Tapping the row toggles the details and turns the arrow. The row
        /// is also appended to ListStackLayoutClick, so this method must run only after RefreshData
        /// has created that list.
        /// </summary>
        StackLayout CreateDesignStack(ELECTRONIC_DOCUMENT_LIST_MODEL data, int indexs)
        {
            // ClassId carries the row's number, which the picker handler parses to match against
            // SelectedIndex.
            var stackMain = new StackLayout { ClassId = indexs.ToString() };

            var thainID_Name_Profile = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

            thainID_Name_Profile.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            thainID_Name_Profile.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Auto)
            });            
            thainID_Name_Profile.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            thainID_Name_Profile.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            stackMain.Children.Add(thainID_Name_Profile);

            Label labelTitle = new Label
            {
                Text = data.DESCRIPTION,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                TextColor = Color.FromHex("#0057a8"),
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 10) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            thainID_Name_Profile.Children.Add(labelTitle, 0, 0);

            Image imageArrow = new Image
            {
                Source = ImageSource.FromFile("ArrowBlue.png"),
                Rotation = 0,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 12,
                WidthRequest = 12,
                Margin = new Thickness(10, 5, 10, 10),
                VerticalOptions = LayoutOptions.Center
            };


            thainID_Name_Profile.Children.Add(imageArrow, 1, 0);

            // Once the title has been measured, its height is pinned as a HeightRequest.
            labelTitle.SizeChanged += LabelTitle_SizeChanged;
            Grid gridData = new Grid
            {
                IsVisible = false,
                ColumnSpacing = 0,
                RowSpacing = 10
            };
            gridData.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            gridData.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Auto)
            });
            gridData.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            gridData.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            gridData.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            gridData.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });


            thainID_Name_Profile.Children.Add(gridData, 0, 1);
            // The detail grid spans the title and arrow columns so it takes the full width.
            Grid.SetColumnSpan(gridData, 2);

            Label labelnoidoc = new Label
            {
                Text = "เลขที่เอกสาร :",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(labelnoidoc, 0, 0);

            Label labelnoidocData = new Label
            {
                Text = data.FILE_NAME,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(labelnoidocData, 1, 0);

            Label labelcreatedate = new Label
            {
                Text = "วันที่สร้าง :",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(labelcreatedate, 0, 1);

            Label labelcreatedateData = new Label
            {
                Text = data.CREATE_DATE,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(labelcreatedateData, 1, 1);

            Label labelcreateRecive = new Label
            {
                Text = "ประวัติการรับเอกสารอิเล็กทรอนิกส์ :",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(labelcreateRecive, 0, 2);

            // stackLayoutTwo holds the download count and the view icon side by side. The inner
            // stackLayout is empty and only takes the remaining width with EndAndExpand.
            StackLayout stackLayoutTwo = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackLayoutTwo.HorizontalOptions = LayoutOptions.Fill;
            gridData.Children.Add(stackLayoutTwo, 1, 2);

            StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackLayout.HorizontalOptions = LayoutOptions.EndAndExpand;

            stackLayoutTwo.Children.Add(stackLayout);
            Label labelReciveTotal = new Label
            {
                Text = data.DOWNLOADCOUNT,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            stackLayoutTwo.Children.Add(labelReciveTotal);

            Image ReciveGo = new Image
            {
                Source = ImageSource.FromFile("viewicon.png"),
                Rotation = 180,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 15,
                WidthRequest = 15,
                Margin = new Thickness(5, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center
            };
            // The encrypted ids for the history page are computed once, when the row is built. The
            // tap command below captures them.
            var objHistoryView = new
            {
                dCustomer_Id = PublicClass.UserId.MyProperty,
                policy_id = publicClassApi.EncryptQueryString(data.POLICY_ID),
                edocument_code = publicClassApi.EncryptQueryString(data.EDOCUMENT_CODE),
                pef_id = publicClassApi.EncryptQueryString(data.PEF_ID)

            };

            stackLayoutTwo.Children.Add(ReciveGo);
            // Opens the history page for this document. FlagClick blocks repeated pushes while the
            // navigation is awaited.
            stackLayoutTwo.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await this.Navigation.PushAsync(new ElectronicContractDetailView(objHistoryView), false);
                        FlagClick = true;
                    }
                })
            });

            Label labelDowload = new Label
            {
                Text = "ดาวน์โหลดเอกสาร :",
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 5, 10, 5) : new Thickness(10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            gridData.Children.Add(labelDowload, 0, 3);


            var dtgd= new Controls.GridRadius
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.FromHex("#4fc3f7"),
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                HeightRequest = 23,
                Margin = new Thickness(0, 0, 10, 10)
            };
            Label labelbtnD = new Label
            {
                Text = "ดาวน์โหลด",
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0)
            };
            // Encrypted ids for this document's download request, captured by the tap handler
            // below.
            var objDownload = new
            {
                easy_id = publicClassApi.EncryptQueryString(data.EASY_ID),
                pef_id = publicClassApi.EncryptQueryString(data.PEF_ID),
                pep_id = publicClassApi.EncryptQueryString(data.PEP_ID)
            };
            TapGestureRecognizer taptoDownload = new TapGestureRecognizer();
            // FlagClick is restored after DownloadClick even when the request fails, because
            // DownloadClick catches its own exceptions.
            taptoDownload.Tapped += async (s, e) => {
                if (FlagClick)
                {
                    FlagClick = false;
                    await DownloadClick(objDownload);
                    FlagClick = true;
                }
            };

            dtgd.Children.Add(new StackLayout
            {
                BackgroundColor = Color.FromHex("#4fc3f7"),
                Padding = new Thickness(0, 4),
                Children =
            {
                labelbtnD
            }
            });
            dtgd.GestureRecognizers.Add(taptoDownload);
            gridData.Children.Add(dtgd, 1, 3);

            // Adds the third row of the outer grid, which holds the separator line placed just
            // below.
            thainID_Name_Profile.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });

            BoxView boxView = new BoxView { BackgroundColor = Color.FromHex("#EDEDED"), HeightRequest = 1, Margin = new Thickness(0, 10, 0, 0) };
            thainID_Name_Profile.Children.Add(boxView, 0, 2);
            Grid.SetColumnSpan(boxView, 2);

            TapGestureRecognizer taptoDocumentType = new TapGestureRecognizer();
            // Toggles the details and the arrow together: hidden means rotation 0, shown means
            // rotation 180.
            taptoDocumentType.Tapped += (s, e) =>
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
            stackMain.GestureRecognizers.Add(taptoDocumentType);
            // The row is registered here, so the picker filter can reach every row built by this
            // method.
            ListStackLayoutClick.Add(stackMain);
            return stackMain;
        }

        /// <summary>
        /// Posts the captured download ids, then checks that the output names both fileBytes and
        /// fileNames and lacks the error text. Only then does it hand the data to the platform
        /// IDownloader. Other outputs and non-True statuses end in alerts. The loading popup is
        /// hidden in finally on every path.
        /// </summary>
        async Task DownloadClick(object objDownload)
        {
            try
            {
                await PopupExtension.ShowLoading();
                var paramRequest = objDownload;

                string jsonDocs;
                jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService,
                    "lornevia/DowloadElectronicFile/", paramRequest);

                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // The output is only deserialized when this text check passes. Any
                            // other output, including "[]", shows the same retry alert.
                            if (jsonDoc["output"].ToString().Contains("fileBytes") && jsonDoc["output"].ToString().Contains("fileNames") && !jsonDoc["output"].ToString().Contains("An error has occurred."))
                            {
                                EDOCUMENT_DOWNLOAD_DATA_MODEL fileData = new EDOCUMENT_DOWNLOAD_DATA_MODEL();
                                fileData = JsonConvert.DeserializeObject<EDOCUMENT_DOWNLOAD_DATA_MODEL>(jsonDoc["output"].ToString());

                                IDownloader downloader = DependencyService.Get<IDownloader>();
                                // Removes both handlers before adding them again. Repeated
                                // downloads therefore leave at most one subscription of each
                                // handler on the shared downloader.
                                downloader.OnFileDownloadProgressChanged -= Downloader_OnFileDownloadProgressChanged;
                                downloader.OnFileDownloaded -= OnFileDownloaded;
                                // Both platforms subscribe the same handlers and call DownloadFile
                                // with the same arguments. On the other branch, a notice about the
                                // save location is also shown after the call.
                                if (Device.RuntimePlatform == "iOS")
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
        /// Shows the progress bar while progress is below 100 and hides it at 100. The percentage
        /// is scaled to the 0 to 1 range the bar uses, so 45 becomes 0.45.
        /// </summary>
        void Downloader_OnFileDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            if (e.ProgressPercentage != 100)
            {
                LoadProgerss.IsVisible = true;
                double progressValue = double.Parse(e.ProgressPercentage.ToString()) / 100;
                LoadProgerss.Progress = progressValue;
            }
            else
            {
                LoadProgerss.IsVisible = false;
            }
        }

        /// <summary>
        /// When the file has been saved, hides the progress bar and removes both downloader
        /// subscriptions that DownloadClick added. Otherwise it shows a notice without awaiting it,
        /// and the subscriptions stay in place.
        /// </summary>
        void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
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

        /// <summary>
        /// Copies the label's measured height into HeightRequest, fixing its height at the first
        /// measured size.
        /// </summary>
        private void LabelTitle_SizeChanged(object sender, System.EventArgs e)
        {
            var label = sender as Label;
            label.HeightRequest = label.Height;
        }

        /// <summary>
        /// Without a connection, an internet popup is pushed and no data loads. With one, the
        /// document list is reloaded only when ShowNavigationLogin returns true.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!publicClassApi.CheckConnect())
            {
                await this.Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                FunctionLogin function = new FunctionLogin();
                if (function.ShowNavigationLogin(this.Navigation))
                    RefreshData();
            }
        }
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
