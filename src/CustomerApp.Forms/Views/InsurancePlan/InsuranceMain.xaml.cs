/*
 * Builds the insurance product menu page: it sets up the shared tab menu, registers the page with
 * analytics, adjusts layout for Android tablets, and wires a tap handler onto each product tile.
 * Eight tiles follow one pattern: a shared FlagClick gate blocks overlapping taps, the matching
 * calculator page is pushed with a new V_CAL_PREM_MODEL, and then a page-view event goes to the
 * app's tracking API and the analytics service. A ninth tile sends an analytics event and opens an
 * external browser instead. FirstLoad, started from the constructor, may stack a registration
 * popup and a no-connection popup over the page.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CustomerApp.Utilitys;


namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InsuranceMain : ContentPage
	{
		/// <summary>
		/// Assigned in the constructor before FirstLoad runs, because FirstLoad and every tile
		/// handler call it.
		/// </summary>
		private IEventTracker eventTracker;
		/// <summary>
		/// One gate shared by the eight product tiles, so a tap on any of them is ignored while
		/// another tile's page push is still being awaited.
		/// </summary>
		private bool FlagClick = true;
        public InsuranceMain ()
		{
            InitializeComponent();

            // Keeps iOS content out of the notch and home-indicator areas.
            On<iOS>().SetUseSafeArea(true);

            // The current TabMenuModel is passed in and replaced by the returned one, so binding
            // must come after this call to pick up the configured menu.
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsuranceMain", this, true, false, true);
            BindingContext = TabMenuModel;

            // Must precede FirstLoad, which calls SetScreenName on this tracker straight away.
            eventTracker = DependencyService.Get<IEventTracker>();
			// FirstLoad is async void, so it runs synchronously only up to its first await, and
			// the constructor then continues wiring tiles while any popup is shown.
			FirstLoad();

			// Only Android tablets get 80-unit left and right margins; phones and iOS tablets keep
			// the margin set in XAML.
			if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
			{
				main.Margin = new Thickness(80, 0, 80, 0);
			}

			// Each product tile uses this shape; only the pushed page, the TrackMenuValue entry
			// and the analytics label change between tiles.
			tabC00.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
				{
					// A tap that arrives while the gate is closed is dropped, not queued.
					if (FlagClick)
					{
						FlagClick = false;

						// The push is awaited first, so tracking runs only after the navigation
						// task has finished.
						await Navigation.PushAsync(new GuaranteeForFamily(new Model.V_CAL_PREM_MODEL()));
						// Any exception from building or sending the tracking events is swallowed,
						// so the gate reset below still runs.
						try
						{
							var myEvent = new Model.EventTrackingModel()
							{
								Event = Model.TrackEventValue.happy_life_page_view.ToString(),
								FormFields = new Model.EventPageViewModel()
								{
									Menu = Model.TrackMenuValue.insurance.ToString(),
									Action = Model.TrackActionValue.click_from_products.ToString()
								}
							};
							// Not awaited, so the handler moves on without waiting for the
							// tracking request.
							PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
							eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-หลักประกันให้ครอบครัว", "suitable_insurance"));
						}
						catch { }
						// Reopens the gate for all eight product tiles.
						FlagClick = true;
					}
				})
			});
			// Medical-cost tile, tracked under the medical_price menu value.
			tabC02.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
					{
						if (FlagClick)
						{
							FlagClick = false;
							await Navigation.PushAsync(new MedicalPrice(new Model.V_CAL_PREM_MODEL()));
							try
							{
								var myEvent = new Model.EventTrackingModel()
								{
									Event = Model.TrackEventValue.happy_life_page_view.ToString(),
									FormFields = new Model.EventPageViewModel()
									{
										Menu = Model.TrackMenuValue.medical_price.ToString(),
										Action = Model.TrackActionValue.click_from_products.ToString()
									}
								};
								PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
								eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-รักษาพยาบาล", "suitable_insurance"));
							}
							catch { }
							FlagClick = true;
						}
					})
			});
			// Education tile, tracked under the education menu value.
			tabC11.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
					{
						if (FlagClick)
						{
							FlagClick = false;

							await Navigation.PushAsync(new education(new Model.V_CAL_PREM_MODEL()));
							try
							{
								var myEvent = new Model.EventTrackingModel()
								{
									Event = Model.TrackEventValue.happy_life_page_view.ToString(),
									FormFields = new Model.EventPageViewModel()
									{
										Menu = Model.TrackMenuValue.education.ToString(),
										Action = Model.TrackActionValue.click_from_products.ToString()
									}
								};
								PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
								eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-การศึกษา", "suitable_insurance"));
							}
							catch { }
							FlagClick = true;
						}
					})
			});
			// Savings tile, tracked under the saving menu value.
			tabC01.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
				{
					if (FlagClick)
					{
						FlagClick = false;

						await Navigation.PushAsync(new SaveMoney(new Model.V_CAL_PREM_MODEL()));
						try
						{
							var myEvent = new Model.EventTrackingModel()
							{
								Event = Model.TrackEventValue.happy_life_page_view.ToString(),
								FormFields = new Model.EventPageViewModel()
								{
									Menu = Model.TrackMenuValue.saving.ToString(),
									Action = Model.TrackActionValue.click_from_products.ToString()
								}
							};
							PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
							eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-ออมทรัพย์", "suitable_insurance"));
						}
						catch { }
						FlagClick = true;
					}
				})
			});
			// Critical-illness tile, tracked under the death_disease menu value.
			tabC12.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
					{
						if (FlagClick)
						{
							FlagClick = false;

							await Navigation.PushAsync(new Sickness(new Model.V_CAL_PREM_MODEL()));
							try
							{
								var myEvent = new Model.EventTrackingModel()
								{
									Event = Model.TrackEventValue.happy_life_page_view.ToString(),
									FormFields = new Model.EventPageViewModel()
									{
										Menu = Model.TrackMenuValue.death_disease.ToString(),
										Action = Model.TrackActionValue.click_from_products.ToString()
									}
								};
								PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
								eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-โรคร้ายแรง", "suitable_insurance"));
							}
							catch { }
							FlagClick = true;
						}
					})
			});
			// Retirement tile, tracked under the retire menu value.
			tabC13.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
					{
						if (FlagClick)
						{
							FlagClick = false;

							await Navigation.PushAsync(new Retire(new Model.V_CAL_PREM_MODEL()));
							try
							{
								var myEvent = new Model.EventTrackingModel()
								{
									Event = Model.TrackEventValue.happy_life_page_view.ToString(),
									FormFields = new Model.EventPageViewModel()
									{
										Menu = Model.TrackMenuValue.retire.ToString(),
										Action = Model.TrackActionValue.click_from_products.ToString()
									}
								};
								PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
								eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-วางแผนเกษียณ", "suitable_insurance"));
							}
							catch { }
							FlagClick = true;
						}
					})
			});
			// Accident tile, tracked under the accident menu value.
			tabC03.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
					{
						if (FlagClick)
						{
							FlagClick = false;

							await Navigation.PushAsync(new Accident(new Model.V_CAL_PREM_MODEL()));
							try
							{
								var myEvent = new Model.EventTrackingModel()
								{
									Event = Model.TrackEventValue.happy_life_page_view.ToString(),
									FormFields = new Model.EventPageViewModel()
									{
										Menu = Model.TrackMenuValue.accident.ToString(),
										Action = Model.TrackActionValue.click_from_products.ToString()
									}
								};
								PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
								eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-อุบัติเหตุ", "suitable_insurance"));
							}
							catch { }
							FlagClick = true;
						}
					})
			});
			// Tax tile, which pushes the Vat page and is tracked under the tax menu value.
			tabC10.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
					{
						if (FlagClick)
						{
							FlagClick = false;

							await Navigation.PushAsync(new Vat(new Model.V_CAL_PREM_MODEL()));
							try
							{
								var myEvent = new Model.EventTrackingModel()
								{
									Event = Model.TrackEventValue.happy_life_page_view.ToString(),
									FormFields = new Model.EventPageViewModel()
									{
										Menu = Model.TrackMenuValue.tax.ToString(),
										Action = Model.TrackActionValue.click_from_products.ToString()
									}
								};
								PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
								eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-วางแผนภาษี", "suitable_insurance"));
							}
							catch { }
							FlagClick = true;
						}
					})
			});
			// Unlike the product tiles, this one ignores FlagClick, so each tap sends its own
			// event and opens the browser again.
			tabSmartInsure.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
				{
					// Sends only the analytics event; no EventTrackingModel goes to the tracking
					// API for this tile.
					eventTracker.SendEvent("suitable_insurance", Utility.SetFirebaseAnalyticParam("click-insureance_type-smartinsure", "suitable_insurance"));
					// Leaves the app for a browser rather than pushing a page onto Navigation.
					await Utility.OpenExternalBrowser("https://insurer.example/onlineAppHL");
				})
			});
		}
		/// <summary>
		/// Tags the screen for analytics, then runs two checks in order, each able to push a popup
		/// over this page.
		/// </summary>
		private async void FirstLoad()
        {
			eventTracker.SetScreenName("happy_life_club");

			// Only an exact empty string triggers the registration popup; it is pushed without
			// animation.
			if (PublicClass.UserId.MyProperty == "")
			{
				await Navigation.PushPopupAsync(new InsuranceRegisterPopup(),false);
            }

            // Runs only after the registration popup push has finished, so with no user and no
            // connection both popups end up stacked, the connection popup on top.
            if (!PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
        }
    }
}
