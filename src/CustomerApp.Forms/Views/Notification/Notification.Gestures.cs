/*
 * Handles taps on notification list items. When the device is online it shows a loading popup,
 * marks an unread item as read through UpdateNotiAsync, opens its NotificationDetail page and
 * sends an analytics event. Connection problems and exceptions are shown as alerts, and the popup
 * is hidden on every exit path.
 */
using System;

using Xamarin.Forms;

using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;

using Plugin.Share;

namespace CustomerApp.Views.Notification
{
	public partial class Notification : ContentPage
	{
        private async void NotificationGestureRecognizer_Tapped(object sender, EventArgs e)
            {
            try
            {

                if (Utility.CheckInternetConnection())
                {
                    await PopupExtension.ShowLoading();
                    var args = (TappedEventArgs)e;
                    var dataObject = args.Parameter as NotificationModel;

                    // Only items flagged "N" call the update, and their detail page opens only if
                    // the update succeeds. Any other flag, including null, opens the page
                    // directly.
                    if (dataObject.READ_FLG.IsNotNull() && dataObject.READ_FLG == "N")
                    {
                        var resultAPI = await UpdateNotiAsync(dataObject.NOTI_ID, "READ", "Y");

                        if (resultAPI)
                        {
                            await this.Navigation.PushAsync(new NotificationDetail(dataObject));
                        }
                        else
                        {
                            await this.DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                        }
                    }
                    else
                    {
                        await this.Navigation.PushAsync(new NotificationDetail(dataObject));
                    }

                    // This sits after both branches, so it runs even when the update failed. A
                    // title of "Promo" logs "click-topic-Promo".
                    eventTracker.SendEvent(
                        "notification",
                        Utility.SetFirebaseAnalyticParam("click-topic-" + dataObject.TITLE, "notification")
                    );
                }
                else
                {
                    await this.DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        private void SwipeItem_Invoked(object sender, EventArgs e)
        {
            // The returned task is not awaited.
            this.DisplayAlert("Swipe!", "Invoked", "OK");
        }
    }
}
