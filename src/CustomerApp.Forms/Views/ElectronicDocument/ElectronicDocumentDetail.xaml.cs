/*
 * Shows one electronic document's detail page and lets the user open its file as an in-app PDF
 * preview. The constructor builds the page's tab menu and stores the given document on it. The
 * download tap handler instead takes the document from the tap gesture's parameter, fetches its
 * file by token, and passes the bytes to the PDF preview helper.
 */
using Acr.UserDialogs;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Model.ElectronicDocument;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.ElectronicDocument
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElectronicDocumentDetail : ContentPage
    {
        public ElectronicDocumentDetail(CustomerApp.Model.ElectronicDocument.ElectronicDocument dataObject)
        {
            InitializeComponent();
            // Keeps page content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ElectronicDocument Detail", this, true, false, false);
            TabMenuModel.dataObject = dataObject;
        }

        private async void ButtonDownload_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Utilitys.Utility.CheckInternetConnection())
                {
                    var args = (TappedEventArgs)e;
                    // A parameter of another type gives null here, so reading FileToken throws and
                    // the inner catch handles it.
                    var dataObject = args.Parameter as CustomerApp.Model.ElectronicDocument.ElectronicDocument;

                    UserDialogs.Instance.ShowLoading("Downloading...");

                    try
                    {
                        ElectronicDocumentFile dataFile = await publicClassApi.WebApiDownloadElectronicDocument(dataObject.FileToken);
                        using (MemoryStream stream = new MemoryStream(dataFile.FileByte))
                        {
                            await Utility.PDFPreview(dataFile.FileName, dataFile.ContentType, stream, PDFOpenContext.InApp);
                            // The loading dialog is hidden only once the preview call returns; the
                            // catch below hides it when any step fails.
                            UserDialogs.Instance.HideLoading();
                        };
                    }
                    catch (Exception fileEx)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Alert", fileEx.Message, "OK");
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");
                }
            }
            catch (Exception ex)
            {
                // Catches failures raised before the loading dialog appears, such as the cast of
                // the event args.
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            
        }
    }
}
