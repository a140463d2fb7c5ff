/*
 * Drives the settings screen and the path-resolver and health-check services end to end inside a
 * fresh TestApp per test. OpenSettingsAsync saves known settings, starts the app, navigates from
 * home to settings and waits for that screen to load before any test reads it. The tests then
 * change view-model properties, run commands and compare the result with what ISettingsService
 * reads back from disk. The resolver and health-check tests use the bundled DepotDownloader file
 * in place, so they touch the same file from each TestApp.
 */
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper.Tests;

public sealed class SettingsTests
{
    [Fact]
    public async Task Settings_load_validate_save_and_switch_the_language()
    {
        using var app = new TestApp();
        var settings = await OpenSettingsAsync(app);

        // The expected values are the ones OpenSettingsAsync seeded: the folder, the download
        // limit 4 shown as text, and en-US.
        Assert.Equal(("/data/out", "4", true), (settings.DefaultOutputDirectory, settings.DefaultMaxDownloadsText, settings.IsLanguageEnglishSelected));
        Assert.Equal($"Using the bundled DepotDownloader: {AppPaths.BundledDepotDownloaderPath}", settings.ResolvedPathMessage);

        // Re-running initialization reloads from disk, so the unsaved edit "12" is replaced by the
        // saved "4".
        settings.DefaultMaxDownloadsText = "12";
        await settings.InitializeAsyncCommand.ExecuteAsync(null);
        Assert.Equal("4", settings.DefaultMaxDownloadsText);

        // The file text is kept so the test can show that a rejected save leaves the settings file
        // unchanged.
        var savedText = File.ReadAllText(AppPaths.SettingsFilePath);
        // A whitespace-only folder is treated as empty, so saving stops with a single validation
        // error.
        settings.DefaultOutputDirectory = " ";
        await settings.SaveCommand.ExecuteAsync(null);

        Assert.Equal(["Enter the default output folder."], settings.ValidationErrors);
        Assert.Equal(savedText, File.ReadAllText(AppPaths.SettingsFilePath));

        var outputDirectory = Path.Combine(app.Root, "out");
        settings.DefaultOutputDirectory = outputDirectory;
        settings.DefaultMaxDownloadsText = "12";
        // Japanese is picked before saving, so the success message and the title come back in
        // Japanese, and the main window's Home text changes too, showing the switch reaches other
        // view models.
        settings.IsLanguageJapaneseSelected = true;
        await settings.SaveCommand.ExecuteAsync(null);

        var saved = await app.Get<ISettingsService>().LoadAsync();
        Assert.Equal(("ja-JP", outputDirectory, 12), (saved.Language, saved.DefaultOutputDirectory, saved.DefaultMaxDownloads));
        Assert.False(settings.HasValidationErrors);
        Assert.Equal("設定を保存しました。", settings.InfoMessage);
        Assert.Equal("設定", settings.Title);
        Assert.Equal("ホーム", app.Main.HomeText);
    }

    [Fact]
    public async Task Check_runs_the_chosen_tool_and_clear_falls_back_to_the_bundled_one()
    {
        using var app = new TestApp();
        var settings = await OpenSettingsAsync(app);
        var chosenPath = Path.Combine(app.Root, "DepotDownloader.exe");
        // A copy at a new path lets the resolved message name the chosen file rather than the
        // bundled one, while it still runs.
        File.Copy(AppPaths.BundledDepotDownloaderPath, chosenPath);
        // The browse command receives this path from the picker double.
        app.Pickers.Answer = chosenPath;

        settings.BrowseDepotDownloaderCommand.Execute(null);
        await settings.CheckDepotDownloaderCommand.ExecuteAsync(null);

        Assert.Equal($"Using the chosen file: {chosenPath}", settings.ResolvedPathMessage);
        Assert.Equal("DepotDownloader works. DepotDownloader stand-in 1.0.0", settings.HealthCheckMessage);

        // Clearing empties the path, so resolution falls back to the bundled tool.
        settings.ClearDepotDownloaderPathCommand.Execute(null);

        Assert.Equal("", settings.DepotDownloaderPath);
        Assert.Equal($"Using the bundled DepotDownloader: {AppPaths.BundledDepotDownloaderPath}", settings.ResolvedPathMessage);
    }

