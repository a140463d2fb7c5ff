/*
 * Creates the view model for each screen. Screens that show a specific request or job take it as
 * an argument. A placeholder screen is built from a title key and a description key, and the
 * description key defaults to a not-implemented key.
 */
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IViewModelFactory
{
    HomeViewModel CreateHome();

    ManifestDownloadViewModel CreateManifestDownload();

    ConfirmDownloadViewModel CreateConfirmDownload(DownloadRequest request);

    JobProgressViewModel CreateJobProgress(DownloadRequest request);

    JobResultViewModel CreateJobResult(DownloadJob job);

    HistoryViewModel CreateHistory();

    SettingsViewModel CreateSettings();

    HelpViewModel CreateHelp();

    AboutViewModel CreateAbout();

    ViewModelBase CreatePlaceholder(string titleKey, string descriptionKey = "Placeholder.NotImplemented");
}
