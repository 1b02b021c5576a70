/*
 * Lets the user attach documents or images to a claim and upload them to a web service. Tapping
 * Gdbtn1 opens the file picker, checks the file's extension and size, reads it into memory and
 * adds it to the shared modelFiles list. DisplayFile rebuilds the on-screen list from modelFiles
 * whenever that list changes. BtSend_Clicked posts each stored file separately and removes the
 * files the server accepts, so only failed files stay listed for another try. Each time the page
 * appears it checks connectivity and shows a popup when offline.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowseClaim : ContentPage
    {
        /// <summary>
        /// Holds one attached file entirely in memory: the name used for display and for the
        /// uploaded file type, and the raw bytes that count toward the combined size limit.
        /// </summary>
        private class ModelFile
        {
            public string FileName { get; set; }
            public byte[] DataFile { get; set; }
        }

        /// <summary>
        /// Pending attachments shared by the picker handler, DisplayFile and BtSend_Clicked. An
        /// entry leaves the list only when the user taps its close icon or the server reports it
        /// uploaded successfully.
        /// </summary>
        private List<ModelFile> modelFiles { get; set; }
        private bool FlagClick = true;

        /// <summary>
        /// Refreshed only on Android before picking. On platforms other than iOS and Android the
        /// picker relies on its current value, which starts as true.
        /// </summary>
        private bool permisStatus = true;
        //Permission Storage -Request File Android
        public BrowseClaim()
        {
            InitializeComponent();
            //Create ModelFile
            modelFiles = new List<ModelFile>();
            //End Create ModelFile
          
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The menu model returned by MainControl is stored back on the page and then hidden.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, nameof(BrowseClaim), this, true);
            TabMenuModel.Showmenu = false;

            // Tablets get a taller send button and a larger remark font.
            if (Device.Idiom == TargetIdiom.Tablet)
            {

                BtSend.HeightRequest = 70;
                remark.FontSize = 20;
 

            }
            BtSend.Clicked += BtSend_Clicked;

            // Both platform branches run the same extension and size checks. The iOS branch skips
            // the storage permission step and URL-decodes the stored name.
            Gdbtn1.GestureRecognizers.Add(new TapGestureRecognizer
            {

                Command = new Command(async () =>
                {
                    try
                    {

                        if (Device.RuntimePlatform == "iOS")
                        {
                            // Selected File
                            var fileData = await FilePicker.PickAsync();
                            // PickAsync returns null when the user cancels, and in that case the
                            // tap does nothing.
                            if (fileData != null)
                            {
                                // File Name
                                if (fileData.FileName.EndsWith("doc", StringComparison.OrdinalIgnoreCase) ||
                                    fileData.FileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase) ||
                                    fileData.FileName.EndsWith("pdf", StringComparison.OrdinalIgnoreCase) ||
                                    fileData.FileName.EndsWith("jpg", StringComparison.OrdinalIgnoreCase) ||
                                    fileData.FileName.EndsWith("jpeg", StringComparison.OrdinalIgnoreCase) ||
                                    fileData.FileName.EndsWith("png", StringComparison.OrdinalIgnoreCase) ||
                                    fileData.FileName.EndsWith("tiff", StringComparison.OrdinalIgnoreCase) ||
                                    fileData.FileName.EndsWith("tif", StringComparison.OrdinalIgnoreCase))
                                {

                                    // The whole file is copied into a byte array, so the size
                                    // checks, the on-screen list and the later upload all work
                                    // from memory rather than from the picked file.
                                    var stream = await fileData.OpenReadAsync();
                                    byte[] dataFile;
                                    using (var memoryStream = new MemoryStream())
                                    {
                                        stream.CopyTo(memoryStream);
                                        dataFile = memoryStream.ToArray();
                                    }
                                    // Check Data File > 2MB
                                    if ((dataFile.Length) < 2097152)
                                    {

                                        //*** Check all File < 2MB
                                        bool checkSize = true;
                                        // The running total starts with the new file and adds each
                                        // stored file. Because the sum only grows, checkSize ends
                                        // up true only if the grand total stays below 2097152
                                        // bytes (2 × 1024 × 1024). Example: stored files of
                                        // 1,200,000 bytes plus a new 900,000 bytes give 2,100,000,
                                        // so checkSize is false. With no stored files the loop
                                        // does not run, and checkSize stays true.
                                        int sumSize = dataFile.Length;
                                        foreach (var items in modelFiles)
                                        {
                                            sumSize += items.DataFile.Length;
                                            if (sumSize < 2097152)
                                            {
                                                checkSize = true;
                                            }
                                            else
                                            {
                                                checkSize = false;
                                            }

                                        }
                                        if (checkSize)
                                        {
                                            // Only this branch URL-decodes the picked name, so
                                            // percent-escaped characters are stored as readable
                                            // text. The Android branch stores the name as given.
                                            modelFiles.Add(new ModelFile { FileName = System.Web.HttpUtility.UrlDecode(fileData.FileName), DataFile = dataFile });
                                            DisplayFile();
                                        }
                                        else
                                        {
                                            // Shown when the new file is small enough on its own
                                            // but would push the combined total to 2097152 bytes
                                            // or more.
                                            await DisplayAlert("แจ้งเตือน", "ขนาดไฟล์รวมกันไม่เกิน 2MB", "OK");
                                        }
                                    }
                                    else
                                    {

                                        // Shown when the single picked file is 2097152 bytes or
                                        // more. It is not added to the list.
                                        await DisplayAlert("แจ้งเตือน", "ไม่สามารถแนบไฟล์ที่มีขนาดเกิน 2MB ได้", "OK");
                                    }
                                    // End Check Data Fle > 2MB

                                }
                                else
                                {
                                    // The name did not end with any listed suffix, compared
                                    // case-insensitively, so the file is rejected.
                                    await DisplayAlert("แจ้งเตือน", "ชนิดไฟล์ไม่ถูกต้อง", "OK");
                                }


                            }
                        }
                        else
                        {
                            if (Device.RuntimePlatform == "Android")
                            {                                
                                // Asks for storage permission through CheckAllowPermissions and
                                // stores the result. A denial makes the next check skip the
                                // picker.
                                permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Storage);
                            }
                            // When permission is denied, the tap ends here with no message.
                            if (permisStatus)
                            {
                                // Selected File
                                var fileData = await FilePicker.PickAsync();
                                if (fileData != null)
                                {
                                    // File Name
                                    if (fileData.FileName.EndsWith("doc", StringComparison.OrdinalIgnoreCase) ||
                                        fileData.FileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase) ||
                                        fileData.FileName.EndsWith("pdf", StringComparison.OrdinalIgnoreCase) ||
                                        fileData.FileName.EndsWith("jpg", StringComparison.OrdinalIgnoreCase) ||
                                        fileData.FileName.EndsWith("jpeg", StringComparison.OrdinalIgnoreCase) ||
                                        fileData.FileName.EndsWith("png", StringComparison.OrdinalIgnoreCase) ||
                                        fileData.FileName.EndsWith("tiff", StringComparison.OrdinalIgnoreCase) ||
                                        fileData.FileName.EndsWith("tif", StringComparison.OrdinalIgnoreCase))
                                    {

                                        var stream = await fileData.OpenReadAsync();
                                        byte[] dataFile;
                                        using (var memoryStream = new MemoryStream())
                                        {
                                            stream.CopyTo(memoryStream);
                                            dataFile = memoryStream.ToArray();
                                        }
                                        // Check Data File > 2MB
                                        if ((dataFile.Length) < 2097152)
                                        {

                                            //*** Check all File < 2MB
                                            bool checkSize = true;
                                            int sumSize = dataFile.Length;
                                            foreach (var items in modelFiles)
                                            {
                                                sumSize += items.DataFile.Length;
                                                if (sumSize < 2097152)
                                                {
                                                    checkSize = true;
                                                }
                                                else
                                                {
                                                    checkSize = false;
                                                }

                                            }
                                            if (checkSize)
                                            {
                                                // Same acceptance path as iOS, except the name is
                                                // stored without decoding.
                                                modelFiles.Add(new ModelFile { FileName = fileData.FileName, DataFile = dataFile });
                                                DisplayFile();
                                            }
                                            else
                                            {
                                                await DisplayAlert("แจ้งเตือน", "ขนาดไฟล์รวมกันไม่เกิน 2MB", "OK");
                                            }
                                        }
                                        else
                                        {

                                            await DisplayAlert("แจ้งเตือน", "ไม่สามารถแนบไฟล์ที่มีขนาดเกิน 2MB ได้", "OK");
                                        }
                                        // End Check Data Fle > 2MB

                                    }
                                    else
                                    {
                                        await DisplayAlert("แจ้งเตือน", "ชนิดไฟล์ไม่ถูกต้อง", "OK");
                                    }


                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from picking, opening or copying the file is shown with
                        // its message, and the list is left unchanged.
                        await DisplayAlert("Exception Caught", ex.Message, "OK");

                    }
                }),
            });

        }

        /// <summary>
        /// Uploads every pending file, one request per file, and then reports either full success
        /// or the collected error text.
        /// </summary>
        private async void BtSend_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The loading popup is closed in the finally block, so it also goes away after an
                // exception.
                await CustomerApp.Utilitys.Extensions.PopupExtension.ShowLoading();
                // With no attachments nothing is sent, and the user is asked to attach a file.
                if (modelFiles.Count > 0)
                {
                    string Msg = "";
                    // Stays true only if every file in this pass was accepted by the server.
                    bool FlagFalse = true;
                    // Upload File Online
                    for (int i = 0; i < modelFiles.Count; i++)
                    {
                        // The try is per file, so one failed upload or parse does not stop the
                        // remaining files from being sent.
                        try
                        {
                            V_UploadReq ll = new V_UploadReq();
                            // long.Parse throws when the stored user id is not numeric. The
                            // per-file catch then records that file as failed.
                            ll.Name_id = long.Parse(PublicClass.UserId.MyProperty);
                            ll.DATA_FILE = modelFiles[i].DataFile;
                            ll.REQUEST_CODE = "CLAIM";
                            // The file type is the text after the last dot. For example,
                            // "scan.final.pdf" gives "pdf", and a name with no dot gives the whole
                            // name.
                            string[] sprName = modelFiles[i].FileName.Split('.');
                            ll.FILE_TYPE = sprName[sprName.Length - 1];

                            // The request object is posted to the upload path on
                            // UrlApiHappyService, and the reply is parsed as a JSON object.
                            string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/UploadRequestOnline/", ll);
                            var jsonDoc = JObject.Parse(jsonDocs);

                            if (jsonDoc != null)
                            {
                                // The reply has two levels: the outer "status" must read "True",
                                // and "output" holds a JSON string that is parsed again to find
                                // "Successed" and "ErrorMessage".
                                if (jsonDoc["status"].ToString() == "True")
                                {
                                    var resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                                    if (resourceSer != null)
                                    {
                                        if (resourceSer["Successed"].ToString() == "True")
                                        {
                                            // Removing an accepted file shifts later entries down,
                                            // so i is decremented to revisit the same index.
                                            // Example: with three files, if index 0 succeeds, i
                                            // becomes -1, the loop raises it to 0, and the
                                            // original second file is sent next.
                                            modelFiles.RemoveAt(i);
                                            i--;
                                        }
                                        else
                                        {
                                            FlagFalse = false;
                                            // A rejected file stays in modelFiles, and the
                                            // server's error text plus the file name is appended
                                            // to Msg.
                                            Msg += resourceSer["ErrorMessage"].ToString() + " " + modelFiles[i].FileName;
                                        }
                                    }
                                    else
                                    {
                                        FlagFalse = false;
                                        Msg += "เกิดข้อผิดพลาดในการส่งไฟล์ " + modelFiles[i].FileName;
                                    }
                                }
                                else
                                {
                                    FlagFalse = false;
                                    Msg += "เกิดข้อผิดพลาดในการส่งไฟล์ " + modelFiles[i].FileName;
                                }


                            }
                            else
                            {
                                FlagFalse = false;
                                Msg += "เกิดข้อผิดพลาดในการส่งไฟล์ " + modelFiles[i].FileName;
                            }
                        }
                        catch
                        {
                            FlagFalse = false;
                            Msg += "เกิดข้อผิดพลาดในการส่งไฟล์ " + modelFiles[i].FileName;
                        }


                    }
                    // Both outcomes rebuild the list. After full success it is empty; after
                    // partial failure only the failed files remain.
                    if (FlagFalse)
                    {
                        await DisplayAlert("แจ้งเตือน", "ส่งไฟล์สำเร็จ", "OK");
                        DisplayFile();
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", Msg, "OK");
                        DisplayFile();
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาแนบไฟล์", "OK");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Hides the loading popup shown at the start, on every path.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Rebuilds the attachment list from modelFiles each time it is called, so the UI always
        /// mirrors the list's current contents and order.
        /// </summary>
        private void DisplayFile()
        {
            // Old rows are cleared first so each file appears once.
            if (StackFileName.Children.Count > 0) StackFileName.Children.Clear();
            foreach (var item in modelFiles)
            {
                // Each row gets a close icon whose BindingContext is the file it removes.
                Image im = new Image()
                {
                    Source = "close",
                    HeightRequest = 25,
                    Margin = new Thickness(5, 0, 10, 0),
                    BindingContext = item
                };

             
                // Tapping the icon removes that row's ModelFile and redraws the list. Each foreach
                // iteration captures its own item, so every icon removes its own file.
                im.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        modelFiles.Remove(item);
                        DisplayFile();
                    })
                });

                // One row per file: the name sits in a star-sized column that takes the spare
                // width, and the close icon sits in an auto-sized column at the right.
                Grid gd = new Grid()
                {
                    BackgroundColor = Color.White                   
                };
                gd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                gd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                gd.Children.Add(new Label { Text = item.FileName, Margin = new Thickness(15, 10, 15, 10) }, 0, 0);
                gd.Children.Add(im, 1, 0);
                StackFileName.Children.Add(gd);
            }

        }

        private void RefreshData()
        {
          
        }

        //*** Override Method
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // When no connection is detected, a popup is pushed and RefreshData is skipped.
            if (!publicClassApi.CheckConnect())
            {
                await this.Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                RefreshData();
            }
        }
        /// <summary>
        /// Upload payload filled once per file in BtSend_Clicked and passed to PostDataApiAsync2.
        /// It carries the user id parsed as a number, the fixed request code "CLAIM", the raw bytes
        /// and the extension taken from the file name.
        /// </summary>
        public class V_UploadReq
        {
            public Int64 Name_id { get; set; }
            public string REQUEST_CODE { get; set; }
            public byte[] DATA_FILE { get; set; }
            public string FILE_TYPE { get; set; }
        }
        //*** End Of Override Method
    }

}
