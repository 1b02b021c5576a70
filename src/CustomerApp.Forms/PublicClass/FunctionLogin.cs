/*
 * Decides whether the current user may open a protected screen and, if so, opens it, using shared
 * static session values (UserType, UserId, ExFlag, UserLoginTime, PrivacyId) and the passcode
 * check in Utility. Each entry method runs the same gate: other user types get UserIsP swapped in,
 * a blank user id gets the login popup, a due passcode check gets the PIN popup, and otherwise the
 * login time is stamped. The bool methods then report success to the caller.
 * ShowNavigationLoginAsync instead queries the consent service, may push a privacy or consent
 * page, and routes to a destination chosen by a page-name string, inserting it beneath that
 * consent page or pushing it directly.
 */
using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Views;
using CustomerApp.Views.CustomerProfile;
using CustomerApp.Views.CustomerProfile.Benefit;
using CustomerApp.Views.ElectronicDocument;
using CustomerApp.Views.HappyLifeClub;
using CustomerApp.Views.LogIn;
using CustomerApp.Views.Notification;
using CustomerApp.Views.PersonalHistoryStatement;
using CustomerApp.Views.TermsPrivacyConsent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CustomerApp.PublicClass
{
    /// <summary>
    /// Holds no fields of its own; all state it reads and writes lives in the shared static
    /// MyProperty holders, so results depend on what other screens stored there before the call.
    /// </summary>
    class FunctionLogin
    {
        /// <summary>
        /// Returns true only when the user is a customer-type user, has a user id and needs no
        /// passcode re-check; each other path starts a navigation and returns false. The helpers it
        /// calls are async void, so the method returns before the popup or page swap has finished.
        /// </summary>
        public bool ShowNavigationLogin(INavigation Navigation)
        {
            try
            {
                // ExFlag is reset to "0" on every call, before any branch is taken, so it is
                // cleared even when the user is sent to a login screen.
                ExFlag.MyProperty = "0";
                // Only an empty user type or "C" goes through the login checks; any other value,
                // for example "P", is routed to the UserIsP page instead.
                if (UserType.MyProperty == "" || UserType.MyProperty == "C")
                {
                    // A blank user id is the only sign-out test here; the login popup is given an
                    // empty page name because this overload has none to forward.
                    if (UserId.MyProperty == "")
                    {
                        GotoLogin(Navigation, "");
                        return false;
                    }
                    else
                    {
                        // Even with a user id present, a pending passcode verification blocks
                        // access and shows the PIN popup rather than the full login popup.
                        if (Utility.CheckRequestPasscodeVerify())
                        {
                            GotoLoginPin(Navigation, "");
                            return false;
                        }
                        else
                        {
                            // Stores the current UTC time as a tick count (100-nanosecond units)
                            // in string form; every successful pass through the gate refreshes it.
                            UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                            return true;
                        }
                    }
                }
                else
                {
                    GotoUserIsP(Navigation);
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Replaces the top page with a new UserIsP page without animation: it inserts UserIsP just
        /// below the top page and then pops the top one, so the stack depth stays the same. With an
        /// empty navigation stack nothing is pushed.
        /// </summary>
        private async void GotoUserIsP(INavigation Navigation)
        {
            // CloseAllPopUp is async void and is not awaited, so dismissing the open popups runs
            // alongside the page swap below.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            UserIsP Nav = new UserIsP();
            Page PageBeforeNav;

            if (Navigation.NavigationStack.Count > 0)
            {
                // Example: stack [Home, Detail] becomes [Home, UserIsP, Detail] after the insert
                // and [Home, UserIsP] after the pop.
                PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                Navigation.InsertPageBefore(Nav, PageBeforeNav);
                await Navigation.PopAsync(false);
            }
        }
        /// <summary>
        /// Clears any open popups, then shows the login popup with animation; the first constructor
        /// argument is a fixed 0 and the second is the page name the caller supplied.
        /// </summary>
        private async void GotoLogin(INavigation Navigation, string NamePage)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            PopupLoginPage Nav = new PopupLoginPage(0, NamePage);
            await Navigation.PushPopupAsync(Nav, true);
        }
        /// <summary>
        /// Same flow as GotoLogin but shows the PIN popup, used when a user id exists and the
        /// passcode check is due.
        /// </summary>
        private async void GotoLoginPin(INavigation Navigation, string NamePage)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            PopupLoginPin Nav = new PopupLoginPin(0, NamePage);
            await Navigation.PushPopupAsync(Nav, true);
        }
        /// <summary>
        /// Has the same body as GotoLoginPin but returns a Task, so callers can await the PIN popup
        /// push; it skips the user-type and user-id gate entirely.
        /// </summary>
        public async Task ShowNavigationLoginPinBioSetting(INavigation Navigation, string NamePage)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                CloseAllPopUp(Navigation);

            PopupLoginPin Nav = new PopupLoginPin(0, NamePage);
            await Navigation.PushPopupAsync(Nav, true);
        }

        /// <summary>
        /// Runs the login gate and, once it passes, resolves any pending privacy or consent pages
        /// and then opens the screen named by NamePage. Unknown names open nothing. Exceptions from
        /// parsing, the link APIs or navigation propagate to the caller.
        /// </summary>
        public async Task ShowNavigationLoginAsync(INavigation Navigation, string NamePage)
        {

            try
            {
                // The gate below matches ShowNavigationLogin, except that NamePage is forwarded to
                // the login and PIN popups.
                ExFlag.MyProperty = "0";
                if (UserType.MyProperty == "" || UserType.MyProperty == "C")
                {
                    if (UserId.MyProperty == "")
                    {
                        GotoLogin(Navigation, NamePage);
                    }
                    else
                    {
                        if (Utility.CheckRequestPasscodeVerify())
                        {
                            GotoLoginPin(Navigation, NamePage);
                        }
                        else
                        {
                            // From here on the user is signed in: the login time is refreshed and
                            // any open popups are dismissed before new pages are shown.
                            UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                                CloseAllPopUp(Navigation);

                            #region  Terms and Privacy
                            // Records whether a privacy or consent page was pushed on top; it
                            // later chooses between inserting the destination beneath that page
                            // and pushing it directly.
                            var hasFlag = false;
                            // For the consent screen only the privacy item is fetched, and PopupTC
                            // gets it with no consent list plus the page name.
                            if (NamePage == "ConsentPage")
                            {
                                ConsentServiceResponseModel privacyData = await this.GetPrivacyDataAsync();
                                if (privacyData != null)
                                {
                                    hasFlag = true;
                                    // The push is not awaited; the destination switch below reads
                                    // NavigationStack.Last() right after it, so the destination is
                                    // placed beneath whatever page is on top at that moment.
                                    Application.Current.MainPage.Navigation.PushAsync(new PopupTC(privacyData, null, NamePage));
                                }
                            }
                            else
                            {
                                // Both lookups always run here. A pending privacy item takes
                                // precedence and carries the consent list into PopupTC;
                                // ConsentLaunchPage is used only when there is no privacy item and
                                // the consent list has at least one entry.
                                ConsentServiceResponseModel privacyData = await this.GetPrivacyDataAsync();
                                List<ConsentServiceResponseModel> consentData = await this.GetConsentDataAsync();
                                if (privacyData != null)
                                {
                                    hasFlag = true;
                                    Application.Current.MainPage.Navigation.PushAsync(new PopupTC(privacyData, consentData, null));
                                }
                                else if (consentData != null && consentData.Any())
                                {
                                    // A null consent list and an empty list both skip
                                    // ConsentLaunchPage, so GetConsentDataAsync failing (empty
                                    // list) and having nothing to show (null) lead to the same
                                    // result.
                                    hasFlag = true;
                                    Application.Current.MainPage.Navigation.PushAsync(new ConsentLaunchPage(consentData));
                                }
                            }
                            #endregion

                            // With a consent page on top, each destination is inserted beneath it
                            // so it appears once the user leaves the consent page; without one,
                            // the later switch pushes it directly, mostly without animation.
                            if (hasFlag)
                            {
                                // Names are matched exactly and case-sensitively; an unmatched
                                // name falls to default and leaves only the consent page, if any,
                                // on screen.
                                switch (NamePage)
                                {
                                    #region Claim
                                    case "Claim":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new Claim(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );

                                        break;
                                    #endregion

                                    #region Eloan
                                    case "Eloan":
                                        // The E-Loan address appends the user id as nameId with an
                                        // empty verificationID; for a user id of 123 the query
                                        // ends "nameId=123&type_page=A&OpenByWebView=M".
                                        string Eloanurl = publicClassApi.UrlEloanEWithdraw + "/home/eloan?verificationID=&nameId=" + UserId.MyProperty + "&type_page=A&OpenByWebView=M";
                                        // Fixed page title passed to the web view page together
                                        // with the URL.
                                        string Title = "กู้กรมธรรม์ (E-Loan)";
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new WebViewEloan_Ewithdraw(Eloanurl, Title),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region paymentforchangepayType
                                    case "PayMent":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new PayMentItem(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region AddInsuredHappyClub
                                    case "insured":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                           new insured(),
                                           Application.Current.MainPage.Navigation.NavigationStack.Last()
                                       );
                                        break;
                                    #endregion

                                    #region Profile
                                    case "Profile":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                          new Profile(),
                                          Application.Current.MainPage.Navigation.NavigationStack.Last()
                                       );
                                        break;
                                    #endregion

                                    #region Covid19
                                    case "covid19":
                                        // Delegates to ShowNavigationLoginUrlAsync with hasFlag
                                        // true, which runs the gate again and then inserts the
                                        // COVID-19 eService page beneath the top page.
                                        await ShowNavigationLoginUrlAsync(Navigation, "covid19",hasFlag);
                                        break;
                                    #endregion

                                    #region Benefits
                                    case "Benefits":
                                        // Unlike the other cases, this one uses the Navigation
                                        // argument rather than the main page's navigation, so the
                                        // page lands on the caller's stack.
                                        Navigation.InsertPageBefore(
                                          new BenefitItem(),
                                          Navigation.NavigationStack.Last()
                                      );
                                        break;
                                    #endregion

                                    #region EService
                                    case "EService":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                           new eServiceLanding(publicClassApi.UrleService + "PolicyService"),
                                           Application.Current.MainPage.Navigation.NavigationStack.Last()
                                       );
                                        break;
                                    #endregion

                                    #region Insurance
                                    case "Insurance":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new Insurance(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region HappyLifeClub
                                    case "Privilege":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new PrivilegeV3(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region CustomerProfile
                                    case "CustomerProfile":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new CustomerProfile(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region HappyLifeClub
                                    case "PrivilegeStatus":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new PrivilegeStatus(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region HappyLifeClub
                                    case "PrivilegeDetail":
                                        PrivilegeDataModel itemplace = new PrivilegeDataModel();
                                        itemplace.NameId = UserId.MyProperty;
                                        // PrivilegeIdDetail must hold an integer string set
                                        // elsewhere before this call; int.Parse throws on blank or
                                        // non-numeric text, and the catch below rethrows it.
                                        itemplace.PrivilegeID = int.Parse(PrivilegeIdDetail.MyProperty);
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new PrivilegeDetailV3(itemplace),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region BenefitLife
                                    case "BarcodePage":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new BarcodePage(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region Consent
                                    case "ConsentPage":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new ConsentMainPage(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region SettingPage
                                    case "SettingPage":
                                        // Inserts PageSetting beneath the top page and then
                                        // removes the page two below it. Example: [A, B, Consent]
                                        // becomes [A, B, PageSetting, Consent] (count 4), and
                                        // removing index 1 leaves [A, PageSetting, Consent]. The
                                        // stack needs at least three pages after the insert, or
                                        // the index is out of range.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new PageSetting(), Application.Current.MainPage.Navigation.NavigationStack.Last());
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 3]);
                                        break;
                                    #endregion
                                    #region NewMenuPage
                                    case "NewMenuPage":
                                        // Same insert-then-remove pattern as SettingPage, here
                                        // with NewMenuPage taking the place of the page that sat
                                        // below it.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new NewMenuPage(), Application.Current.MainPage.Navigation.NavigationStack.Last());
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 3]);
                                        break;
                                    #endregion

                                    #region Notification
                                    case "Notification":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new Notification(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region NotificationSpecific
                                    case "NotiSpecific":
                                        // Opens the notification list with the "Specific"
                                        // argument, using the same insert-then-remove-at-Count-3
                                        // pattern as SettingPage.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new Notification("Specific"), Application.Current.MainPage.Navigation.NavigationStack.Last());
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 3]);
                                        break;
                                    #endregion

                                    #region SettingPage
                                    case "PageSetting2":

                                        // Identical to the SettingPage case above; both names lead
                                        // to the same stack change.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new PageSetting(), Application.Current.MainPage.Navigation.NavigationStack.Last());
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 3]);
                                        break;
                                    #endregion
                                    #region NewMenuPage
                                    case "NewMenuPage2":
                                        // Identical to the NewMenuPage case above.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new NewMenuPage(), Application.Current.MainPage.Navigation.NavigationStack.Last());
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 3]);
                                        break;
                                    #endregion

                                    #region InsuranceEloanEwithdraw
                                    case "InsuranceEloanEwithdraw":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new InsuranceEloanEwithdraw(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region ElectronicDocument
                                    case "DocElc":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new ListElectronicDocument(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region PersonalHistoryStatement
                                    case "PersonalHistoryStatement":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new ListPersonalHistoryStatement(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region PrivilegeStatus
                                    case "PrivilegeStatusFalse":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new PrivilegeStatusFalse(),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region PrivilegeDetailDeep
                                    // Inserts both the privilege list and the privilege detail
                                    // beneath the top page, in that order, so closing the consent
                                    // page shows the detail and going back shows the list.
                                    // Example: [A, Consent] becomes [A, PrivilegeV3,
                                    // PrivilegeDetailV3, Consent].
                                    case "PrivilegeDetailDeep":
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                           new PrivilegeV3(),
                                           Application.Current.MainPage.Navigation.NavigationStack.Last()
                                       );
                                        PrivilegeDataModel place = new PrivilegeDataModel();
                                        place.NameId = UserId.MyProperty;
                                        place.PrivilegeID = int.Parse(PrivilegeIdDetail.MyProperty);
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new PrivilegeDetailV3(place),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;
                                    #endregion

                                    #region CustomerPromotion
                                    case "CustomerPromotion":
                                        // No page is pushed; the API returns a link and it opens
                                        // in the external browser. A null result throws here and
                                        // is rethrown by the catch below.
                                        ResultLinkSystem data = await publicClassApi.GenerateLinkSystemLeadAndCampaign();
                                        await Utility.OpenExternalBrowser(data.UrlSystem);
                                        break;
                                    #endregion
                                    #region Outstanding
                                    case "OutstandingBalance":
                                        // Same external-browser flow as CustomerPromotion, using
                                        // the link for the outstanding balance system.
                                        ResultLinkSystem data2 = await publicClassApi.GenerateLinkSystemOutstandingBalance();
                                        await Utility.OpenExternalBrowser(data2.UrlSystem);
                                        break;
                                    #endregion
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // No consent page is on top, so destinations are pushed straight
                                // onto the main navigation stack; most pushes are not awaited and
                                // use no animation.
                                switch (NamePage)
                                {
                                    #region Claim
                                    case "Claim":
                                        Application.Current.MainPage.Navigation.PushAsync(new Claim(), false);
                                        break;
                                    #endregion

                                    #region Eloan
                                    case "Eloan":
                                        string Eloanurl = publicClassApi.UrlEloanEWithdraw + "/home/eloan?verificationID=&nameId=" + UserId.MyProperty + "&type_page=A&OpenByWebView=M";
                                        string Title = "กู้กรมธรรม์ (E-Loan)";
                                        Application.Current.MainPage.Navigation.PushAsync(new WebViewEloan_Ewithdraw(Eloanurl, Title), false);
                                        break;
                                    #endregion

                                    #region paymentforchangepayType
                                    case "PayMent":
                                        Application.Current.MainPage.Navigation.PushAsync(new PayMentItem(), false);
                                        break;
                                    #endregion

                                    #region AddInsuredHappyClub
                                    case "insured":
                                        Application.Current.MainPage.Navigation.PushAsync(new insured(), false);
                                        break;
                                    #endregion

                                    #region Profile
                                    case "Profile":
                                        Application.Current.MainPage.Navigation.PushAsync(new Profile(), false);
                                        break;
                                    #endregion

                                    #region Covid19
                                    case "covid19":
                                        // Passes hasFlag false, so ShowNavigationLoginUrlAsync
                                        // pushes the COVID-19 page and awaits the push instead of
                                        // inserting it.
                                        await ShowNavigationLoginUrlAsync(Navigation, "covid19", false);
                                        break;
                                    #endregion

                                    #region Benefits
                                    case "Benefits":
                                        // Unlike the inserted Benefits case, this push goes to the
                                        // main page's navigation, not the Navigation argument.
                                        Application.Current.MainPage.Navigation.PushAsync(new BenefitItem(), false);
                                        break;
                                    #endregion

                                    #region EService
                                    case "EService":
                                        Application.Current.MainPage.Navigation.PushAsync(new eServiceLanding(publicClassApi.UrleService + "PolicyService"), false);
                                        break;
                                    #endregion

                                    #region Insurance
                                    case "Insurance":
                                        Application.Current.MainPage.Navigation.PushAsync(new Insurance(), false);
                                        break;
                                    #endregion

                                    #region HappyLifeClub
                                    case "Privilege":
                                        Application.Current.MainPage.Navigation.PushAsync(new PrivilegeV3(), false);
                                        break;
                                    #endregion

                                    #region CustomerProfile
                                    case "CustomerProfile":
                                        Application.Current.MainPage.Navigation.PushAsync(new CustomerProfile(), false);
                                        break;
                                    #endregion

                                    #region HappyLifeClub
                                    case "PrivilegeStatus":
                                        Application.Current.MainPage.Navigation.PushAsync(new PrivilegeStatus(), false);
                                        break;
                                    #endregion

                                    #region HappyLifeClub
                                    case "PrivilegeDetail":
                                        PrivilegeDataModel itemplace = new PrivilegeDataModel();
                                        itemplace.NameId = UserId.MyProperty;
                                        itemplace.PrivilegeID = int.Parse(PrivilegeIdDetail.MyProperty);
                                        Application.Current.MainPage.Navigation.PushAsync(new PrivilegeDetailV3(itemplace), false);
                                        break;
                                    #endregion

                                    #region BenefitLife
                                    case "BarcodePage":
                                        Application.Current.MainPage.Navigation.PushAsync(new BarcodePage(), false);
                                        break;
                                    #endregion

                                    #region Consent
                                    case "ConsentPage":
                                        Application.Current.MainPage.Navigation.PushAsync(new ConsentMainPage(), false);
                                        break;
                                    #endregion

                                    #region SettingPage
                                    case "SettingPage":
                                        // Replaces the top page of the caller's stack with
                                        // PageSetting: it inserts beneath the caller's top page
                                        // and then pops that page without animation.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new PageSetting(), Navigation.NavigationStack.Last());
                                        await Navigation.PopAsync(false);
                                        break;
                                    #endregion
                                    #region NewMenuPage
                                    case "NewMenuPage":
                                        // Removes the top page, then the page second from the top
                                        // of the shortened stack: [A, B, C, D] becomes [A, B, C]
                                        // and then [A, C]. After that NewMenuPage is pushed
                                        // (unawaited, animated) and the caller's top page is
                                        // popped. The stack needs at least three pages or the
                                        // second removal is out of range.
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 1]);
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 2]);
                                        Application.Current.MainPage.Navigation.PushAsync(new NewMenuPage());
                                        await Navigation.PopAsync(false);
                                        break;
                                    #endregion

                                    #region Notification
                                    case "Notification":
                                        Application.Current.MainPage.Navigation.PushAsync(new Notification(), false);
                                        break;
                                    #endregion

                                    #region NotificationSpecific
                                    case "NotiSpecific":
                                        // Same replace-the-top pattern as SettingPage above, using
                                        // the "Specific" notification page.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new Notification("Specific"), Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                                        await Navigation.PopAsync(false);
                                        break;
                                    #endregion

                                    #region SettingPage
                                    case "PageSetting2":
                                        // The push is not awaited and uses the default animation;
                                        // the pop that follows removes whichever page is on top of
                                        // the caller's stack when it runs.
                                        Application.Current.MainPage.Navigation.PushAsync(new PageSetting());
                                        await Navigation.PopAsync(false);
                                        break;
                                    #endregion
                                    #region NewMenuPage
                                    case "NewMenuPage2":
                                        // Drops the top page, pushes NewMenuPage without awaiting,
                                        // then pops the caller's top page; compared with
                                        // NewMenuPage it removes only one page before the push.
                                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 1]);
                                        Application.Current.MainPage.Navigation.PushAsync(new NewMenuPage());
                                        await Navigation.PopAsync(false);
                                        break;
                                    #endregion

                                    #region InsuranceEloanEwithdraw
                                    case "InsuranceEloanEwithdraw":
                                        Application.Current.MainPage.Navigation.PushAsync(new InsuranceEloanEwithdraw(), false);
                                        break;
                                    #endregion

                                    #region ElectronicDocument
                                    case "DocElc":
                                        Application.Current.MainPage.Navigation.PushAsync(new ListElectronicDocument(), false);
                                        break;
                                    #endregion

                                    #region PersonalHistoryStatement
                                    case "PersonalHistoryStatement":
                                        Application.Current.MainPage.Navigation.PushAsync(new ListPersonalHistoryStatement(), false);
                                        break;
                                    #endregion

                                    #region PrivilegeStatus
                                    case "PrivilegeStatusFalse":
                                        Application.Current.MainPage.Navigation.PushAsync(new PrivilegeStatusFalse(), false);
                                        break;
                                    #endregion

                                    #region PrivilegeDetailDeep
                                    case "PrivilegeDetailDeep":
                                        PrivilegeDataModel place = new PrivilegeDataModel();
                                        place.NameId = UserId.MyProperty;
                                        place.PrivilegeID = int.Parse(PrivilegeIdDetail.MyProperty);
                                        // The detail page is pushed first and the list is inserted
                                        // beneath the page on top right after, so back navigation
                                        // from the detail leads to the privilege list.
                                        Application.Current.MainPage.Navigation.PushAsync(new PrivilegeDetailV3(place), false);
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                           new PrivilegeV3(),
                                           Application.Current.MainPage.Navigation.NavigationStack.Last()
                                       );
                                        break;
                                    #endregion

                                    #region CustomerPromotion
                                    case "CustomerPromotion":
                                        ResultLinkSystem data = await publicClassApi.GenerateLinkSystemLeadAndCampaign();
                                        // Same external-browser flow as the inserted case; no page
                                        // stack change happens.
                                        await Utility.OpenExternalBrowser(data.UrlSystem);
                                        break;
                                    #endregion
                                    #region Outstanding
                                    case "OutstandingBalance":
                                        ResultLinkSystem data2 = await publicClassApi.GenerateLinkSystemOutstandingBalance();
                                        // Opens the outstanding-balance link externally, exactly
                                        // as in the consent branch.
                                        await Utility.OpenExternalBrowser(data2.UrlSystem);
                                        break;
                                    #endregion
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-customer user types never reach consent lookup or routing; the current
                    // page is swapped for UserIsP.
                    GotoUserIsP(Navigation);
                }
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// Runs the same login gate and then opens only the "covid19" page; any other name does
        /// nothing. The hasFlag argument takes over the role of the consent flag in
        /// ShowNavigationLoginAsync, choosing insert-beneath-top or a direct push. This method runs
        /// no consent lookups of its own.
        /// </summary>
        public async Task ShowNavigationLoginUrlAsync(INavigation Navigation, string NamePage,bool hasFlag = false)
        {

            try
            {
                // Resets ExFlag and repeats the gate, so when called from ShowNavigationLoginAsync
                // the checks run a second time on the same session values.
                ExFlag.MyProperty = "0";
                if (UserType.MyProperty == "" || UserType.MyProperty == "C")
                {
                    if (UserId.MyProperty == "")
                    {
                        GotoLogin(Navigation, NamePage);
                    }
                    else
                    {
                        if (Utility.CheckRequestPasscodeVerify())
                        {
                            GotoLoginPin(Navigation, NamePage);
                        }
                        else
                        {
                            UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                                CloseAllPopUp(Navigation);

                            if (hasFlag)
                            {
                                switch (NamePage)
                                {
                                    case "covid19":
                                        // Inserted under the top page of the main navigation,
                                        // matching how ShowNavigationLoginAsync places
                                        // destinations behind a consent page.
                                        Application.Current.MainPage.Navigation.InsertPageBefore(
                                            new eServiceLanding(publicClassApi.UrleService_Covid19),
                                            Application.Current.MainPage.Navigation.NavigationStack.Last()
                                        );
                                        break;

                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                switch (NamePage)
                                {
                                    case "covid19":
                                        // Pushes on the caller's Navigation and awaits it with the
                                        // default animation, unlike most direct pushes in
                                        // ShowNavigationLoginAsync.
                                        await Navigation.PushAsync(new eServiceLanding(publicClassApi.UrleService_Covid19));

                                        break;

                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-customer user types get UserIsP here as well, and the hasFlag argument
                    // is ignored.
                    GotoUserIsP(Navigation);
                }
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// Pops every popup on the shared popup stack with animation. It is async void, so callers
        /// cannot await it, and their next steps may run before the popups are gone.
        /// </summary>
        public static async void CloseAllPopUp(INavigation Navigation)
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        /// <summary>
        /// Asks the consent service for the privacy item and returns it only when it should be
        /// shown, otherwise null. The response is read as an envelope with "status" and "output";
        /// output must be a JSON array of items. A null result means "nothing to show", and every
        /// failure also yields null.
        /// </summary>
        private async Task<ConsentServiceResponseModel> GetPrivacyDataAsync()
        {
            try
            {
                // Exactly one identity is sent: the device id when the user id is blank, otherwise
                // the user id, with the other field null.
                ConsentServiceRequestModel param = new ConsentServiceRequestModel()
                {
                    AppCode = "HAPPY_LIFE",
                    SiteCode = "HL_PrivacyConsent",
                    AuthId = string.IsNullOrWhiteSpace(UserId.MyProperty) ? PublicClass.DeviceId.MyProperty : null,
                    NameId = string.IsNullOrWhiteSpace(UserId.MyProperty) ? null : UserId.MyProperty,
                    ConsentCode = null,
                };

                // Uses the same endpoint as GetConsentDataAsync; only the site code in the request
                // differs.
                string jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/GetSiteCode", param);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // JToken.ToString renders a JSON boolean true as "True", so either a true
                    // boolean or the string "True" passes; a missing "status" throws and is caught
                    // below, returning null.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // An output marked with ErrorMessage is treated as no privacy item.
                        if (jsonDoc["output"].Contains("ErrorMessage"))
                        {
                            var dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            return null;
                        }
                        else
                        {
                            // Blank output text means the service returned nothing, which is also
                            // treated as no privacy item.
                            if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                            {
                                var dts = JsonConvert.DeserializeObject<IEnumerable<ConsentServiceResponseModel>>(jsonDoc["output"].ToString());
                                if (dts != null && dts.Any())
                                {
                                    // Only the first item is checked. If the stored PrivacyId is
                                    // blank, or differs from that item's ConsentId, the item is
                                    // returned: stored "15" with ConsentId 16 returns the item,
                                    // and stored "15" with ConsentId 15 returns null.
                                    if (string.IsNullOrWhiteSpace(PrivacyId.MyProperty) || PrivacyId.MyProperty != dts.FirstOrDefault().ConsentId.ToString())
                                    {
                                        return dts.FirstOrDefault();
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch 
            {
                // Any exception, whether from the network call, JSON parsing or a missing field,
                // is swallowed and reported as null, so login routing continues without a privacy
                // page.
                return null;
            }
        }

        /// <summary>
        /// Fetches consent items for the consent site code and returns those still without a status
        /// flag. It returns null on an error status, ErrorMessage output or blank output, and an
        /// empty list when an exception occurs; ShowNavigationLoginAsync treats null and empty the
        /// same way.
        /// </summary>
        private async Task<List<ConsentServiceResponseModel>> GetConsentDataAsync()
        {
            try
            {
                // The request and identity rules match GetPrivacyDataAsync; only the site code
                // differs.
                ConsentServiceRequestModel param = new ConsentServiceRequestModel()
                {
                    SiteCode = "HL_Consent",
                    AppCode = "HAPPY_LIFE",
                    AuthId = string.IsNullOrWhiteSpace(UserId.MyProperty) ? PublicClass.DeviceId.MyProperty : null,
                    NameId = string.IsNullOrWhiteSpace(UserId.MyProperty) ? null : UserId.MyProperty,
                    ConsentCode = null,
                };
                string jsonDocs = await publicClassApi.PostDataConsentApiAsync(publicClassApi.UrlApiHappyService, "lornevia/ConsentService/GetSiteCode", param);
                var jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // An output marked with ErrorMessage is treated as no pending consent
                        // items, the same way as in GetPrivacyDataAsync.
                        if (jsonDoc["output"].Contains("ErrorMessage"))
                        {
                            var dts = JsonConvert.DeserializeObject<ConsentServiceResponseModel>(jsonDoc["output"].ToString());
                            return null;
                        }
                        else
                        {
                            // Blank output means the service returned no items, so null is
                            // returned.
                            if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                            {
                                var dts = JsonConvert.DeserializeObject<IEnumerable<ConsentServiceResponseModel>>(jsonDoc["output"].ToString());
                                if (dts != null)
                                {
                                    // Keeps only items whose ConsentStatusFlag is null. Example:
                                    // flags null, true and null give a two-item list; if every
                                    // item has a flag, the list is empty.
                                    return dts.Where(o => !o.ConsentStatusFlag.HasValue).ToList();
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                // On failure an empty list is returned instead of null; callers that check Any()
                // skip the consent page either way.
                return new List<ConsentServiceResponseModel>();
            }
        }

        /// <summary>
        /// Same gate and return values as ShowNavigationLogin, but the given page name is passed to
        /// the login or PIN popup. It has no try/catch, so any exception reaches the caller
        /// directly.
        /// </summary>
        public bool ShowNavigationLogin_SavePage(INavigation Navigation, string _NamePage)
        {
            // Clears ExFlag before the checks, as every entry method here does.
            ExFlag.MyProperty = "0";
            if (UserType.MyProperty == "" || UserType.MyProperty == "C")
            {
                if (UserId.MyProperty == "")
                {
                    GotoLogin(Navigation, _NamePage);
                    return false;
                }
                else
                {
                    if (Utility.CheckRequestPasscodeVerify())
                    {
                        GotoLoginPin(Navigation, _NamePage);
                        return false;
                    }
                    else
                    {
                        // Reaching this line is the only way this method returns true, and the
                        // login time is refreshed just before it.
                        UserLoginTime.MyProperty = DateTime.UtcNow.Ticks.ToString();
                        return true;
                    }
                }
            }
            else
            {
                // Non-customer user types are redirected and the method returns false before the
                // page name is used.
                GotoUserIsP(Navigation);
                return false;
            }
        }
    }
}
