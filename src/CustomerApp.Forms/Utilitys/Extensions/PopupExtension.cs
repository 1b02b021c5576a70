using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CustomerApp.Utilitys.Extensions
{
    public class PopupExtension
    {
        public PopupExtension()
        {
        }
        /// <summary>
        /// Shows the loading.
        /// </summary>
        public static async Task ShowLoading()
        {
            // There is no await, so the returned task is already complete once the dialog is
            // shown.
            UserDialogs.Instance.ShowLoading("Loading...");
        }

        /// <summary>
        /// Hides the loading.
        /// </summary>
        public static async Task HideLoading()
        {
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Pushs the popup.
        /// </summary>
        /// <param name="page">Page.</param>
        public static async Task PushPopup(PopupPage page)
        {
            await PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// Closes All popup.
        /// </summary>
        public static async Task CloseAllPopUp()
        {
            // Removes every popup on the stack, not only the top one.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