    [Fact]
    public void Resolver_prefers_the_settings_path_then_the_bundled_tool()
    {
        using var app = new TestApp();
        var resolver = app.Get<IDepotDownloaderPathResolver>();
        var userPath = Path.Combine(app.Root, "DepotDownloader.exe");
        var missingPath = Path.Combine(app.Root, "missing.exe");
        File.WriteAllText(userPath, "");
        var bundledPath = AppPaths.BundledDepotDownloaderPath;

        // The path is saved with spaces around it, and the expected result has them trimmed.
        Assert.Equivalent(
            new DepotDownloaderPathResolveResult { IsResolved = true, Path = userPath, Source = DepotDownloaderPathSource.UserSpecified },
            resolver.Resolve(new AppSettings { DepotDownloaderPath = $" {userPath} " }));
        // A missing chosen file is not resolved and is reported as such; resolution does not fall
        // back to the bundled file, even though it exists.
        Assert.Equivalent(
            new DepotDownloaderPathResolveResult { Path = missingPath, Source = DepotDownloaderPathSource.UserSpecified, Issue = DepotDownloaderPathResolveIssue.UserSpecifiedFileMissing },
            resolver.Resolve(new AppSettings { DepotDownloaderPath = missingPath }));
        // A whitespace-only path counts as unset, so the bundled tool is used.
        Assert.Equivalent(
            new DepotDownloaderPathResolveResult { IsResolved = true, Path = bundledPath, Source = DepotDownloaderPathSource.Bundled },
            resolver.Resolve(new AppSettings { DepotDownloaderPath = " " }));

        // The bundled file is moved aside to make it missing; the finally block puts it back so
        // later tests still find it.
        File.Move(bundledPath, bundledPath + ".away");
        try
        {
            Assert.Equivalent(
                new DepotDownloaderPathResolveResult { Source = DepotDownloaderPathSource.None, Issue = DepotDownloaderPathResolveIssue.BundledFileMissing },
                resolver.Resolve(new AppSettings()));
        }
        finally
        {
            File.Move(bundledPath + ".away", bundledPath);
        }
    }

    [Fact]
    public async Task Health_check_tells_missing_unstartable_and_working_tools_apart()
    {
        using var app = new TestApp();
        var healthCheck = app.Get<IDepotDownloaderHealthCheckService>();
        // The script exists but has no execute permission, since File.WriteAllText creates a plain
        // file, so it cannot be started.
        var withoutRunBit = Path.Combine(app.Root, "DepotDownloader.exe");
        File.WriteAllText(withoutRunBit, "#!/bin/sh\necho DepotDownloader\n");

        var missing = await healthCheck.CheckAsync(Path.Combine(app.Root, "missing.exe"), CancellationToken.None);
        var notStartable = await healthCheck.CheckAsync(withoutRunBit, CancellationToken.None);
        var working = await healthCheck.CheckAsync(AppPaths.BundledDepotDownloaderPath, CancellationToken.None);

        Assert.Equal((false, DepotDownloaderHealthIssue.FileNotFound), (missing.Exists, missing.Issue));
        Assert.Equal((true, false, DepotDownloaderHealthIssue.CannotExecute), (notStartable.Exists, notStartable.CanExecute, notStartable.Issue));
        Assert.Equal((true, DepotDownloaderHealthIssue.None), (working.CanExecute, working.Issue));
        Assert.Equal("DepotDownloader stand-in 1.0.0", working.VersionText);
        Assert.Contains("Usage: DepotDownloader", working.StandardOutput);
    }

    private static async Task<SettingsViewModel> OpenSettingsAsync(TestApp app)
    {
        var home = await app.StartAsync(new AppSettings { Language = "en-US", DefaultOutputDirectory = "/data/out", DefaultMaxDownloads = 4 });
        home.OpenSettingsCommand.Execute(null);
        var settings = app.Screen<SettingsViewModel>();
        // ExecutionTask is null until the command has started; OpenSettingsCommand starts it, and
        // awaiting it makes sure the saved values are loaded.
        await settings.InitializeAsyncCommand.ExecutionTask!;
        return settings;
    }
}
