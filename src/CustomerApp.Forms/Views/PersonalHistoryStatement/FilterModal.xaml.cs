/*
 * Modal filter form for the personal history statement. It binds the filter object it receives and
 * hides the group-policy controls when there are no group policies. On Search or Cancel it
 * notifies subscribers through MessagingCenter and then closes itself. When offline, both buttons
 * only show an alert, so the modal stays open.
 */
using CustomerApp.Model.PersonalHistoryStatement;
using CustomerApp.Utilitys;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.PersonalHistoryStatement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterModal : ContentPage
    {
        /// <summary>
        /// The same instance serves as BindingContext and as the ApplyFilter message payload.
        /// </summary>
        FilterPersonalHistoryStatement dataFilters;
        public FilterModal(FilterPersonalHistoryStatement dataObjects)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            dataFilters = dataObjects;
            BindingContext = dataFilters;
            // With null input, the group-policy controls keep their XAML visibility.
            if (dataObjects != null)
            {
                // Example: a list with one policy shows the label, stack and box; a null or empty
                // list hides all three.
                bool IsVisible = dataObjects.GroupPolicys != null && dataObjects.GroupPolicys.Any();
                LB_GroupPolicy.IsVisible = IsVisible;
                STKL_GroupPolicy.IsVisible = IsVisible;
                BV_GroupPolicy.IsVisible = IsVisible;
            }
        }

        private async void ButtonSearch_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    // Not a copy: subscribers get the bound object itself.
                    var selectedFilters = dataFilters;
                    MessagingCenter.Send(this, "ApplyFilter", selectedFilters);
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the modal pop, is shown as its message.
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        private async void ButtonCancel_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    // Sent without a payload.
                    MessagingCenter.Send(this, "ClearFilter");
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }
    }
}
