/*
 * Shows a Thai QR payment page for a policy and polls for payment while a countdown runs. The
 * constructor decodes the base64 QR image and starts a one-second timer. Each tick lowers the
 * shared _countSeconds, shows it as mm:ss, and every tenth tick asks the web API whether the order
 * is paid. A paid result zeroes the countdown, stops the timer and opens PaySuccess with true,
 * while the button opens it with false. Every stop swaps in a fresh cancellation source and
 * cancels the old one, so lifecycle and property changes restart the timer without running two at
 * once.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Model.Payment;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

#endregion

namespace CustomerApp.Views.CustomerProfile.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TQPayment
    {
        /// <summary>
        /// Replaced on each stop; a running timer keeps the instance it started with, so cancelling
        /// that instance ends only that timer.
        /// </summary>
        private CancellationTokenSource _CancellationTokenSource;
        private BankPaymentModel _bankPaymentData;
        private string amount = "";
        private bool FlagClick = true;

        public TQPayment(object BankPaymentData)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "TQPayment", this, true, false, false);
            TabMenuModel.ShowHomeBtn = false;
            TabMenuModel.ShowBell = false;
            _bankPaymentData = BankPaymentData as BankPaymentModel;
            amount = _bankPaymentData.amount;
            _CancellationTokenSource = new CancellationTokenSource();
            TimerStart();
            appno.Text = "กรมธรรม์เลขที่ "+_bankPaymentData.Policy;
            label1.Text = "กรุณาชำระเงินก่อน QR Code นี้จะหมดอายุ";
            // The bytes are decoded once; the stream factory wraps them in a new MemoryStream each
            // time the image loads.
            byte[] qr = Convert.FromBase64String(_bankPaymentData.qrcode);
            ImageQR.Source = ImageSource.FromStream(() => new MemoryStream(qr));
            
            ImageQR.HeightRequest = 350;
            ImageQR.MinimumWidthRequest = 240;
            ImageQR.WidthRequest = 240;

            SelectBankPay.Clicked += (s, e) => SelectBankPay_Clicked();
        }

        private void TimerStart()
        {
            int minutes = CountDownMinutes, seconds = CountDownSeconds;

            int realSeconds = (minutes * 60) + seconds;

            // Captured locally so that after TimerStop swaps the field, this callback still sees
            // its own cancelled source and returns false on its next tick.
            CancellationTokenSource cts = _CancellationTokenSource;

            // Local to this start, so each restart begins a new ten-tick polling cycle.
            var countCheck = 0;

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (cts.IsCancellationRequested)
                {
                    return false;
                }
                // From the initial 600, the first tick leaves 599 and shows 09:59; a restart does
                // not reset the count, so remaining time carries over.
                _countSeconds -= 1;
                countCheck += 1;
                var t = TimeSpan.FromSeconds(_countSeconds);
                CountDownTime.Text = string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);

                if (countCheck == 10)
                {
                    countCheck = 0;
                    CheckTransction();
                }


                // Returning true keeps the timer running; once the count reaches 0 it returns
                // false and the timer ends.
                if (_countSeconds > 0)
                {
                    return Convert.ToBoolean(_countSeconds);
                }
                return false;
            });
        }

        private void TimerStop()
        {
            // Atomically installs a fresh source for the next start and cancels the one the
            // current timer captured.
            Interlocked.Exchange(ref _CancellationTokenSource, new CancellationTokenSource()).Cancel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Stopping before starting keeps a single timer; at zero, as after a paid result, no
            // timer is restarted.
            if (_countSeconds > 0)
            {
                TimerStop();
                TimerStart();
            }
        }

        protected override void OnDisappearing()
        {
            // Also stops polling while the page is hidden, including after navigating to
            // PaySuccess.
            TimerStop();
            base.OnDisappearing();
        }

        #region Properties

        public static readonly BindableProperty CountDownMinutesProperty = BindableProperty.Create(nameof(CountDownMinutes), typeof(int), typeof(TQPayment), 0, BindingMode.TwoWay, propertyChanged: OnTimerTimeChanged);
        public static readonly BindableProperty CountDownSecondsProperty = BindableProperty.Create(nameof(CountDownSeconds), typeof(int), typeof(TQPayment), 0, BindingMode.TwoWay, propertyChanged: OnTimerTimeChanged);
        public static readonly BindableProperty TimerCancelProperty = BindableProperty.Create(nameof(TimerCancel), typeof(bool), typeof(TQPayment), false, BindingMode.TwoWay, propertyChanged: OnTimerCancelChanged);
        #endregion

        #region Helper Methods

        private static void OnTimerCancelChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((TQPayment)bindable).TimerStop();
        }

        /// <summary>
        /// A change to minutes or seconds restarts the timer, but _countSeconds is left as it is.
        /// </summary>
        private static void OnTimerTimeChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((TQPayment)bindable).TimerStop();
            ((TQPayment)bindable).TimerStart();
        }
        #endregion

        #region Properties

        public int CountDownMinutes
        {
            get => (int)GetValue(CountDownMinutesProperty);
            set => SetValue(CountDownMinutesProperty, value);
        }

        public int CountDownSeconds
        {
            get => (int)GetValue(CountDownSecondsProperty);
            set => SetValue(CountDownSecondsProperty, value);
        }

        public bool TimerCancel
        {
            get => (bool)GetValue(TimerCancelProperty);
            set => SetValue(TimerCancelProperty, value);
        }
        #endregion

        private async void CheckTransction()
        {
            var dataDic = new Dictionary<string, string>();
            try
            {
                // Added before the call so the error log below carries the reference even if the
                // API call throws.
                dataDic.Add("PaymentRef.", _bankPaymentData.orderRef);
                ThaiQRTransaction response = await publicClassApi.WebApiPaymentThaiQRCheckTransaction(_bankPaymentData.orderRef);
                if (response != null && response.Success)
                {
                    if(response.SUCCESS_FLG.IsNotNull())
                    {
                        if (response.SUCCESS_FLG == "Y")
                        {
                            // Zeroing the count keeps OnAppearing from restarting the timer when
                            // the user comes back to this page.
                            _countSeconds = 0;
                            TimerStop();
                            await Navigation.PushAsync(new PaySuccess(amount, true), false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the payment reference and shown to the user; the
                // timer keeps running, so polling retries ten ticks later.
                var processSentry = publicClassApi.SendLogSentry("thai-qr-payment-check-transaction", ex, dataDic);
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
        }

        #region variable
        int _countSeconds = 600;
        #endregion

        private async void SelectBankPay_Clicked()
        {
            // Repeat taps are ignored until the push has finished.
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new PaySuccess(amount, false), false);
                FlagClick = true;
            }
        }
    }
}
