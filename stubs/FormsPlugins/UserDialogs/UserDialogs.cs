// Stand-in for Acr.UserDialogs: the loading state the device shows, alerts that wait on the device's answer, toasts logged on the phone.
using System;
using System.Threading.Tasks;
using CustomerApp.Stubs;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public string LoadingTitle { get; private set; }

        public bool IsLoading => LoadingTitle != null;

        public void ShowLoading(string title) => LoadingTitle = title ?? "";

        public void HideLoading() => LoadingTitle = null;

        public Task AlertAsync(string message, string title, string okText) => Application.Current.MainPage.DisplayAlert(title, message, okText);

        public void Toast(string title, TimeSpan dismissTimer) => Phone.Do("toast: " + title);
    }
}

namespace Acr.UserDialogs.Image { class Imported { } }
