/*
 * End-to-end tests that drive the screen models through TestApp as a user would: fill in the form,
 * confirm, run the tool, watch progress, then check the result screen, history and files on disk.
 * They cover the form's validation list, a successful download, a manifest the tool cannot serve,
 * cancellation, and the order of error hints. Each test builds its own TestApp and disposes it at
 * the end.
 */
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper.Tests;

/// <summary>
/// Downloads run the DepotDownloader stand-in, which serves depot 1001, manifest
/// 5480000000000000001 from stubs/DepotDownloader/depots.
/// </summary>
public sealed class DownloadTests
{
    /// <summary>
    /// The one manifest the served depot holds; the failure test uses "42" instead.
    /// </summary>
    private const string ShippedManifestId = "5480000000000000001";

    [Fact]
    public async Task Form_lists_every_error_and_confirm_back_keeps_the_typed_ids()
    {
        using var app = new TestApp();
        var form = await OpenFormAsync(app);
        // Each field gets a different fault. The blank folder, "12a" as the manifest and username
        // mode with no name each add a message, and App and Depot are never set. The expected list
        // keeps the form's own order.
        form.OutputDirectory = " ";
        form.ManifestId = "12a";
        form.IsUsernameLoginMode = true;

        form.NextCommand.Execute(null);

        Assert.True(form.HasValidationErrors);
        Assert.Equal(
            [
                "Enter the App ID.",
                "Enter the Depot ID.",
                "The Manifest ID must be a positive whole number.",
                "Choose an output folder.",
                "Enter your Steam username, or choose another login method."
            ],
            form.ValidationErrors);

        // Setting Pickers.Answer decides what the folder picker returns, so the command fills the
        // folder as if the user had chosen it.
        app.Pickers.Answer = Path.Combine(app.Root, "picked");
        form.SelectOutputDirectoryCommand.Execute(null);
        form.AppId = "1000";
        form.DepotId = "1001";
        // Spaces around the id are accepted. The preview shows the trimmed id, while the field
        // keeps exactly what was typed.
        form.ManifestId = $" {ShippedManifestId} ";
        form.Username = "someone";
        form.NextCommand.Execute(null);

        var confirm = app.Screen<ConfirmDownloadViewModel>();
        // The download folder is the chosen folder plus
        // App_{app}_Depot_{depot}_Manifest_{manifest}, for example
        // App_1000_Depot_1001_Manifest_5480000000000000001.
        var outputDirectory = Path.Combine(app.Root, "picked", $"App_1000_Depot_1001_Manifest_{ShippedManifestId}");
        Assert.Equal("Username and password", confirm.LoginMethodText);
        // EndsWith is used because the preview starts with the executable path, which depends on
        // where the test runs.
        Assert.EndsWith(
            $" -app 1000 -depot 1001 -manifest {ShippedManifestId} -dir {outputDirectory} -username someone -max-downloads 8",
            confirm.CommandPreviewText);

        confirm.BackCommand.Execute(null);
        Assert.Same(form, app.Screen<ManifestDownloadViewModel>());
        // After Back, the form's initialization is awaited again, and the typed ids must still be
        // there once it ends.
        await form.InitializeAsyncCommand.ExecutionTask!;
        Assert.Equal(("1000", "1001", $" {ShippedManifestId} "), (form.AppId, form.DepotId, form.ManifestId));
    }

    [Fact]
    public async Task Download_runs_the_tool_saves_the_files_log_and_history()
    {
        using var app = new TestApp();
        var (progress, statuses) = await StartDownloadAsync(app, ShippedManifestId);

        // Awaiting the progress model's initialization runs the download to the end, while the
        // handler set up in StartDownloadAsync records each status.
        await progress.InitializeAsync();

        var outputDirectory = Path.Combine(app.Root, "downloads", $"App_1000_Depot_1001_Manifest_{ShippedManifestId}");
        Assert.Equal("Finished", progress.StatusText);
        Assert.True(progress.CanCloseOrContinue);
        // Distinct drops repeats of the same status, but the order must still match this sequence.
        Assert.Equal(
            ["Connecting to Steam...", "Preparing the download...", "Downloading...", "Finished"],
            statuses.Distinct());
        Assert.Equal("A file in a sub-folder of the sample depot.\n", File.ReadAllText(Path.Combine(outputDirectory, "docs", "notes.txt")));
        Assert.True(File.Exists(Path.Combine(outputDirectory, "readme.txt")));
        Assert.True(File.Exists(Path.Combine(outputDirectory, "settings.ini")));

        var saved = Assert.Single(await app.Get<IHistoryService>().LoadAsync());
        Assert.Equal((DownloadJobStatus.Succeeded, 0), (saved.Status, saved.ExitCode));
        // History keeps the log file's path, and each line in that file starts with its level in
        // brackets.
        Assert.Contains("[Info] Got AppInfo for 1000", File.ReadAllText(saved.LogFilePath));
        // The 121 bytes over 3 files are the three files checked on disk above.
        Assert.Contains("Total downloaded: 121 bytes (3 files)", progress.LogText);

        progress.ContinueCommand.Execute(null);
        var result = app.Screen<JobResultViewModel>();
        Assert.Equal(("Succeeded", "0", true), (result.StatusText, result.ExitCodeText, result.CanOpenDetailedGuide));

        result.HomeCommand.Execute(null);
        app.Screen<HomeViewModel>().OpenHistoryCommand.Execute(null);
        var history = app.Screen<HistoryViewModel>();
        await history.InitializeAsyncCommand.ExecutionTask!;
        var row = Assert.Single(history.Items);
        Assert.Equal((ShippedManifestId, "Succeeded", outputDirectory), (row.ManifestId, row.StatusText, row.OutputDirectory));
    }

