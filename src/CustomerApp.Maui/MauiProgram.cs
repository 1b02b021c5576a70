/*
 * Builds the MAUI application in one fluent chain on MauiAppBuilder: the App type, the toolkit,
 * popup and map support, the custom control handlers, the app's services and its view and view
 * model pairs. Platform singletons are added after the chain, and then the host is built.
 * ConfigureServices and ConfigureViews are private extension methods. Each adds registrations to
 * the shared builder.Services collection and returns the builder so the chain can continue. Every
 * registration has to happen before Build turns the collection into the app's service provider,
 * and only after that is the provider handed to Resolver through UseResolver.
 */
using Auth0.AuthenticationApi;
using CommunityToolkit.Maui;
using CustomerApp.Controls;
using CustomerApp.Handlers;
using CustomerApp.Handlers.Controls;
using CustomerApp.Handlers.HybridWevView;
using CustomerApp.Handlers.ImageSource;
using CustomerApp.Platforms.Android.Renderers;
using CustomerApp.Views;
using CustomerApp.ViewModels;
using CustomerApp.Services.AccountService;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.AuthenticationService;
using CustomerApp.Services.BranchService;
using CustomerApp.Services.NotificationService;
using CustomerApp.Services.SecurityService;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SupportService;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.ImageService;
using CustomerApp.Cache;
using CustomerApp.Services.ConfigService;
using CustomerApp.Services.SalesAgreementService;
using CustomerApp.Services.ProductsService;
using CustomerApp.Services.ValuationService;
using CustomerApp.Services.Telephony;
using CustomerApp.Services.UpdateService;
using CustomerApp.SecureStorage;
using CustomerApp.Services.BookingService;
using CustomerApp.Services.ChargeService;
using CustomerApp.Services.UI;
using CustomerApp.Services.AppLifecycleService;
using CustomerApp.Services.ReviewService;
using CustomerApp.Services.LocationService;
using SkiaSharp.Views.Maui.Handlers;
using Mopups.Hosting;
using CustomerApp.Extensions;
using CustomerApp.DateTimeProvider;
using CustomerApp.Services.Api;
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Services;


namespace CustomerApp;

public static class MauiProgram
{
	/// <summary>
	/// The AddSingleton calls after the fluent chain only have to come before Build, like the
	/// others. Their order among the other registrations doesn't matter, because the container
	/// isn't created until then.
	/// </summary>
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder()
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureMopups()
			.UseMauiMaps()
			.ConfigureMauiHandlers(handlers =>
			{
				// Each AddHandler maps a control type to the handler class MAUI uses to create and
				// update the native view for instances of that type.
				handlers.AddHandler<FrameButton, FrameButtonHandler>();
				handlers.AddHandler<PlainEntry, PlainEntryHandler>();
				handlers.AddHandler<PlainEditor, PlainEditorHandler>();
				handlers.AddHandler<HybridWebView, HybridWebViewHandler>();
				// TabbedPage is the stock MAUI type, so this mapping applies to every TabbedPage
				// and to any subclass that has no mapping of its own.
				handlers.AddHandler<TabbedPage, ExtendedTabbedPageRenderer>();
			})
			.ConfigureServices()
			.ConfigureViews();

		// These platform APIs are registered as ready-made instances, so the container hands that
		// same object to every consumer instead of constructing one. Services and view models can
		// then take them as constructor parameters instead of reaching for the static Default or
		// Current properties.
		builder.Services.AddSingleton(Preferences.Default);
		builder.Services.AddSingleton(Connectivity.Current);
		// Registered under IMessenger so code that asks for the interface gets the shared
		// WeakReferenceMessenger.Default. That messenger holds recipients through weak references,
		// so a subscriber that is never unregistered can still be garbage collected.
		builder.Services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
		builder.Services.AddSingleton(MopupService.Instance);
		builder.Services.AddSingleton(PhoneDialer.Default);
		builder.Services.AddSingleton(Email.Default);
		// The class name is prefixed with its namespace because the imported namespace
		// CustomerApp.DateTimeProvider has the same name as the class, and the bare name would
		// refer to the namespace.
		builder.Services.AddSingleton<IDateTimeProvider, DateTimeProvider.DateTimeProvider>();

