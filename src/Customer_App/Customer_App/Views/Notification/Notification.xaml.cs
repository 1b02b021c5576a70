/*
 * Handles incremental loading for two lists on a notification page. When either list nears its
 * end, the matching handler reloads data, reapplies that list's selection step, and shows any
 * failure in an alert. Each handler detaches itself while its load runs and reattaches afterward.
 */
using Acr.UserDialogs;
using System;
using System.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomerApp.Models;
using CustomerApp.Views.InformationCovid19;
using Plugin.FirebasePushNotification;
using CustomerApp.Models.HomeModel;
using CustomerApp.Views.DetaliNotification;
using System.Net.NetworkInformation;
using CustomerApp.Views.Activity;

namespace CustomerApp.Views.Notification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notification : ContentPage
    {

        public class V_NOTIFICATION_UPDATE_MODEL
        {
            public string NAME_ID { get; set; }
            public string TASK { get; set; }
            public string NOTI_ID { get; set; }
            public string TASK_FLG { get; set; }
        }
        private async void ListInformation_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // Detaching first stops the threshold event from starting a second, overlapping load
            // while this one awaits; the finally block reattaches it even if loading throws.
            ResultInformation.RemainingItemsThresholdReached -= ListInformation_RemainingItemsThresholdReached;
            try
            {
                await RefreshDataAsync(false);
                SelectedInformation();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                ResultInformation.RemainingItemsThresholdReached += ListInformation_RemainingItemsThresholdReached;
            }
            // Reached after a successful load or a displayed error, so the information panel's
            // refresh spinner is cleared either way.
            PanelRefresh_Information.IsRefreshing = false;

        }
        private async void ListNotification_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // Same guard as the information list: without it, scrolling during the await could
            // fire repeated loads.
            ResultNotification.RemainingItemsThresholdReached -= ListNotification_RemainingItemsThresholdReached;
            try
            {
                await RefreshDataAsync(false);
                SelectedNotifications();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                ResultNotification.RemainingItemsThresholdReached += ListNotification_RemainingItemsThresholdReached;
            }
            PanelRefresh_Notification.IsRefreshing = false;

        }
    }
}
