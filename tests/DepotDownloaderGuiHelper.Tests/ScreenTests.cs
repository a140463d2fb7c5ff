/*
 * Checks the Help, About and placeholder screens. Their texts must come out localized, their
 * buttons must open the expected links through the test's link recorder, and going back home must
 * return the same Home instance.
 */
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper.Tests;

public sealed class ScreenTests
{
    [Fact]
    public async Task Help_shows_its_texts_and_opens_the_guide()
    {
        using var app = new TestApp();
        var home = await app.StartAsync();

        home.OpenHelpCommand.Execute(null);
        var help = app.Screen<HelpViewModel>();
        help.OpenDetailedGuideCommand.Execute(null);

        Assert.Equal("Help", help.Title);
        // These counts pin the number of items in each help section, so adding or removing an item
        // means updating the test.
        Assert.Equal(6, help.BasicSteps.Count);
        Assert.Equal(3, help.LoginMethods.Count);
        Assert.Equal(4, help.CommonErrors.Count);
        TestApp.AssertAllTextsLocalized(help);
        // Links.Opened lists the addresses the app asked to open, in order.
        Assert.Equal([AppLinks.BlogGuideUrl], app.Links.Opened);
    }

    [Fact]
    public async Task About_opens_the_project_page_and_the_steam_site()
    {
        using var app = new TestApp();
        var home = await app.StartAsync();

        home.OpenAboutCommand.Execute(null);
        var about = app.Screen<AboutViewModel>();
        about.OpenDepotDownloaderProjectCommand.Execute(null);
        about.OpenSteamOfficialCommand.Execute(null);

        TestApp.AssertAllTextsLocalized(about);
        Assert.Equal(["https://github.com/SteamRE/DepotDownloader", "https://store.steampowered.com/"], app.Links.Opened);
        about.HomeCommand.Execute(null);
        // This is the same instance because HomeViewModel is registered as a singleton.
        Assert.Same(home, app.Main.CurrentViewModel);
    }

    [Fact]
    public async Task Placeholder_shows_its_keys_texts_and_goes_back_home()
    {
        using var app = new TestApp();
        var home = await app.StartAsync();

        // The placeholder is put on screen directly through the factory. Its key "Home.History"
        // becomes the title, shown here as "History".
        app.Main.CurrentViewModel = app.Get<IViewModelFactory>().CreatePlaceholder("Home.History");
        var placeholder = app.Screen<PlaceholderViewModel>();

        Assert.Equal("History", placeholder.Title);
        Assert.Equal("This screen is not available yet.", placeholder.Description);
        Assert.Equal("Back to Home", placeholder.BackHomeText);
        placeholder.BackHomeCommand.Execute(null);
        Assert.Same(home, app.Main.CurrentViewModel);
    }
}