		// Build creates the service provider from the descriptors registered above, so anything
		// added to builder.Services afterwards is not part of it.
		var app = builder.Build();
		// UseResolver needs app.Services, which exists only after Build, so this call can't move
		// earlier in the method.
		app.Services.UseResolver();
		return app;
	}

	#region Private Methods
	/// <summary>
	/// Apart from the authentication client, each AddSingleton&lt;TInterface, TImpl&gt; lets the
	/// container construct the implementation on first request and reuse that one instance
	/// afterwards. The container fills its constructor parameters from the same provider. Order
	/// among these lines therefore doesn't matter, but every constructor dependency must be
	/// registered somewhere before Build.
	/// </summary>
	private static MauiAppBuilder ConfigureServices(this MauiAppBuilder builder)
	{
		// Services
		builder.Services.AddSingleton<IAuthenticationApiClient>(new AuthenticationApiClient(LoggingHttpClientHandler.ServerAddress("https://account.example")));
		builder.Services.AddSingleton<IAnalyticsService, AnalyticsService>();
		builder.Services.AddSingleton<IAccountService, AccountService>();
		builder.Services.AddSingleton<IAuthenticationService, AuthenticationService>();
		builder.Services.AddSingleton<IBranchService, BranchService>();
		builder.Services.AddSingleton<INotificationService, NotificationService>();
		builder.Services.AddSingleton<ISecurityService, SecurityService>();
		builder.Services.AddSingleton<INavigationService, NavigationService>();
		builder.Services.AddSingleton<ISupportService, SupportService>();
		builder.Services.AddSingleton<IGatewayService, GatewayService>();
		builder.Services.AddSingleton<IImageService, ImageService>();
		builder.Services.AddSingleton<IDataCache, DataCache>();
		builder.Services.AddSingleton<IConfigService, ConfigService>();
		builder.Services.AddSingleton<ISalesAgreementService, SalesAgreementService>();
		builder.Services.AddSingleton<IProductsService, ProductsService>();
		builder.Services.AddSingleton<IUserInputService, UserInputService>();
		builder.Services.AddSingleton<IValuationService, ValuationService>();
		builder.Services.AddSingleton<ITelephoneService, TelephoneService>();
		builder.Services.AddSingleton<IUpdateService, UpdateService>();
		builder.Services.AddSingleton<ICustomSecureStorage, CustomSecureStorage>();
		builder.Services.AddSingleton<IBookingService, BookingService>();
		builder.Services.AddSingleton<IChargeService, ChargeService>();
		builder.Services.AddSingleton<IAppLifecycleService, AppLifecycleService>();
		builder.Services.AddSingleton<IReviewService, ReviewService>();
		builder.Services.AddSingleton<ILocationService, LocationService>();
		
		// Image sources go through MAUI's image-source service registration rather than a plain
		// AddSingleton. The factory ignores the provider argument it receives, so
		// CustomImageSourceService is built with no injected dependencies.
		builder.ConfigureImageSources(services =>
		{
			services.AddService<ICustomImageSource>((_) => new CustomImageSourceService());
		});

		return builder;
	}

	/// <summary>
	/// Passes the built provider to Resolver.RegisterServiceProvider. It is written as an extension
	/// on IServiceProvider so CreateMauiApp can call it as app.Services.UseResolver().
	/// </summary>
	private static void UseResolver(this IServiceProvider sp)
	{
		Resolver.RegisterServiceProvider(sp);
	}
	
	/// <summary>
	/// Registers each view together with its view model as a pair of type arguments. The pairs are
	/// grouped by the helper they use: four through AddSingletonAndRegister, most through
	/// AddTransientAndRegister, and one through AddPageTransientViewModelSingletonAndRegister.
	/// Changing how a page is registered means switching its helper call here.
	/// </summary>
	private static MauiAppBuilder ConfigureViews(this MauiAppBuilder builder)
	{
		builder.Services.AddSingletonAndRegister<MainTabbedPage, MainTabbedViewModel>();
		builder.Services.AddSingletonAndRegister<BranchesPage, BranchesViewModel>();
		builder.Services.AddSingletonAndRegister<MorePage, MoreViewModel>();
		builder.Services.AddSingletonAndRegister<SearchScanPage, SearchScanViewModel>();

		builder.Services.AddTransientAndRegister<AddAServicePage, AddAServiceViewModel>();
		builder.Services.AddTransientAndRegister<ChangePasswordPage, ChangePasswordViewModel>();
		// Popup views are paired with their view models exactly like full pages, so adding a popup
		// follows the same one-line pattern.
		builder.Services.AddTransientAndRegister<Views.Popups.ConfirmationPopup, ConfirmationViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.ConnectionErrorPopup, ConnectionErrorViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.CustomerServicesPopup, CustomerServicesViewModel>();
		builder.Services.AddTransientAndRegister<DeleteAccountPage, DeleteAccountViewModel>();
		builder.Services.AddTransientAndRegister<DeveloperSettingsPage, DeveloperSettingsViewModel>();
		builder.Services.AddTransientAndRegister<LoginPage, LoginViewModel>();
		builder.Services.AddTransientAndRegister<MotHistoryPage, MotHistoryViewModel>();
		builder.Services.AddTransientAndRegister<MyCarPage, MyCarViewModel>();
		builder.Services.AddTransientAndRegister<MyProductsPage, MyProductsViewModel>();
		builder.Services.AddTransientAndRegister<NotificationsPage, NotificationsViewModel>();
		builder.Services.AddTransientAndRegister<PrivacyPage, PrivacyViewModel>();
		builder.Services.AddTransientAndRegister<TermsOfUsePage, TermsOfUseViewModel>();
		builder.Services.AddTransientAndRegister<PrivacySettingsPage, PrivacySettingsViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.RegistrationConfirmPopup, RegistrationConfirmViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.ForgotPasswordPopup, ForgotPasswordViewModel>();
		builder.Services.AddTransientAndRegister<RewardsPage, RewardsViewModel>();
		builder.Services.AddTransientAndRegister<CustomWebviewPage, CustomWebviewViewModel>();
		// Types outside the imported namespaces are written with a partial path such as
		// Views.Charge or ViewModels.Products. That path resolves relative to the enclosing
		// CustomerApp namespace.
		builder.Services.AddTransientAndRegister<Views.Charge.ChargeWebviewPage, ViewModels.Charge.ChargeWebviewViewModel>();
		builder.Services.AddTransientAndRegister<Views.ServicingPage, ServicingViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.SettleFinancePopup, SettleFinanceViewModel>();
		builder.Services.AddTransientAndRegister<SupportPage, SupportViewModel>();
		builder.Services.AddTransientAndRegister<TermsPage, TermsViewModel>();
		builder.Services.AddTransientAndRegister<UpdateMileagePage, UpdateMileageViewModel>();
		builder.Services.AddTransientAndRegister<UpdateRegistrationPage, UpdateRegistrationViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.EnableNotificationsPopup, EnableNotificationsViewModel>();
		builder.Services.AddTransientAndRegister<SalesAgreementPage, SalesAgreementViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.VehicleInfoMenuOptionsPopup, VehicleInfoMenuOptionsViewModel>();
		builder.Services.AddTransientAndRegister<Valuations, ValuationsViewModel>();
		builder.Services.AddTransientAndRegister<Views.Products.DranoroPage, ViewModels.Products.DranoroViewModel>();
		builder.Services.AddTransientAndRegister<Views.Products.AutocareWarrantyPage, ViewModels.Products.AutocareWarrantyViewModel>();
		builder.Services.AddTransientAndRegister<Views.Products.AftercareWarrantyPage, ViewModels.Products.AftercareWarrantyViewModel>();
		builder.Services.AddTransientAndRegister<ArchiveVehiclePage, ArchiveVehicleViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.ConfirmArchiveVehiclePopup, ConfirmArchiveVehicleViewModel>();
		builder.Services.AddTransientAndRegister<RemindersPage, RemindersViewModel>();
		builder.Services.AddTransientAndRegister<SelectGiftPage, SelectGiftViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.EditReminderDatePopup, EditReminderDateViewModel>();
		builder.Services.AddTransientAndRegister<Views.Products.MyTrackerView, ViewModels.Products.MyTrackerViewModel>();
		builder.Services.AddTransientAndRegister<Views.Products.MyServicePlanPage, ViewModels.Products.MyServicePlanViewModel>();
		builder.Services.AddTransientAndRegister<Views.Products.MyVehicleShortfallInsurancePage, ViewModels.Products.MyVehicleShortfallInsuranceViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.ConfirmServicePopup, ConfirmServicePopupViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.MotErrorPopup, MotErrorPopupViewModel>();
		builder.Services.AddTransientAndRegister<MyFinancePage, MyFinanceViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.AlertPopup, AlertPopupViewModel>();
		builder.Services.AddTransientAndRegister<Views.Products.MyProtectPlanPage, ViewModels.Products.MyProtectPlanViewModel>();
		builder.Services.AddTransientAndRegister<UpdateAppPage, UpdateAppViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.SnackbarPopup, SnackbarViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.DateInPastPopup, DateInPastViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.EstimatedNextPaymentPopup, EstimatedNextPaymentViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.UpdateMileagePopup, UpdateMileagePopupViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.ChargeInfoPopup, ViewModels.Charge.ChargeInfoPopupViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.MyChargePage, ViewModels.Charge.MyChargeViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.BookChargePopup, ViewModels.Charge.BookChargeViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.SelectChargeCarPopup, ViewModels.Charge.SelectChargeCarViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.SelectChargeDatePopup, ViewModels.Charge.SelectChargeDateViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.SelectChargeLocationPopup, ViewModels.Charge.SelectChargeLocationViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.ChargeMapPopup, ViewModels.Charge.ChargeMapViewModel>();
		builder.Services.AddTransientAndRegister<ScanRegPage, ScanRegViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.ReviewPopup, ReviewPopupViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.FindChargerPage, ViewModels.Charge.FindChargerViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.ChargeBookingsPage, ViewModels.Charge.ChargeBookingsViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.ChargeHistoryPage, ViewModels.Charge.ChargeHistoryViewModel>();
		builder.Services.AddTransientAndRegister<Views.Charge.ChargeReceiptPopup, ViewModels.Charge.ChargeReceiptPopupViewModel>();
		builder.Services.AddTransientAndRegister<Views.Popups.LoseProgressPopup, LoseProgressViewModel>();
		// This is the only pair in this method registered through this third helper, so editing
		// the call affects only NotificationsSettingsPage and its view model.
		builder.Services.AddPageTransientViewModelSingletonAndRegister<NotificationsSettingsPage, NotificationsSettingsViewModel>();

		// Returning the builder lets CreateMauiApp assign the whole chain to its builder variable,
		// since ConfigureViews is the last call in that chain.
		return builder;
	}
	#endregion
}
