// The MAUI app, started through MainApplication and MainActivity on the device, shows the terms on a first run, then the tabs.
using Xunit;

namespace Maui.Tests;

public class StartTests
{
    [Fact]
    public void First_run_shows_the_terms_and_once_they_are_accepted_the_tabs()
    {
        using var app = new MauiSession(acceptTerms: false);

        Assert.Contains("TermsPage", app.Run("show"));
        Assert.DoesNotContain("Tab [tap]", app.Run("show"));
        app.Run("tap I accept the terms");
        var screen = app.Run("tap Continue");

        foreach (var tab in new[] { "Log in", "Search", "Branches", "Discover more" }) Assert.Contains($"Tab [tap] \"{tab}\"", screen);
        Assert.DoesNotContain("TermsPage", screen);
    }

    [Fact]
    public void Logging_in_shows_my_car()
    {
        using var app = new MauiSession();

        Assert.Contains("MyCarPage", app.LogIn());
    }
}
