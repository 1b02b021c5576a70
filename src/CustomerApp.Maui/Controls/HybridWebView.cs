/*
 * Hosts a web page inside the app and links it to native features. The constructor resolves
 * services and builds a document-start script that publishes window.initialContext (consent flags,
 * email, access token, custom data) and defines invokeCSharpAction. The page sends JSON messages
 * that InvokeAction routes by their type field to navigation, telephony, sharing, geolocation,
 * messenger and token handlers. Replies go back as CustomEvents built by GenerateDispatchScript
 * and run through ExecuteJavaScriptAsync, which reports script failures to analytics instead of
 * throwing. Bindable properties drive loading (SourceUrl), in-page navigation (NavigateUrl) and a
 * reload when IsConnected turns true.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using AsyncAwaitBestPractices;
using CustomerApp.Exceptions;
using CustomerApp.Extensions;
using CustomerApp.Handlers.HybridWevView;
using CustomerApp.Helpers;
using CustomerApp.Messages;
using CustomerApp.Models.MobileBridge;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.Api;
using CustomerApp.Services.NavigationService;
using CustomerApp.Services.SecurityService;
using CustomerApp.Services.Telephony;
using CustomerApp.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json.Linq;

namespace CustomerApp.Controls
{
    public class HybridWebView : WebView, IHybridWebView
    {
        readonly ISecurityService _securityService;
        readonly INavigationService _navigationService;
        readonly ITelephoneService _telephoneService;
        readonly IPreferences _preferences;
        readonly IAnalyticsService _analyticsService;
        readonly IMessenger _messenger;

        /// <summary>
        /// Script saved by UpdateCookiesSettings so it can be run again on the first navigation;
        /// emptied once it has run there, so that run happens at most once.
        /// </summary>
        private string _cookieScript;


        /// <summary>
        /// Fixed at construction from the token, email and analytics preference read at that
        /// moment, so later changes to them are not reflected here; empty when documentStartEnabled
        /// is false.
        /// </summary>
        public string DocumentStart { get; }
        /// <summary>
        /// By default appends a style rule that hides every element with class mobile-app.
        /// </summary>
        public string DocumentEnd { get; }
        // prevent web view destruction
        public bool BlockWebviewDestroy { get; set;  }
        public static readonly BindableProperty ShowBackButtonProperty = BindableProperty.Create(
            propertyName: nameof(ShowBackButton),
            returnType: typeof(bool),
            declaringType: typeof(HybridWebView),
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ShowDismissPopupProperty = BindableProperty.Create(
            propertyName: nameof(ShowDismissPopup),
            returnType: typeof(bool),
            declaringType: typeof(HybridWebView),
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Defaults to true so the view starts out treated as online; a change back to true
        /// rebuilds the source and reloads.
        /// </summary>
        public static readonly BindableProperty IsConnectedProperty = BindableProperty.Create(
            propertyName: nameof(IsConnected),
            returnType: typeof(bool),
            declaringType: typeof(HybridWebView),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnInternetConnectionChanged,
            defaultValue: true);

        /// <summary>
        /// Each change runs a location.href script inside the loaded page rather than replacing
        /// Source; null or blank values are ignored.
        /// </summary>
        public static readonly BindableProperty NavigateUrlProperty = BindableProperty.Create(
            propertyName: nameof(NavigateUrl),
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnNavigateUrlChanged);

        /// <summary>
        /// Each non-empty change replaces Source with a new URL source; null and empty values are
        /// ignored.
        /// </summary>
        public static readonly BindableProperty SourceUrlProperty = BindableProperty.Create(
            propertyName: nameof(SourceUrl),
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSourceUrlChanged);

        public HybridWebView()
            : this(null, true, "document.head.insertAdjacentHTML(\"beforeend\", `<style>.mobile-app { display: none !important }</style>`);")
        {
        }

        /// <summary>
        /// Stays true until the saved cookie script has been run from a Navigated event.
        /// </summary>
        bool _firstLoad = true;
        public HybridWebView(Dictionary<string, object> customData, bool documentStartEnabled = true,
            string documentEnd = "document.head.insertAdjacentHTML(\"beforeend\", `<style>.mobile-app { display: none !important }</style>`);")
        {
            _securityService = Resolver.Resolve<ISecurityService>();
            _navigationService = Resolver.Resolve<INavigationService>();
            _messenger = Resolver.Resolve<IMessenger>();
            _telephoneService = Resolver.Resolve<ITelephoneService>();
            _preferences = Resolver.Resolve<IPreferences>();
            _analyticsService = Resolver.Resolve<IAnalyticsService>();

            // Read once here for the initial context; InvokeRequestToken fetches the token again
            // at request time.
            string accessToken = _securityService.GetAccessToken();
            string emailAddress = _securityService.GetEmailAddress();
            // A missing preference counts as false.
            bool analyticsEnabled = _preferences.Get("AnalyticsStatus", false);

            // start script to set the mobile app context
            DocumentStart = documentStartEnabled
                ? GenerateDocumentStart(customData, analyticsEnabled, analyticsEnabled,  
                    accessToken, emailAddress ?? string.Empty)
                : string.Empty;

            // The handler refreshes the back-button state and runs any pending cookie script.
            Navigated += HybridWebView_Navigated;
            DocumentEnd = documentEnd;
        }

        private void HybridWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Recomputed after every navigation so a bound back button shows only when there is
            // history to go back to.
            ShowBackButton = CanGoBack;

            // Needs all three: still the first load, a saved script from UpdateCookiesSettings,
            // and connectivity. A navigation while offline leaves the script pending for a later
            // one.
            if (_firstLoad && !string.IsNullOrEmpty(_cookieScript) && IsConnected)
            {
                ExecuteJavaScriptAsync(_cookieScript, nameof(HybridWebView_Navigated)).SafeFireAndForget();
                _cookieScript = string.Empty;
                _firstLoad = false;
            }
        }
        
        /// <summary>
        /// Catches every exception from script evaluation and records it with analytics, tagged
        /// with the caller's name. This is why callers can start it without awaiting.
        /// </summary>
        private async Task ExecuteJavaScriptAsync(string script, string source)
        {
            try
            {
                await EvaluateJavaScriptAsync(script);
            }
            catch (Exception e)
            {
                var props = new Dictionary<string, string> { { "source", source } };
                _analyticsService.TrackException(e, props);
            }
        }

        /// <summary>
        /// Rebuilds the cookie script from the current analytics preference and runs it now. It
        /// also keeps the script so the first Navigated event can run it again once a page has
        /// loaded.
        /// </summary>
        public void UpdateCookiesSettings()
        {
            bool analyticsEnabled = _preferences.Get("AnalyticsStatus", false);
            string webViewCookiesScript = BuildWebviewCookiesScript(analyticsEnabled);
            _cookieScript = webViewCookiesScript;
            ExecuteJavaScriptAsync(webViewCookiesScript, nameof(UpdateCookiesSettings)).SafeFireAndForget();
        }
        
        private string BuildWebviewCookiesScript(bool analyticsEnabled)
        {
            return string.Empty;
        }

        #region public method
        /// <summary>
        /// Gets or sets a value indicating whether show WebView's back button.
        /// </summary>
        public bool ShowBackButton
        {
            get => (bool) GetValue(ShowBackButtonProperty);
            set => SetValue(ShowBackButtonProperty, value);
        }

        public bool ShowDismissPopup
        {
            get => (bool) GetValue(ShowDismissPopupProperty);
            set => SetValue(ShowDismissPopupProperty, value);
        }

        public bool IsConnected
        {
            get => (bool) GetValue(IsConnectedProperty);
            set => SetValue(IsConnectedProperty, value);
        }

        public string NavigateUrl
        {
            get => (string) GetValue(NavigateUrlProperty);
            set => SetValue(NavigateUrlProperty, value);
        }

        public string SourceUrl
        {
            get => (string) GetValue(SourceUrlProperty);
            set => SetValue(SourceUrlProperty, value);
        }

        #endregion

        #region bridge actions

        /// <summary>
        /// Entry point for bridge messages. action must be JSON object text, or JObject.Parse
        /// throws. A missing or empty type is ignored, as is any type not listed. For example,
        /// {"type":"INVOKE_PHONE","phoneNumber":"12 34"} dials 1234.
        /// </summary>
        public void InvokeAction(string action)
        {
            var jData = JObject.Parse(action);
            string actionId = jData["type"]?.ToString();

            if (string.IsNullOrEmpty(actionId))
            {
                return;
            }

            switch (actionId)
            {
                case "INVOKE_DISMISS_THIS":
                    InvokeDismissThis();
                    break;
                case "INVOKE_DISMISS_ALL":
                    InvokeDismissAll();
                    break;
                case "INVOKE_SET_DISMISS":
                    InvokeACDismissToggle(jData);
                    break;
                case "INVOKE_REQUEST_TOKEN":
                    InvokeRequestToken();
                    break;
                case "INVOKE_PHONE":
                    var phone = jData["phoneNumber"]?.ToString();
                    InvokePhone(phone);
                    break;
                case "INVOKE_EXTERNAL_URL":
                    var extUrl = jData["url"]?.ToString();
                    InvokeExternalUrl(extUrl);
                    break;
                case "INVOKE_INTERNAL_URL":
                    var iUrl = jData["url"]?.ToString();
                    InvokeInternalUrl(iUrl);
                    break;
                case "INVOKE_SUPPORT_FORM":
                    InvokeSupportForm();
                    break;
                case "INVOKE_GET_LOCATION":
                    InvokeGetLocation();
                    break;
                case "INVOKE_DASHBOARD_REFRESH":
                    InvokeDashboardRefresh();
                    break;
                case "INVOKE_NATIVE_SHARE":
                    InvokeNativeShare(jData);
                    break;
            }
        }

        /// <summary>
        /// Shares only when both title and text are present; url is optional. The share request is
        /// started without being awaited.
        /// </summary>
        private void InvokeNativeShare(JObject data)
        {
            var title = data["title"]?.ToString();
            var text = data["text"]?.ToString();
            var url = data["url"]?.ToString();

            if (title is not null && text is not null)
            {
                var req = new ShareTextRequest(text, title);

                if (url is not null)
                {
                    req.Uri = url;
                }
                
                Share.RequestAsync(req);
            }
        }

        /// <summary>
        /// Tells dashboard listeners through the messenger to refresh.
        /// </summary>
        private void InvokeDashboardRefresh()
        {
            _messenger.Send(new UpdateDashboardMessage(true));
        }

        private void InvokeSupportForm()
        {
            _navigationService.NavigateToModalAsync<SupportViewModel>().SafeFireAndForget();
        }

        /// <summary>
        /// Runs on the main thread. BlockWebviewDestroy stays true from the start of the lookup
        /// until the result script has run, which covers the location request of up to ten seconds.
        /// </summary>
        private void InvokeGetLocation()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                BlockWebviewDestroy = true;
                string eventName = "nativeGeoLocation";
                string dispatchScript = string.Empty;

                try
                {
                    GeolocationRequest request = new(GeolocationAccuracy.Default, TimeSpan.FromSeconds(10));

                    Location location = await Geolocation.Default.GetLocationAsync(request);

                    if (location != null)
                    {
                        // Invariant formatting keeps a decimal point in every culture. For
                        // example, latitude 51.5 is written as 51.5, not 51,5, which would add an
                        // extra field to the JavaScript object literal.
                        dispatchScript = GenerateDispatchScript(eventName, "NATIVE_GEO_LOCATION_SUCCESS", FormattableString.Invariant($"latitude:{location.Latitude}, longitude:{location.Longitude}"));
                    }
                    else
                    {
                        // A null location, a disabled feature, missing permission and any other
                        // error all send the same failure type with an empty payload.
                        dispatchScript = GenerateDispatchScript(eventName, "NATIVE_GEO_LOCATION_FAILURE", string.Empty);
                    }
                }
                catch (FeatureNotEnabledException)
                {
                    dispatchScript = GenerateDispatchScript(eventName, "NATIVE_GEO_LOCATION_FAILURE", string.Empty);
                }
                catch (PermissionException)
                {
                    dispatchScript = GenerateDispatchScript(eventName, "NATIVE_GEO_LOCATION_FAILURE", string.Empty);
                }
                catch (Exception)
                {
                    dispatchScript = GenerateDispatchScript(eventName, "NATIVE_GEO_LOCATION_FAILURE", string.Empty);
                }
                finally
                {
                    // Runs in finally so the page gets either the success or the failure event.
                    // ExecuteJavaScriptAsync does not throw, so the flag is reset afterwards.
                    await ExecuteJavaScriptAsync(dispatchScript, nameof(InvokeGetLocation));
                    BlockWebviewDestroy = false;
                }
            });
        }
        
        /// <summary>
        /// Null URLs are skipped; any other string, including an empty one, is passed on.
        /// </summary>
        private void InvokeExternalUrl(string url)
        {
            if (url != null)
            {
                _navigationService.OpenExternalBrowser(url).SafeFireAndForget();
            }
        }

        private void InvokePhone(string phoneNumber)
        {
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                // Only spaces are removed before dialing: "12 34 56" becomes "123456", while
                // dashes or brackets are kept.
                _telephoneService.DialNumber(phoneNumber.Replace(" ", ""));
            }
        }

        /// <summary>
        /// Both dismiss handlers ask the dashboard to refresh before leaving. The pop is started
        /// without being awaited.
        /// </summary>
        private void InvokeDismissThis()
        {
            _messenger.Send(new UpdateDashboardMessage(true));
            _navigationService.PopAsync();
        }

        private void InvokeDismissAll()
        {
            _messenger.Send(new UpdateDashboardMessage(true));
            _navigationService.PopToRootAsync();
        }

        private void InvokeACDismissToggle(JObject action)
        {
            // Only strings that bool.TryParse accepts ("true" or "false", in any letter case)
            // change ShowDismissPopup; anything else leaves it unchanged.
            string showPopup = action.GetStringIfExists("showPopup");

            if (bool.TryParse(showPopup, out var popupValue))
            {
                ShowDismissPopup = popupValue;
            }
        }

        private void InvokeInternalUrl(string url)
        {
            if (url != null)
            {
                _navigationService.OpenInternalBrowser(url).SafeFireAndForget();
            }
        }

        // refresh token
        private void InvokeRequestToken()
        {
            // Reads the token on a pool thread, then moves to the main thread to read Source and
            // run the script.
            Task.Run(() => {
                var accessToken = _securityService.GetAccessToken();
                const string eventName = "requestToken";

                var dispatchScript = GenerateDispatchScript(eventName, "TOKEN_UPDATE_SUCCESS", $"token: '{accessToken}'");
                MainThread.BeginInvokeOnMainThread(() => {
                    // The token is sent only when the current page is an absolute URL on the
                    // expected service host or one of its subdomains, or starts with the
                    // configured server address. For any other page, or a source that is not a
                    // URL, no reply is sent.
                    if (Source is UrlWebViewSource { Url: not null } urlWebViewSource && Uri.TryCreate(urlWebViewSource.Url, UriKind.Absolute, out var sourceUri) && (sourceUri.Host.Equals("selnevo.com", StringComparison.OrdinalIgnoreCase) || sourceUri.Host.EndsWith(".selnevo.com", StringComparison.OrdinalIgnoreCase) || urlWebViewSource.Url.StartsWith(LoggingHttpClientHandler.ServerAddress("https://www.selnevo.com/"))))
                    {
                        ExecuteJavaScriptAsync(dispatchScript, nameof(InvokeRequestToken)).SafeFireAndForget();
                    }
                });
            });
        }
        #endregion

        #region private methods

        /// <summary>
        /// Serialized with web defaults, so property names are camel-cased unless the model
        /// overrides them. The JSON object text is then placed directly into the page as a
        /// JavaScript literal.
        /// </summary>
        static string BuildInitialContext(Dictionary<string, object> customData, bool marketingEnabled, bool analyticsEnabled, string accessToken, string emailAddress)
        {
            MobileBridgeContext context = new()
            {
                IsNativeApp = true,
                MobileAppVersion = VersionTracking.CurrentVersion,
                User = new User
                {
                    Consent = new Consent { Marketing = marketingEnabled, Analytics = analyticsEnabled },
                    EmailAddress = emailAddress
                },
                CustomData = customData,
                AccessToken = accessToken
            };

            return JsonSerializer.Serialize(context, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        }

        /// <summary>
        /// Example: eventName "e", type "T", payload "a:1" gives e = new CustomEvent('e', { detail:
        /// { type: 'T', payload: { a:1}}}); window.dispatchEvent(e); e = null; so payload must
        /// already be valid object-literal content.
        /// </summary>
        static string GenerateDispatchScript(string eventName, string type, string payload)
        {
            return $"{eventName} = new CustomEvent('{eventName}', {{ detail: {{ type: '{type}', payload: {{ {payload}}}}}}}); window.dispatchEvent({eventName}); {eventName} = null;";
        }

        /// <summary>
        /// Assigns window.initialContext and defines invokeCSharpAction, the page-side function
        /// that posts data to the native AndroidInterface object.
        /// </summary>
        static string GenerateDocumentStart(Dictionary<string, object> props, bool marketingEnabled, bool analyticsEnabled, string accessToken, string emailAddress)
        {
            return $"window.initialContext = {BuildInitialContext(props, marketingEnabled, analyticsEnabled, accessToken, emailAddress)}; " +
                   "function invokeCSharpAction(data){ AndroidInterface.PostMessage(data); }";
        }

        /// <summary>
        /// Acts only when connectivity turns true and a source is set; going offline does nothing.
        /// </summary>
        static void OnInternetConnectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var webView = bindable as HybridWebView;

            if (webView == null)
                return;

            if (newValue is not bool connected)
                return;

            if (connected)
            {
                // hack for reload on connection change
                if (webView.Source == null)
                    return;

                UrlWebViewSource webViewSource = (UrlWebViewSource)webView.Source;

                if (webViewSource.Url != null)
                {
                    // Assigning a new source object with the same URL makes the view load it
                    // again. Reload is then also queued on the main thread.
                    webView.Source = new UrlWebViewSource() { Url = webViewSource.Url };
                }

                MainThread.BeginInvokeOnMainThread(webView.Reload);
            }
        }

        /// <summary>
        /// Serializing the URL turns it into a quoted JavaScript string literal, with any quotes
        /// and backslashes escaped.
        /// </summary>
        private void NavigateTo(string url)
        {
            if (String.IsNullOrWhiteSpace(url))
            {
                return;
            }

            this.Eval($"window.location.href = {JsonSerializer.Serialize(LoggingHttpClientHandler.ServerAddress(url))};");
        }

        static void OnNavigateUrlChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var webView = bindable as HybridWebView;

            if (webView == null)
                return;

            if (newvalue is not string navigateTo)
                return;

            webView.NavigateTo(navigateTo);
        }


        static void OnSourceUrlChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var webView = bindable as HybridWebView;

            if (webView== null)
                return;

            if (newvalue is not string sourceTo){
                return;
            }

            if(String.IsNullOrEmpty(sourceTo)){
                return;
            }

            webView.Source = new UrlWebViewSource() { Url = sourceTo };
        }
        #endregion
    }
}
