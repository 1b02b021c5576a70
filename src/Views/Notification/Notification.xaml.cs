using CustomerApp.AppData;
using CustomerApp.Models.Api;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomerApp.Models.Api.Requests;

namespace CustomerApp.Views.Notification {
  // Learn more about making custom code visible in the Xamarin.Forms previewer
  // by visiting https://aka.ms/xamarinforms-previewer
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class Notification : ContentPage {}
}
