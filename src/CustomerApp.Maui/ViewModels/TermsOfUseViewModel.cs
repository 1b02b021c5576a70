/*
 * Backs the terms-of-use popup. It exposes fixed lists of legal text for the view to show, logs a
 * screen view when the popup appears, and offers commands to close the popup, move on to the
 * privacy popup or start an email. The list properties hold no state: each read builds a new list
 * holding the same strings. The RelayCommand attributes make the toolkit generate command
 * properties from these methods, and the view binds to those properties.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Input;
using CustomerApp.Helpers;
using CustomerApp.Services.AnalyticsService;
using CustomerApp.Services.NavigationService;

namespace CustomerApp.ViewModels;

public partial class TermsOfUseViewModel : ViewModelBase
{
    /// <summary>
    /// Analytics sink, used only to record the screen view in ViewAppeared.
    /// </summary>
    private readonly IAnalyticsService _analyticsService;

    /// <summary>
    /// Navigation and preferences go to the base class; only the analytics service is kept here.
    /// </summary>
    public TermsOfUseViewModel(INavigationService navigationService, IPreferences preferences, IAnalyticsService analyticsService) : base(navigationService, preferences)
    {
        _analyticsService = analyticsService;
    }
    
    /// <summary>
    /// Expression-bodied getter, so each read allocates a new list of the same two strings; nothing
    /// is cached or shared between reads.
    /// </summary>
    public IEnumerable<string> AppAcknowledgements => new List<string>
    {
        "cause your device to automatically communicate with our servers to deliver the App's functionality and to record usage metrics; and",
        "affect app-related preferences or data stored in your device."
    };

    /// <summary>
    /// Each entry ends with a semicolon, "and" or a full stop, so the entries read as clauses of
    /// one running list in this order.
    /// </summary>
    public IEnumerable<string> UserObligations => new List<string>
    {
        "only upload images of relevant vehicles, and not images of any other content;",
        "not use the App in any unlawful manner, for any unlawful purpose, or in any manner inconsistent with these terms, or act fraudulently or maliciously, for example, by hacking into or inserting malicious code, such as viruses, or harmful data, into the App;",
        "not infringe our intellectual property rights or those of any third party in relation to your use of the App (to the extent that such use is not licensed by these terms);",
        "not use any trademarks, service marks or copyrighted materials appearing on the App, including but not limited to any logos or characters, without the express written consent of the owner of the mark or copyright;",
        "not use the App in a manner that is defamatory, offensive or otherwise objectionable;",
        "not translate, merge, adapt, vary, alter or modify, the whole or any part of the App nor permit the App to be combined with, or become incorporated in, any other programs;",
        "not disassemble, de-compile, reverse engineer or create derivative works based on the whole or any part of the App nor attempt to do any such things;",
        "not use the App in a way that could damage, disable, overburden, impair or compromise our systems or security or interfere with other users; and",
        "not collect or harvest any information or data from the App or our systems or attempt to decipher any transmissions to or from the servers running the services provided via the App.",
    };

    /// <summary>
    /// Verbatim strings, but they contain no quotes or backslashes, so the @ prefix does not change
    /// their text.
    /// </summary>
    public IEnumerable<string> ExtraCarGuidance => new List<string>
    {
        @"MPG figures are supplied via car manufacturers from government tested figures. Any stated MPG should be used as a guide only. MPG figures can be affected, up or down, by a number of factors including; road conditions, flat or undulating landscapes, wear and tear of vehicles, driving style of different drivers, weights transported in vehicles, recently maintained vehicles compared to those partly between services etc. This list is not exhaustive; and",
        @"Certain vehicle information, including descriptions and specifications, is provided by CAP Motor Research Limited (CAP). All CAP data is provided independently and Northway Motors accepts no responsibility for errors in CAP data, descriptions or specifications."
    };

    /// <summary>
    /// The entries are ordered to read as one sentence, with "and" placed before the last item.
    /// </summary>
    public IEnumerable<string> NotLiableForTerms => new List<string>
    {
        "death or personal injury resulting from our negligence;",
        @"fraud and/or fraudulent misrepresentation; and",
        "any other liability that cannot be excluded or limited by applicable law."
    };

    /// <summary>
    /// Base appear logic runs first. The view is then logged under this popup's own screen name,
    /// which differs from the name the main terms screen logs.
    /// </summary>
    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _analyticsService.LogScreenView("T&Cs Popup");
    }

    /// <summary>
    /// Awaits closing this popup before navigating, so the privacy popup is opened only after this
    /// one has been dismissed.
    /// </summary>
    [RelayCommand]
    public async Task OpenHereTapped()
    {
        await CloseTapped();
        await NavigationService.NavigateToPopupAsync<PrivacyViewModel>();
    }

    /// <summary>
    /// Passes a fixed feedback address to the shared email helper; no analytics event is logged for
    /// this tap.
    /// </summary>
    [RelayCommand]
    public void EmailUsTapped()
    {
        EmailHelper.SendEmail("app.feedback@northwaymotors.example");
    }

    /// <summary>
    /// Also used as the first step of OpenHereTapped.
    /// </summary>
    [RelayCommand]
    public async Task CloseTapped()
    {
        await NavigationService.ClosePopupAsync();
    }
}