    [Fact]
    public async Task Missing_manifest_fails_with_the_manifest_hint()
    {
        using var app = new TestApp();
        // Manifest "42" is not served, so the tool prints a manifest error and exits with code 1.
        var (progress, _) = await StartDownloadAsync(app, "42");

        await progress.InitializeAsync();

        Assert.Equal("Failed", progress.StatusText);
        // The primary text comes from the manifest hint, while ErrorSummary is the tool's last
        // error line taken as it is.
        Assert.Equal("The manifest could not be found or downloaded.", progress.PrimaryErrorText);
        Assert.Equal("Error: manifest 42 for depot 1001 is not available.", progress.ErrorSummary);

        progress.ContinueCommand.Execute(null);
        var result = app.Screen<JobResultViewModel>();
        Assert.Equal("The manifest could not be found or downloaded.", result.PrimaryMessage);
        Assert.Equal("Check the App, Depot and Manifest ids, then retry.", result.NextStepsText);
        Assert.Equal("1", result.ExitCodeText);
        Assert.False(result.CanOpenDetailedGuide);

        // Retry returns to the form with the failed manifest id still filled in.
        result.RetryCommand.Execute(null);
        Assert.Equal("42", app.Screen<ManifestDownloadViewModel>().ManifestId);
    }

    [Fact]
    public async Task Cancel_stops_the_tool()
    {
        using var app = new TestApp();
        var (progress, _) = await StartDownloadAsync(app, ShippedManifestId);

        // Cancelled at once, the tool is killed as soon as it starts, however slowly its output
        // comes back, so it can never reach its closing line.
        progress.CancelCommand.Execute(null);
        await progress.InitializeAsync();

        Assert.Equal("Cancelled", progress.StatusText);
        Assert.Equal(DownloadJobStatus.Cancelled, Assert.Single(await app.Get<IHistoryService>().LoadAsync()).Status);
        // Reads every process's command line under /proc and looks for the test's root folder,
        // which the tool's arguments contain. An empty result means nothing from the killed tree
        // is still running.
        var toolsStillRunning = Directory.GetDirectories("/proc")
            .Select(folder => TryRead(Path.Combine(folder, "cmdline")))
            .Where(commandLine => commandLine.Contains(app.Root));
        Assert.Empty(toolsStillRunning);
        Assert.DoesNotContain("Total downloaded", progress.LogText);
    }

    /// <summary>
    /// Each row gives an exit code, the log text and the expected keys in rule order. The last row
    /// expects login before network even though the timeout comes first in the text, and a repeated
    /// sign gives only one key. The row with the framework-missing exit code and empty text still
    /// gets the runtime hint.
    /// </summary>
    [Theory]
    [InlineData(null, "Got AppInfo for 1000\nTotal downloaded: 121 bytes", new string[0])]
    [InlineData(null, "An error occurred trying to start process 'DepotDownloader.exe'. Permission denied", new[] { "ErrorHint.DepotDownloaderNotFound" })]
    [InlineData(null, "You must install or update .NET to run this application.", new[] { "ErrorHint.RuntimeMissing" })]
    [InlineData(unchecked((int)0x80008096), "", new[] { "ErrorHint.RuntimeMissing" })]
    [InlineData(1, "Depot 1001 is not available from this account.", new[] { "ErrorHint.LoginRequired" })]
    [InlineData(1, "Error: manifest 42 for depot 1001 is not available.", new[] { "ErrorHint.ManifestUnavailable" })]
    [InlineData(1, "Connection timed out\nLogin failed\nConnection timed out", new[] { "ErrorHint.LoginRequired", "ErrorHint.NetworkIssue" })]
    public void Error_hints_follow_the_signs_in_priority_order(int? exitCode, string logText, string[] expectedKeys)
    {
        using var app = new TestApp();

        Assert.Equal(expectedKeys, app.Get<IErrorHintService>().GetHintKeys(exitCode, logText));
    }

    /// <summary>
    /// Opens the form from Home and waits for the form's own initialization to finish before
    /// handing it back.
    /// </summary>
    private static async Task<ManifestDownloadViewModel> OpenFormAsync(TestApp app)
    {
        var home = await app.StartAsync();
        home.StartManifestDownloadCommand.Execute(null);
        var form = app.Screen<ManifestDownloadViewModel>();
        await form.InitializeAsyncCommand.ExecutionTask!;
        return form;
    }

    /// <summary>
    /// Uses anonymous login, so no username is needed, and downloads into a folder under the test's
    /// root.
    /// </summary>
    private static async Task<(JobProgressViewModel Progress, List<string> Statuses)> StartDownloadAsync(TestApp app, string manifestId)
    {
        var form = await OpenFormAsync(app);
        form.AppId = "1000";
        form.DepotId = "1001";
        form.ManifestId = manifestId;
        form.OutputDirectory = Path.Combine(app.Root, "downloads");
        form.IsAnonymousLoginMode = true;
        form.NextCommand.Execute(null);
        app.Screen<ConfirmDownloadViewModel>().StartCommand.Execute(null);

        var progress = app.Screen<JobProgressViewModel>();
        // The list starts with the current status, and each later StatusText change is appended in
        // the order it is raised.
        var statuses = new List<string> { progress.StatusText };
        progress.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(JobProgressViewModel.StatusText))
            {
                lock (statuses)
                {
                    statuses.Add(progress.StatusText);
                }
            }
        };
        return (progress, statuses);
    }

    /// <summary>
    /// A process that ends during the scan can leave its cmdline unreadable. The IOException then
    /// gives an empty string, which never contains the root folder.
    /// </summary>
    private static string TryRead(string path)
    {
        try
        {
            return File.ReadAllText(path);
        }
        catch (IOException)
        {
            return "";
        }
    }
}
