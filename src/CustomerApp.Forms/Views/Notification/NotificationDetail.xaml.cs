/*
 * Shows a single notification. The constructor reads the passed model to decide which optional
 * controls appear: an action button with an icon and title, an image loaded from the file URL, and
 * a PDF button. The tap handlers do not reuse the constructor's model. They read it back from the
 * tap's Parameter, so if that is missing or of another type, the action and PDF handlers silently
 * do nothing. Because the handlers are async void, each one catches its own exceptions and shows
 * them as an alert.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using System.IO;
using System.Net.Http;
using Acr.UserDialogs;

using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;

using Plugin.XamarinFormsSaveOpenPDFPackage;


namespace CustomerApp.Views.Notification
{
    public partial class NotificationDetail : ContentPage
    {
        public NotificationDetail(NotificationModel dataObject)
		{

			InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // The menu helper returns the model used for this page, and the notification is
            // attached to it afterwards.
            TabMenuModel = Controller.MainControl.SetResposiveMainMenuEm(TabMenuModel, this.Navigation, "NotificationDetail", this, true, false, false);
            TabMenuModel.dataObject = dataObject;

            if (dataObject.IsShowActionButton())
            {
                ButtonAction.IsVisible = true;

                // Url and DeepLink each get their own icon glyph, and any other action type falls
                // back to a third one.
                if (dataObject.ACTION_TYPE == "Url")
                {
                    Icon_ActionButton.Text = "\uf57d";
                }
                else if (dataObject.ACTION_TYPE == "DeepLink")
                { 
                    Icon_ActionButton.Text = "\uf08e";
                }
                else
                {
                    Icon_ActionButton.Text = "\uf0c1";
                }

                LB_ActionButton.Text = dataObject.ACTION_TITLE;
            }

            if (dataObject.IsShowFileDataImage())
            {
                ImageFileData.IsVisible = true;
                ImageFileData.IsAnimationPlaying = dataObject.IsShowFileDataImageGif();
                // The Uri constructor throws if FILE_URL is null or not a valid absolute URI, and
                // that exception leaves the constructor uncaught.
                ImageFileData.Source = new UriImageSource
                {
                    Uri = new Uri(dataObject.FILE_DATA.FILE_URL),
                    CachingEnabled = true
                };

                // Only Android switches the image to fill and expand vertically; other platforms
                // keep the layout set in XAML.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    ImageFileData.VerticalOptions = LayoutOptions.FillAndExpand;
                }
            }

            if (dataObject.IsShowFileDataPdf())
            {
                ButtonViewFilePdf.IsVisible = true;
            }
        }


        private async void ButtonAction_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A direct cast, so a non-tap event throws InvalidCastException, which the outer
                // catch turns into an alert.
                TappedEventArgs args = (Xamarin.Forms.TappedEventArgs)e;
                NotificationModel dataObject = args.Parameter as NotificationModel;

                if (dataObject != null
                    && dataObject.IsShowActionButton()
                    )
                {
                    if (dataObject.ACTION_TYPE == "Url")
                    {
                        await Utility.OpenExternalBrowser(dataObject.ACTION_URL);
                    }
                    else if (dataObject.ACTION_TYPE == "DeepLink")
                    {
                        await AppLinkFunction.RedirectPages(true, dataObject.ACTION_URL);
                    }
                    else
                    {
                        // This is reached when IsShowActionButton is true but the type is neither
                        // Url nor DeepLink, and the catch below shows this message.
                        throw new Exception("ActionType Not Support!");
                    }
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void ButtonViewFilePdf_Clicked(object sender, EventArgs e)
        {
            try
            {
                TappedEventArgs args = (Xamarin.Forms.TappedEventArgs)e;
                NotificationModel dataObject = args.Parameter as NotificationModel;

                if (dataObject != null
                    && dataObject.IsShowFileDataPdf()
                    )
                {
                    // The loading overlay must be hidden on both paths: after the preview returns
                    // on success, and in the inner catch on failure.
                    UserDialogs.Instance.ShowLoading("Downloading...");

                    try
                    {
                        var fileResult = await publicClassApi.DownloadFilePdf(dataObject.FILE_DATA.FILE_URL);

                        // The stream wraps the downloaded bytes and is disposed only after the
                        // awaited preview completes.
                        using (MemoryStream stream = new MemoryStream(fileResult))
                        {
                            await Utility.PDFPreview("Notification_Document.pdf", "application/pdf", stream, PDFOpenContext.InApp);
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    catch (Exception fileEx)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", fileEx.Message, "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }


        private async void PreviewImage_Clicked(object sender, EventArgs e)
        {
            try
            {
                TappedEventArgs args = (Xamarin.Forms.TappedEventArgs)e;
                // A parameter of another type yields null, which is passed on to PreviewImage
                // unchanged.
                NotificationModel_FileData dataObject = args.Parameter as NotificationModel_FileData;

                await Navigation.PushModalAsync(new PreviewImage(dataObject));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

    }
}
