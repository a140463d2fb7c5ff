/*
 * Moves the app between screens, working on the main view model given through Attach. The confirm
 * and progress screens receive a download request, and the result screen receives the job it
 * reports on.
 */
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface INavigationService
{
    void Attach(MainViewModel mainViewModel);

    void NavigateToHome();

    void NavigateToManifestDownload();

    void NavigateToConfirm(DownloadRequest request);

    void NavigateToJobProgress(DownloadRequest request);

    void NavigateToJobResult(DownloadJob job);

    void NavigateToHistory();

    void NavigateToSettings();

    void NavigateToHelp();

    void NavigateToAbout();
}
