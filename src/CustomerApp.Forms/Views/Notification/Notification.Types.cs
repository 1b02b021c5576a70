/*
 * Declares a private two-value enum nested in the Notification page, so only code in that page's
 * partial class can use it.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using Acr.UserDialogs;

using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Controller;


using Plugin.XamarinFormsSaveOpenPDFPackage;

namespace CustomerApp.Views.Notification
{
    public partial class Notification : ContentPage
    {
        enum TypeNotification
        {
            Information,
            Notification
        }

    }
}
