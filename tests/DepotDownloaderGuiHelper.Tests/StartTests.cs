/*
 * Checks startup with a saved language, how the localization service picks and switches languages,
 * and the file-system write probe. Each test uses its own TestApp; the language test also changes
 * the thread's UI culture and puts it back.
 */
using System.Globalization;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper.Tests;

public sealed class StartTests
{
    [Fact]
    public async Task Start_loads_the_saved_language_and_shows_home()
    {
        using var app = new TestApp();

        var home = await app.StartAsync(new AppSettings { Language = "en-US" });

        Assert.True(app.Main.IsInitialized);
        Assert.Same(app.Get<HomeViewModel>(), home);
        Assert.Equal("DepotDownloader GUI Helper", app.Main.AppTitle);
        Assert.Equal("Download one depot manifest with DepotDownloader", app.Main.AppSubtitle);
        Assert.Equal("Home", app.Main.HomeText);
        Assert.Equal("Download a manifest", home.StartManifestDownloadText);
        Assert.Equal("About", home.AboutText);
    }

    [Fact]
    public async Task Language_rules()
    {
        using var app = new TestApp();
        var localization = app.Get<ILocalizationService>();
        // The UI culture is restored in finally, so code that runs later does not inherit ja-JP or
        // fr-FR.
        var uiCulture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
            // "auto" follows the UI culture: ja-JP gives Japanese, while fr-FR gives en-US.
            await localization.InitializeAsync("auto");
            Assert.Equal("ja-JP", localization.CurrentLanguage);
            Assert.Equal("ホーム", localization.GetString("Common.Home"));

            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            await localization.InitializeAsync("auto");
            Assert.Equal("en-US", localization.CurrentLanguage);
        }
        finally
        {
            CultureInfo.CurrentUICulture = uiCulture;
        }

        // An unknown key comes back unchanged as its own text.
        Assert.Equal("No.Such.Key", localization.GetString("No.Such.Key"));

        var home = await app.StartAsync();
        // The handler is added after start, so exactly one event from the language change is
        // counted.
        var changes = 0;
        localization.LanguageChanged += (_, _) => changes++;
        await localization.ChangeLanguageAsync("ja-JP");

        Assert.Equal(1, changes);
        Assert.Equal("ja-JP", localization.CurrentLanguage);
        Assert.Equal("マニフェストをダウンロード", home.StartManifestDownloadText);
        Assert.Equal("ホーム", app.Main.HomeText);
    }

    [Fact]
    public void CanWriteToDirectory_creates_and_probes_the_folder()
    {
        using var app = new TestApp();
        var fileSystem = app.Get<IFileSystemService>();
        var regularFile = Path.Combine(app.Root, "file.txt");
        File.WriteAllText(regularFile, "x");
        var newFolder = Path.Combine(app.Root, "new", "folder");

        // A path below a regular file cannot be a folder, so the probe fails.
        Assert.False(fileSystem.CanWriteToDirectory(Path.Combine(regularFile, "sub")));
        // Missing parent folders are created, and the probe leaves no files behind in them.
        Assert.True(fileSystem.CanWriteToDirectory(newFolder));
        Assert.Empty(Directory.GetFiles(newFolder));
    }
}
