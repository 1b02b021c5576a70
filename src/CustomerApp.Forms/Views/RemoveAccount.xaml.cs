/*
 * Deletes the signed-in account through a web view. The constructor checks connectivity, then
 * loads the deletion URL with a bearer token header. Each finished navigation is checked for a
 * completion or cancel marker in the URL. On completion the page stops notifications, forces
 * logout, refreshes the topic and badge, then shows a login popup and leaves. On cancel it alerts
 * and pops.
 */
using System;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Views.LogIn;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoveAccount : ContentPage
    {
        public RemoveAccount(TokenTicketResponse dataModel)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            // With no connection the web view never gets a URL, so the page stays empty behind the
            // popup. The push is not awaited because a constructor cannot await.
            if (!publicClassApi.CheckConnect())
            {
                Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                WebView_DeleteAccount.SetHeader("Authorization", "Bearer " + dataModel.AccessToken);
                WebView_DeleteAccount.HorizontalOptions = LayoutOptions.FillAndExpand;
                WebView_DeleteAccount.VerticalOptions = LayoutOptions.FillAndExpand;
                WebView_DeleteAccount.Uri = dataModel.Url;
            }

        }
        private async void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        private async void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                // Contains is case-sensitive and matches anywhere in the URL, including the query
                // string.
                if (e.Url.Contains("CompleteRemoveAccount"))
                {
                    await DisplayAlert("แจ้งเตือน", "ท่านได้ทำการลบบัญชีผู้ใช้งานสำเร็จ", "ตกลง");
                    
                    // The notification config stop runs only on Android.
                    if(Device.RuntimePlatform == "Android")
                        DependencyService.Get<IStartNotiConfig>().StopNotiConfig();

                    await FirebasePushNotification.UnregisterDevice();
                    ForceLogOut.ForceLogOutFunc();
                    FirebasePushNotification.SubScribeMASTopic();
                    CustomerApp.Controller.MainControl.ChangeBadge();

                    PopupLoginPage Nav = new PopupLoginPage(0, "NewMenuPage");

                    // The login popup is pushed before this page is popped, so it stays over
                    // whatever page lies beneath. PopAsync(false) removes this page without
                    // animation.
                    await Navigation.PushPopupAsync(Nav, true);
                    await Navigation.PopAsync(false);
                }
                else if (e.Url.Contains("CancelRemoveAccount"))
                {
                    await DisplayAlert("แจ้งเตือน", "ท่านได้ทำการยกเลิกการลบบัญชีผู้ใช้งาน", "ตกลง");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the alerts, logout or navigation steps is shown as an alert
                // message. This keeps it from escaping the async void handler.
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
            }
        }
    }
}
