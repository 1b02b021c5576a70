/*
 * Routes an incoming link to a screen of the app. RedirectPages is the entry point: links carrying
 * the app-link host have their path matched against keywords, and any other link opens in
 * ShowWebView. When the app is already running (inApp), GoToPageInApp and GoToWebViewInAppAsync
 * push onto the current navigation stack. Otherwise GoToPage and GoToWebView replace
 * App.Current.MainPage with a new CustomNavigationPage and put LandingPage beneath the target, so
 * Back leads home. Some targets go through FunctionLogin.ShowNavigationLoginAsync with a string
 * key instead of opening a page directly.
 */
using Acr.UserDialogs;
using CustomerApp.Controls;
using CustomerApp.Views;
using CustomerApp.Views.CustomerProfile.Payment;
using CustomerApp.Views.HappyLifeClub;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CustomerApp.PublicClass
{
    class AppLinkFunction
    {
        #region "AppLinkFunction"
        /// <summary>
        /// inApp chooses between pushing onto the running stack (true) and rebuilding MainPage
        /// (false); query is the full link text.
        /// </summary>
        public static async Task RedirectPages(bool inApp,string query)
        {
            try
            {
                // The Uri is built before the emptiness check, so a null, empty or malformed query
                // throws here and goes straight to the catch block.
                Uri result = new Uri(query);
                if (!String.IsNullOrWhiteSpace(query))
                {

                    // The match is a plain substring test on the whole link text, not a host
                    // comparison, so the marker anywhere in the query selects the app-page route.
                    if (query.Contains("links.example"))
                    {
                        // Only the path and query are kept, without leading or trailing slashes;
                        // for example a path of "/activity/12" becomes "activity/12", which the
                        // keyword checks in GoToPage and GoToPageInApp then match.
                        var urls = result.PathAndQuery.Trim('/');

                        if (inApp)
                            await GoToPageInApp(true, urls);
                        else
                            await GoToPage(true, urls);

                    }
                    else
                    {
                        // Links without the marker are shown in the app's web view, either pushed
                        // onto the current stack or as a new root.
                        if (inApp)
                            await GoToWebViewInAppAsync(query);
                        else
                            GoToWebView(query);
                    }
                }
                else
                {
                    if (inApp)
                        await GoToPageInApp(false, "");
                    else
                        await GoToPage(false, "");

                }
            }
            catch (Exception ex)
            {
                // Any failure while routing, including parse errors thrown inside GoToPage, ends
                // here: in-app it is ignored and the current screen stays, otherwise the app falls
                // back to LandingPage as the root.
                if (inApp)
                    return;
                else
                    App.Current.MainPage = new CustomNavigationPage(new LandingPage());
            }
        }

        /// <summary>
        /// Replaces the whole navigation with a web view of the link and slips LandingPage in
        /// underneath it.
        /// </summary>
        static  void GoToWebView( string urls)
        {
            App.Current.MainPage = new CustomNavigationPage(new ShowWebView(urls));
            // The index expression subtracts the stack count from itself and evaluates to 0, so
            // LandingPage is inserted before the first page and Back from the web view returns to
            // it.
            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
        }

        /// <summary>
        /// sUrl false or an empty urls both end on a plain LandingPage; otherwise the first keyword
        /// found in urls picks the page, so the order of the checks matters.
        /// </summary>
        public static async Task GoToPage(bool sUrl, string urls)
        {
            if (sUrl)
            {

                if (urls != "")
                {
                    // Must come before the "privilege" check, because "privilegecategory" also
                    // contains "privilege" and would otherwise take that branch.
                    if (urls.Contains("privilegecategory"))
                    {
                        string values = urls.Replace("privilegecategory/", "");
                        if (!String.IsNullOrEmpty(values))
                        {
                            // A non-numeric remainder makes int.Parse throw FormatException, which
                            // leaves this method and is caught by RedirectPages.
                            App.Current.MainPage = new CustomNavigationPage(new Privilege2(int.Parse(values)));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                        else
                        {
                            App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                        }
                    }
                    else if (urls.Contains("privilege"))
                    {
                        // For "privilege/42" the remainder is "42"; for a bare "privilege" nothing
                        // is replaced and values stays "privilege", which selects the list target
                        // below.
                        string values = urls.Replace("privilege/", "");
                        if (values == "privilege")
                        {
                            App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                            var function = new FunctionLogin();
                            await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "Privilege");
                        }
                        else
                        {
                            App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                            var function = new FunctionLogin();
                            // The id is handed over through the static
                            // PrivilegeIdDetail.MyProperty, so it must be set before the login
                            // helper is called with the detail key.
                            PrivilegeIdDetail.MyProperty = values;
                            await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "PrivilegeDetailDeep");
                        }
                    }
                    else if (urls.Contains("reward"))
                    {
                        // Unlike most branches, LandingPage becomes the root and ActivityPage is
                        // pushed on top, which gives the same Back behaviour through a push.
                        App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                        await App.Current.MainPage.Navigation.PushAsync(new ActivityPage());
                    }
                    else if (urls.Contains("emagazine"))
                    {
                        App.Current.MainPage = new CustomNavigationPage(new EMagazine());
                        App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                    }
                    else if (urls.Contains("activity"))
                    {
                        // A bare "activity" opens the event list; "activity/12" opens
                        // HappyEventDetail for id 12.
                        string values = urls.Replace("activity/", "");
                        if (values == "activity")
                        {
                            App.Current.MainPage = new CustomNavigationPage(new HappyEvent());
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                        else
                        {
                            App.Current.MainPage = new CustomNavigationPage(new HappyEventDetail(int.Parse(values)));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                    }
                    else if (urls.Contains("payment/ktb"))
                    {
                        // Whatever follows "payment/ktb/" is passed to mBankPayment as the
                        // reference with code "KN" and no status; an empty remainder shows
                        // PaySuccess instead.
                        string values = urls.Replace("payment/ktb/", "");
                        if (!String.IsNullOrEmpty(values))
                        {
                            App.Current.MainPage = new CustomNavigationPage(new mBankPayment(values, "KN",null));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                        else
                        {
                            App.Current.MainPage = new CustomNavigationPage(new PaySuccess(null,false));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                    }
                    else if (urls.Contains("payment/bay"))
                    {
                        string values = urls.Replace("payment/bay/", "");
                        if (!String.IsNullOrEmpty(values))
                        {
                            // Expects a remainder shaped like
                            // "ABC123?processingStatus=OK&transactionReference=XYZ": orderRef is
                            // the text before "?processingStatus", giving "ABC123".
                            int index = values.IndexOf("?processingStatus");
                            string orderRef = values.Substring(0, index);

                            int indexTransactionReference = values.IndexOf("&transactionReference");
                            // processText is "ABC123?processingStatus=OK", and its last
                            // '='-separated piece, "OK", becomes processStatus; if either marker
                            // is missing, IndexOf returns -1 and Substring throws
                            // ArgumentOutOfRangeException.
                            string processText = values.Substring(0, indexTransactionReference);

                            var textStatus = processText.Split('=');
                            int count = textStatus.Count() - 1;
                            var processStatus = textStatus[count];

                            App.Current.MainPage = new CustomNavigationPage(new mBankPayment(orderRef, "BM", processStatus));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                        else
                        {
                            App.Current.MainPage = new CustomNavigationPage(new PaySuccess(null,false));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                    }
                    else if (urls.Contains("Payment/PAO"))
                    {
                        string values = urls.Replace("Payment/PAO/", "");
                        if (!String.IsNullOrEmpty(values))
                        {
                            App.Current.MainPage = new CustomNavigationPage(new mBankPayment(values, "PT",null));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                        else
                        {
                            App.Current.MainPage = new CustomNavigationPage(new PaySuccess(null,false));
                            App.Current.MainPage.Navigation.InsertPageBefore(new LandingPage(), App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count() - App.Current.MainPage.Navigation.NavigationStack.Count()]);
                        }
                    }
                    else if (urls.Contains("eservice"))
                    {
                        // This branch and the two after it give LandingPage as the root, then pass
                        // a target key to FunctionLogin on that page's navigation.
                        App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                        var function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "EService");
                    }
                    else if (urls.Contains("outstanding"))
                    {
                        App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                        var function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "OutstandingBalance");
                    }
                    else if (urls.Contains("notification"))
                    {
                        App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                        var function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "Notification");
                    }
                    else
                    {
                        // Unrecognised paths fall back to LandingPage as the new root.
                        App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                    }
                }
                else
                {
                    App.Current.MainPage = new CustomNavigationPage(new LandingPage());
                }
            }
            else
            {
                App.Current.MainPage = new CustomNavigationPage(new LandingPage());
            }
        }

        /// <summary>
        /// Pushes the web view onto whatever stack MainPage currently has, keeping the user's place
        /// for Back.
        /// </summary>
        static async Task GoToWebViewInAppAsync(string urls)
        {
  
            await App.Current.MainPage.Navigation.PushAsync(new ShowWebView(urls));
        }

        /// <summary>
        /// Mirrors GoToPage for a running app: it pushes onto the existing stack instead of
        /// resetting MainPage, and every case it does not handle simply returns, leaving the
        /// current screen as it is.
        /// </summary>
        public static async Task GoToPageInApp(bool sUrl, string urls)
        {
            if (sUrl)
            {

                if (urls != "")
                {
                    // The category remainder is only tested for being non-empty; PrivilegeV3 is
                    // opened without it.
                    if (urls.Contains("privilegecategory"))
                    {
                        string values = urls.Replace("privilegecategory/", "");
                        if (!String.IsNullOrEmpty(values))
                        {
                            await App.Current.MainPage.Navigation.PushAsync(new PrivilegeV3());
                           
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (urls.Contains("privilege"))
                    {
                        string values = urls.Replace("privilege/", "");
                        if (values == "privilege")
                        {
                            var function = new FunctionLogin();
                            await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "Privilege");
                        }
                        else
                        {
                            var function = new FunctionLogin();
                            // As in GoToPage, the detail id travels through the static
                            // PrivilegeIdDetail.MyProperty before the login helper runs.
                            PrivilegeIdDetail.MyProperty = values;
                            await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "PrivilegeDetailDeep");
                        }
                    }
                    else if (urls.Contains("reward"))
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new ActivityPage());
                    }
                    else if (urls.Contains("emagazine"))
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new EMagazine());
                    }
                    else if (urls.Contains("activity"))
                    {
                        string values = urls.Replace("activity/", "");
                        if (values == "activity")
                        {
                            await App.Current.MainPage.Navigation.PushAsync(new HappyEvent());
                        }
                        else
                        {
                            // int.Parse throws on a non-numeric id, and RedirectPages swallows
                            // that exception when inApp is true.
                            await App.Current.MainPage.Navigation.PushAsync(new HappyEventDetail(int.Parse(values)));
                        }
                    }
                    else if (urls.Contains("eservice"))
                    {
                        var function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "EService");
                    }
                    else if (urls.Contains("outstanding"))
                    {
                        var function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "OutstandingBalance");
                    }
                    else if (urls.Contains("notification"))
                    {
                        var function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(App.Current.MainPage.Navigation, "Notification");
                    }
                    else
                    {
                        // Payment paths have no in-app branch, so they reach this return and
                        // nothing is opened.
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }


        #endregion



    }
}
