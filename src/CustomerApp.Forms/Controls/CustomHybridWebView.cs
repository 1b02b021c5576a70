/*
 * A WebView that passes string triples to one registered callback on the main thread, except
 * "PopupTC", which it handles itself. RegisterAction replaces any earlier callback and Cleanup
 * drops it, after which calls are ignored.
 */
using System;

namespace CustomerApp.Controls
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Essentials;
    using CustomerApp.Views;
    using CustomerApp.Utilitys.Extensions;

    //Custom WebView that allows events to be registered from the webpage that is loaded.
    public class CustomHybridWebView : WebView
    {
        System.Action<string, string, string> _action;
        private bool FlagClick = false;

        public CustomHybridWebView()
        {

        }
        public void RegisterAction(Action<string, string, string> callback)
        {
            _action = callback;
        }

        public void Cleanup()
        {
            _action = null;
        }

        public async void InvokeAction(string param1, string param2 , string param3)
        {
            if (param1 == "PopupTC")
            {
                // Goes back one page without animation when the connection check passes, otherwise
                // shows the no-connection popup; the return runs right away, so "PopupTC" never
                // reaches the callback.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (PublicClass.publicClassApi.CheckConnect())
                        await Navigation.PopAsync(false);
                    else
                        await Utilitys.Extensions.PopupExtension.PushPopup(new PopUpInternetPage());
                });

                return;
                
            }
            if (_action == null || (param1 == null && param2 == null && param3 == null))
            {
                return;
            }

            // On the main thread the callback runs at once; otherwise it is queued and runs after
            // InvokeAction has returned.
            if (MainThread.IsMainThread)
                _action(param1, param2, param3);
            else
                MainThread.BeginInvokeOnMainThread(() => _action(param1, param2, param3));
        }
    }
}
