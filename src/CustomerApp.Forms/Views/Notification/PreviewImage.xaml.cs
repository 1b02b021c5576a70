/*
 * Modal page that displays one notification file by using the given file-data object as the
 * binding context. Tapping close pops it off the modal stack it was pushed onto.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;



using CustomerApp.Model;


namespace CustomerApp.Views.Notification
{
    public partial class PreviewImage : ContentPage
    {
        public PreviewImage(NotificationModel_FileData dataObject)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            BindingContext = dataObject;

        }
        private async void Close_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
