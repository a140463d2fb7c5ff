/*
 * Switches the screen shown by the main view model by assigning a freshly created view model from
 * the factory to its CurrentViewModel. Attach must be called before any navigation method,
 * otherwise they throw InvalidOperationException. Every navigation creates a new instance, so no
 * screen state carries over from an earlier visit. The manifest download, job progress, history
 * and settings screens also start their InitializeAsyncCommand without awaiting it, so the
 * navigation call returns while loading may still be running.
 */
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper.Services;

public sealed class NavigationService : INavigationService
{
    private readonly IViewModelFactory _viewModelFactory;
    
    private MainViewModel? _mainViewModel;
    
    public NavigationService(IViewModelFactory viewModelFactory)
    {
        _viewModelFactory = viewModelFactory;
    }
    
    /// <summary>
    /// A later call replaces the attached main view model, and all further navigation targets the
    /// newest one.
    /// </summary>
    public void Attach(MainViewModel mainViewModel)
    {
        _mainViewModel = mainViewModel;
    }
    
    public void NavigateToHome()
    {
        RequireAttachedMainViewModel().CurrentViewModel = _viewModelFactory.CreateHome();
    }

    public void NavigateToManifestDownload()
    {
        var manifestDownloadViewModel = _viewModelFactory.CreateManifestDownload();
        RequireAttachedMainViewModel().CurrentViewModel = manifestDownloadViewModel;
        
        // Here the screen is made current before initialisation starts; the returned task is not
        // awaited.
        manifestDownloadViewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
    
    public void NavigateToConfirm(DownloadRequest request)
    {
        RequireAttachedMainViewModel().CurrentViewModel = _viewModelFactory.CreateConfirmDownload(request);
    }

    public void NavigateToJobProgress(DownloadRequest request)
    {
        RequireAttachedMainViewModel().CurrentViewModel = CreateAndInitializeJobProgress(request);
    }

    public void NavigateToJobResult(DownloadJob job)
    {
        RequireAttachedMainViewModel().CurrentViewModel = _viewModelFactory.CreateJobResult(job);
    }

    public void NavigateToHistory()
    {
        RequireAttachedMainViewModel().CurrentViewModel = CreateAndInitializeHistory();
    }
    
    public void NavigateToSettings()
    {
        RequireAttachedMainViewModel().CurrentViewModel = CreateAndInitializeSettings();
    }

    public void NavigateToHelp()
    {
        RequireAttachedMainViewModel().CurrentViewModel = _viewModelFactory.CreateHelp();
    }

    public void NavigateToAbout()
    {
        RequireAttachedMainViewModel().CurrentViewModel = _viewModelFactory.CreateAbout();
    }
    
    private JobProgressViewModel CreateAndInitializeJobProgress(DownloadRequest request)
    {
        var viewModel = _viewModelFactory.CreateJobProgress(request);
        // Unlike NavigateToManifestDownload, initialisation starts before the view model becomes
        // the current screen.
        viewModel.InitializeAsyncCommand.ExecuteAsync(null);

        return viewModel;
    }
    
    private HistoryViewModel CreateAndInitializeHistory()
    {
        var viewModel = _viewModelFactory.CreateHistory();
        viewModel.InitializeAsyncCommand.ExecuteAsync(null);

        return viewModel;
    }
    
    private SettingsViewModel CreateAndInitializeSettings()
    {
        var viewModel = _viewModelFactory.CreateSettings();
        viewModel.InitializeAsyncCommand.ExecuteAsync(null);
        
        return viewModel;
    }

    private MainViewModel RequireAttachedMainViewModel()
    {
        // A null field means Attach has not been called yet.
        return _mainViewModel ?? throw new InvalidOperationException("NavigationService is not attached.");
    }
}
