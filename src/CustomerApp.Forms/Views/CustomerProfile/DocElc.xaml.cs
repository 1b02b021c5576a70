/*
 * Code-behind for a page of document menu entries. Each entry opens either an external web page in
 * the device browser or a pushed page in the app. The constructor builds the shared header menu
 * and attaches a tap recognizer to each menu label. Tap handlers share one FlagClick guard. Most
 * handlers also send a page-view tracking event whose Menu value tells the entries apart. On each
 * appearance the page runs an opening animation, then checks connectivity and login before
 * refreshing.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocElc : ContentPage
    {

        /// <summary>
        /// Shared by every tap handler: each handler sets it false before acting and true again
        /// before returning. It only blocks a second tap that arrives while a handler is still
        /// running its synchronous part.
        /// </summary>
        private bool FlagClick = true;

        public DocElc() 
        {
            InitializeComponent();

            // Keeps iOS content inside the safe area, clear of the notch and home indicator.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            #region Header
            // The header menu is built by the shared controller, which gets the current model,
            // this page's Navigation, the page's name, the page itself and three flags. Its return
            // value replaces TabMenuModel, so the assignment is needed for the built menu to take
            // effect.
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "DocElc", this, true, false, false);
            #endregion

            #region หนังสือรับรองการชำระเบี้ยประกัน
            // Labels have no tap event of their own, so each menu label gets its own
            // TapGestureRecognizer wired to its handler. A label left out of this list does not
            // respond to taps from here.
            TapGestureRecognizer tap_LbMsTerm = new TapGestureRecognizer();
            tap_LbMsTerm.Tapped += Menu1_Tapped;
            LbMenu1.GestureRecognizers.Add(tap_LbMsTerm);
            #endregion

            #region ใบแจ้งกำหนดชำระเบี้ยประกัน
            TapGestureRecognizer tap_LbMsTeamHelath = new TapGestureRecognizer();
            tap_LbMsTeamHelath.Tapped += Menu2_Tapped;
            LbMenu2.GestureRecognizers.Add(tap_LbMsTeamHelath);
            #endregion

            #region อีเล็กทรอนิกส์สัญญา
            TapGestureRecognizer tap_LbSearchName = new TapGestureRecognizer();
            tap_LbSearchName.Tapped += LbElectronicContract_Tapped;
            LbElectronicContract.GestureRecognizers.Add(tap_LbSearchName);
            #endregion

            #region อีเล็กทรอนิกส์ใบเสร็จ
            TapGestureRecognizer tap_LbSearch = new TapGestureRecognizer();
            tap_LbSearch.Tapped += RbElectronicContract_Tapped;
            RbElectronicContract.GestureRecognizers.Add(tap_LbSearch);
            #endregion

            #region รายงานการซื้อขายหน่วยลงทุน
            TapGestureRecognizer tap_LbCancel = new TapGestureRecognizer();
            tap_LbCancel.Tapped += PurchaseLetter_Tapped;
            PurchaseLetter.GestureRecognizers.Add(tap_LbCancel);
            #endregion

            #region รายงานสถานะทางการเงิน
            TapGestureRecognizer tap_LbFormE = new TapGestureRecognizer();
            tap_LbFormE.Tapped += AccountStatement_Tapped;
            AccountStatement.GestureRecognizers.Add(tap_LbFormE);
            #endregion
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Animates the page on top of the navigation stack; with three pages pushed, the index
            // is 3 - 1 = 2.
            await PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            // When there is no connection, an offline popup is shown instead, and the login check
            // and refresh are skipped for this appearance.
            if (!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                PublicClass.FunctionLogin function = new PublicClass.FunctionLogin();
                // Data is refreshed only when the login helper returns true for this Navigation.
                if (function.ShowNavigationLogin(Navigation))
                {
                    RefreshData();
                }
            }

        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // On an empty stack, Count - 1 would be -1 and the indexer would throw, so the closing
            // animation runs only when at least one page remains.
            if (Navigation.NavigationStack.Count > 0)
                await PublicClass.AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }

        private void RefreshData()
        {
        }

        private void Menu1_Tapped(object sender, EventArgs e)
        {
            // Skipped when FlagClick is false, so the tap is ignored without opening anything or
            // logging an event.
            if (FlagClick)
            {
                FlagClick = false;
                // Opens the page in the system browser rather than inside the app.
                Device.OpenUri(new Uri("https://www.insurer.example/PaymentCertificate/"));
                // The Event and the Action are the same in every handler; only Menu, taken from an
                // enum name through ToString, tells the entries apart in tracking data.
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.certificate_payment.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                // Started without await, so the handler moves on to reset FlagClick without
                // waiting for the tracking call to finish.
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }

        private void Menu2_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://edocument.insurer.example/SmartCustomerEdocument/Home/"));

                // Logged under the premium_payment menu value with the same Action as the
                // certificate entry.
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.premium_payment.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }

        private void Menu3_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://insurer.example/th/PersonalCustomers/Download"));

                // Logged under the e_form menu value.
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.e_form.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }

        private void LbElectronicContract_Tapped(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // Pushes the electronic contract page without a transition animation. The push is
                // not awaited, so FlagClick is back to true before the new page has finished
                // appearing.
                Navigation.PushAsync(new ElectronicContract(), false);
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.e_policy.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }

        private void RbElectronicContract_Tapped(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Navigation.PushAsync(new EreceiptContract(), false);
                // Logged under the e_receipt menu value.
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.e_receipt.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }

        /// <summary>
        /// Opens its page in the browser but, unlike the other handlers, sends no tracking event.
        /// </summary>
        private void UnitLinkForm_Tapped(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://portal.insurer.example:8888/th/PersonalCustomers?id=59"));
                FlagClick = true;
            }
        }

        private void LbEloneContract_Tapped(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // Pushes EloneContract and logs under e_policy, the same menu value used for the
                // electronic contract, purchase letter and account statement entries.
                Navigation.PushAsync(new EloneContract(), false);
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.e_policy.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }

        private void PurchaseLetter_Tapped(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Navigation.PushAsync(new PurchaseLetter(), false);
                // Shares the e_policy menu value, so tracking alone cannot tell this entry apart
                // from the other e_policy entries.
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.e_policy.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }

        private void AccountStatement_Tapped(object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // Pushes AccountStatement without animation and, like the other pushed pages, does
                // not wait for navigation to complete.
                Navigation.PushAsync(new AccountStatement(),false);
                Model.EventTrackingModel model = new Model.EventTrackingModel()
                {
                    Event = Model.TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new Model.EventPageViewModel()
                    {
                        Menu = Model.TrackMenuValue.e_policy.ToString(),
                        Action = Model.TrackActionValue.click_from_certificate_payment.ToString()
                    }
                };
                PublicClass.publicClassApi.EventTrackingApiAsync(model);
                FlagClick = true;
            }
        }
    }
}
