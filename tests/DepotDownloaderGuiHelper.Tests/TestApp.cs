/*
 * Builds the app's service container for tests in a throwaway profile folder and offers helpers
 * that start the app and read the current screen. The environment variables are set before the
 * provider is built, and the doubles are registered after the app's own services, so resolving
 * those interfaces returns the doubles. Main is created and attached to navigation in the
 * constructor, so Screen can read whatever StartAsync or a command navigated to. Dispose disposes
 * the container and deletes the whole folder.
 */
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;
using Microsoft.Extensions.DependencyInjection;

// Each test points the profile folders at its own temporary folder, so tests must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DepotDownloaderGuiHelper.Tests;

/// <summary>
/// The app's container as App.xaml.cs builds it, in a fresh temporary profile, with doubles for
/// the two dialog services and the browser.
/// </summary>
internal sealed class TestApp : IDisposable
{
    private readonly ServiceProvider _provider;

    public TestApp()
    {
        // Each instance gets its own folder with a unique name.
        Root = Directory.CreateTempSubdirectory("ddgh-test-").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
        Environment.SetEnvironmentVariable("HOME", Root);

        var services = new ServiceCollection();
        services.AddDepotDownloaderGuiHelper();
        // Pickers and Links are set by their initializers before this body runs; one PickerDouble
        // serves both picker interfaces, so a single Answer drives both folder and file dialogs.
        services.AddSingleton<IFolderPickerService>(Pickers);
        services.AddSingleton<IFilePickerService>(Pickers);
        services.AddSingleton<IExternalLinkService>(Links);
        _provider = services.BuildServiceProvider();

        Main = Get<MainViewModel>();
        Get<INavigationService>().Attach(Main);
    }

    public string Root { get; }

    public MainViewModel Main { get; }

    public PickerDouble Pickers { get; } = new();

    public LinkRecorder Links { get; } = new();

    public T Get<T>() where T : notnull => _provider.GetRequiredService<T>();

    /// <summary>
    /// IsType fails the test if another screen is showing, and returns the screen typed.
    /// </summary>
    public T Screen<T>() => Assert.IsType<T>(Main.CurrentViewModel);

    public async Task<HomeViewModel> StartAsync(AppSettings? settings = null)
    {
        // The settings file is written before initialization reads it; with no settings given,
        // en-US keeps the texts English.
        await new JsonFileStore().SaveAsync(AppPaths.SettingsFilePath, settings ?? new AppSettings { Language = "en-US" });
        await Main.InitializeAsync();
        return Screen<HomeViewModel>();
    }

    /// <summary>
    /// Fails when a text property or list entry of the screen still shows a localization key.
    /// </summary>
    public static void AssertAllTextsLocalized(object screen)
    {
        var texts = screen.GetType().GetProperties()
            .Select(property => property.GetValue(screen))
            .SelectMany(value => value switch
            {
                string text => [text],
                IEnumerable<string> list => list,
                _ => []
            });
        // "Common.Home" matches this pattern (a capitalised word followed by dotted parts) and
        // fails, while "Download a manifest" has spaces and passes.
        Assert.All(texts, text => Assert.DoesNotMatch(@"^[A-Z][A-Za-z]+(\.[A-Za-z0-9]+)+$", text));
    }

    public void Dispose()
    {
        _provider.Dispose();
        Directory.Delete(Root, recursive: true);
    }

    public sealed class PickerDouble : IFolderPickerService, IFilePickerService
    {
        public string? Answer { get; set; }

        /// <summary>
        /// Both pickers ignore their arguments and return the preset Answer, which may be null.
        /// </summary>
        public string? PickFolder(string title, string initialDirectory) => Answer;

        public string? PickFile(string title, string filter, string initialDirectory) => Answer;
    }

    public sealed class LinkRecorder : IExternalLinkService
    {
        public List<string> Opened { get; } = [];

        /// <summary>
        /// The URL is recorded in order, and no browser is opened.
        /// </summary>
        public void OpenUrl(string url) => Opened.Add(url);
    }
}
