/*
 * Lets the user edit the electronic document filter bound to this page and reports the result
 * through MessagingCenter. Search sends the edited filter under "ApplyFilter", while Cancel sends
 * "ClearFilter" with no payload. Both buttons close the modal only when the connection check
 * passes; otherwise they show an alert and the page stays open.
 */
using CustomerApp.Model.ElectronicDocument;
using CustomerApp.Utilitys;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.ElectronicDocument
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterModal : ContentPage
    {
        FilterElectronicDocument dataFilters;
        public FilterModal(FilterElectronicDocument dataObjects)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            dataFilters = dataObjects;

            // The XAML bindings write user edits into dataFilters, which is the object Search
            // sends.
            this.BindingContext = dataFilters;
        }

        private async void ButtonSearch_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Utilitys.Utility.CheckInternetConnection())
                {
                    var dataObject = dataFilters;
                    // Only subscribers registered for sender FilterModal with argument
                    // FilterElectronicDocument receive this.
                    MessagingCenter.Send<FilterModal, FilterElectronicDocument>(this, "ApplyFilter", dataObject);
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");
                }
            }
            catch (Exception ex)
            {
                // Because the handler is async void, any exception must be caught here rather than
                // escape.
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        private async void ButtonCancel_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Utilitys.Utility.CheckInternetConnection())
                {
                    var dataObject = dataFilters;
                    // With no argument type, this reaches only subscribers registered as
                    // Subscribe<FilterModal> with "ClearFilter".
                    MessagingCenter.Send<FilterModal>(this, "ClearFilter");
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
