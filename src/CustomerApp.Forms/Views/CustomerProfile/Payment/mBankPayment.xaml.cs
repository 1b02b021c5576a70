/*
 * Runs a mobile-banking payment page that asks a server for the status of one order and opens a
 * result page once the status settles. The constructor stores the order reference, pay option and
 * process status, then checks the status once. An IN_PROGRESS answer starts a one-second timer
 * that checks again every ten ticks until _countSeconds runs out. SUCCESS, EXPIRED, CANCELLED,
 * FAILED or a false status cancel the timer and push PaySuccess. The bindable countdown and cancel
 * properties restart or cancel the timer through a shared CancellationTokenSource.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Newtonsoft.Json;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Payment
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class mBankPayment : ContentPage
	{
		CancellationTokenSource _CancellationTokenSource;
		string payOption = string.Empty, orderRef = string.Empty, processStatus = string.Empty, amount = string.Empty;
		/// <summary>
		/// Each tick takes one from this, so the timer runs at most 600 ticks, about ten minutes,
		/// and checks the server about 60 times.
		/// </summary>
		int _countSeconds = 600;
		/// <summary>
		/// Set on the first start and never cleared, so repeated IN_PROGRESS answers do not start a
		/// second timer.
		/// </summary>
		bool timerStart = false;
		public mBankPayment(string OrderRef, string PayOption, string ProcessStatus)
		{
			InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
			TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "mBankPayment", this, true, false, false);
			TabMenuModel.ShowHomeBtn = false;
			TabMenuModel.ShowBell = false;
			orderRef = OrderRef;
			payOption = PayOption;
			processStatus = ProcessStatus;
			_CancellationTokenSource = new CancellationTokenSource();
			CheckTransction();
		}
		void TimerStart()
		{
			int minutes = CountDownMinutes;
			int seconds = CountDownSeconds;
			int timer = (minutes * 60) + seconds;
			// Keeps this timer's own source, so a later TimerStop, which replaces the field, still
			// cancels this loop.
			CancellationTokenSource cancelToken = _CancellationTokenSource;
			int countCheck = 0;
			timerStart = true;
			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				if (cancelToken.IsCancellationRequested)
				{
					return false;
				}
				_countSeconds--;
				countCheck++;

				// Ticks 10, 20, 30 and so on each trigger a server check, about every ten seconds.
				if (countCheck == 10)
				{
					countCheck = 0;
					CheckTransction();
				}
				// Returning true keeps Device.StartTimer repeating and false ends it; any positive
				// count converts to true.
				if (_countSeconds > 0)
				{
					return Convert.ToBoolean(_countSeconds);
				}
				else
				{
					return false;
				}
			});
		}

		void TimerStop()
		{
			// Puts a fresh source in place atomically, so the next TimerStart gets an uncancelled
			// token, then cancels the old one; its callback returns false on the next tick.
			CancellationTokenSource cancelToken = Interlocked.Exchange(ref this._CancellationTokenSource, new CancellationTokenSource());
			cancelToken.Cancel();
		}

		public static readonly BindableProperty CountDownMinutesProperty =
		BindableProperty.Create("CountDownMinutes", typeof(int), typeof(mBankPayment), 0, BindingMode.OneWay, null, OnTimerTimeChanged);

		public static readonly BindableProperty CountDownSecondsProperty =
		BindableProperty.Create("CountDownSeconds", typeof(int), typeof(mBankPayment), 0, BindingMode.OneWay, null, OnTimerTimeChanged);

		public static readonly BindableProperty TimerCancelProperty =
		BindableProperty.Create("TimerCancel", typeof(bool), typeof(mBankPayment), false, BindingMode.OneWay, null, OnTimerCancelChanged);

		private static void OnTimerCancelChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			(bindable as mBankPayment).TimerStop();
		}

		/// <summary>
		/// Any change to minutes or seconds cancels the running timer and starts a new one.
		/// </summary>
		private static void OnTimerTimeChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			(bindable as mBankPayment).TimerStop();
			(bindable as mBankPayment).TimerStart();
		}

		// Utility properties which the main app can use to maintain state

		public int CountDownMinutes
		{
			get { return (int)GetValue(CountDownMinutesProperty); }
			set { SetValue(CountDownMinutesProperty, value); }
		}

		public int CountDownSeconds
		{
			get { return (int)GetValue(CountDownSecondsProperty); }
			set { SetValue(CountDownSecondsProperty, value); }
		}

		public bool TimerCancel
		{
			get { return (bool)GetValue(TimerCancelProperty); }
			set { SetValue(TimerCancelProperty, value); }
		}

		private async void CheckTransction()
		{
			MBankPaymentTran param = new MBankPaymentTran();
			param.PAY_OPTION = publicClassApi.EncryptQueryString(payOption);
			param.ORDER_REF = publicClassApi.EncryptQueryString(orderRef);
			// PROCESS_STATUS is sent only when a value was given.
			if (!string.IsNullOrEmpty(processStatus))
			{
				param.PROCESS_STATUS = publicClassApi.EncryptQueryString(processStatus);
			}
			var dataEvent = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/checkMBankPaymentTran/", param);
			var MBankPayment = JsonConvert.DeserializeObject<PaymentResultModel_Res>(dataEvent);
			if (MBankPayment.status)
			{
				if (MBankPayment.output != null)
				{
					if (MBankPayment.output.paymentStatus.ToUpper().Equals("SUCCESS"))
					{
						if (timerStart)
						{
							// Zeroing the count also ends the timer through the countdown check.
							_countSeconds = 0;
							TimerStop();
						}
						// Formats with two decimals, for example 1500 becomes "1,500.00" under a
						// culture that groups with commas.
						amount = MBankPayment.output.paymentAmount.ToString("N2");
						await Navigation.PushAsync(new PaySuccess(amount, true), false);
					}
					else if (MBankPayment.output.paymentStatus.ToUpper().Equals("IN_PROGRESS"))
					{
						if (!timerStart)
						{
							TimerStart();
						}
					}
					else if (MBankPayment.output.paymentStatus.ToUpper().Equals("EXPIRED") || MBankPayment.output.paymentStatus.ToUpper().Equals("CANCELLED") || MBankPayment.output.paymentStatus.ToUpper().Equals("FAILED"))
					{
						if (timerStart)
						{
							_countSeconds = 0;
							TimerStop();
						}
						// Passes whatever amount holds, which is empty unless a success set it.
						await Navigation.PushAsync(new PaySuccess(amount, false), false);
					}
				}
			}
			else
			{
				// A false status is treated as a failed payment.
				if (timerStart)
				{
					_countSeconds = 0;
					TimerStop();
				}
				await Navigation.PushAsync(new PaySuccess(amount, false), false);
			}
		}
	}
}
