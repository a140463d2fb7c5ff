/*
 * Builds the per-user folders and files for settings, history and logs, plus the path of the
 * DepotDownloader copy shipped with the app. Each property works its path out again on every read.
 */
namespace DepotDownloaderGuiHelper.Infrastructure;

public static class AppPaths
{
    private static string AppDataRoot => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

    public static string AppDataDirectory => Path.Combine(AppDataRoot, "DepotDownloaderGuiHelper");

    public static string SettingsFilePath => Path.Combine(AppDataDirectory, "settings.json");

    public static string HistoryFilePath => Path.Combine(AppDataDirectory, "history.json");

    public static string LogsDirectory => Path.Combine(AppDataDirectory, "logs");

    /// <summary>
    /// Built from the application's base directory rather than the current working directory, so it
    /// does not depend on where the app was started from.
    /// </summary>
    public static string BundledDepotDownloaderPath => Path.Combine(AppContext.BaseDirectory, "Tools", "DepotDownloader", "DepotDownloader.exe");
}
