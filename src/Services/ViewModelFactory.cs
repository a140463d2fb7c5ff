/*
 * Builds each screen's view model from the dependency injection container. Home and manifest
 * download are fetched whole from the container, so their lifetime follows how they were
 * registered. Every other screen is constructed here with new: its services are pulled from the
 * container one by one, and per-screen data such as the request or job is added last. Each call
 * therefore yields a fresh instance for those screens, while the services inside are shared
 * according to their own registrations. GetRequiredService throws when a service is not
 * registered, so a missing registration shows up only when that screen is created.
 */
using System;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace DepotDownloaderGuiHelper.Services;

public sealed class ViewModelFactory : IViewModelFactory
{
    /// <summary>
    /// The container used for every lookup. The factory keeps no other state.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Stores the provider as given, and every create call uses it.
    /// </summary>
    public ViewModelFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Resolved straight from the container, so whether repeated calls share one instance depends
    /// on how HomeViewModel is registered.
    /// </summary>
    public HomeViewModel CreateHome()
    {
        return _serviceProvider.GetRequiredService<HomeViewModel>();
    }

    /// <summary>
    /// Resolved straight from the container, so its lifetime likewise follows the registration of
    /// ManifestDownloadViewModel.
    /// </summary>
    public ManifestDownloadViewModel CreateManifestDownload()
    {
        return _serviceProvider.GetRequiredService<ManifestDownloadViewModel>();
    }

    /// <summary>
    /// Passes localization, navigation, the command builder and the output directory resolver, then
    /// the request unchanged as the last argument.
    /// </summary>
    public ConfirmDownloadViewModel CreateConfirmDownload(DownloadRequest request)
    {
        return new ConfirmDownloadViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<INavigationService>(),
            _serviceProvider.GetRequiredService<IDepotCommandBuilder>(),
            _serviceProvider.GetRequiredService<IOutputDirectoryResolver>(),
            request);
    }

    /// <summary>
    /// Receives the widest set of services of any screen here: the four used by the confirm screen,
    /// plus file system, runner, error hints and history, followed by the request.
    /// </summary>
    public JobProgressViewModel CreateJobProgress(DownloadRequest request)
    {
        return new JobProgressViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<INavigationService>(),
            _serviceProvider.GetRequiredService<IDepotCommandBuilder>(),
            _serviceProvider.GetRequiredService<IOutputDirectoryResolver>(),
            _serviceProvider.GetRequiredService<IFileSystemService>(),
            _serviceProvider.GetRequiredService<IDepotDownloadRunner>(),
            _serviceProvider.GetRequiredService<IErrorHintService>(),
            _serviceProvider.GetRequiredService<IHistoryService>(),
            request);
    }

    /// <summary>
    /// The finished job is passed in by reference; this model reads it after the runner has set
    /// its status.
    /// </summary>
    public JobResultViewModel CreateJobResult(DownloadJob job)
    {
        // Gets the output directory resolver, the link opener and error hints, but not the runner
        // or the history service.
        return new JobResultViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<INavigationService>(),
            _serviceProvider.GetRequiredService<IOutputDirectoryResolver>(),
            _serviceProvider.GetRequiredService<IExternalLinkService>(),
            _serviceProvider.GetRequiredService<IErrorHintService>(),
            job);
    }

    /// <summary>
    /// Needs no argument. Unlike most screens here, navigation is passed last instead of second.
    /// </summary>
    public HistoryViewModel CreateHistory()
    {
        return new HistoryViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<IHistoryService>(),
            _serviceProvider.GetRequiredService<IOutputDirectoryResolver>(),
            _serviceProvider.GetRequiredService<INavigationService>());
    }

    /// <summary>
    /// Settings receives the path resolver and the health check together with both pickers, and
    /// takes no per-screen argument.
    /// </summary>
    public SettingsViewModel CreateSettings()
    {
        return new SettingsViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<ISettingsService>(),
            _serviceProvider.GetRequiredService<INavigationService>(),
            _serviceProvider.GetRequiredService<IDepotDownloaderPathResolver>(),
            _serviceProvider.GetRequiredService<IDepotDownloaderHealthCheckService>(),
            _serviceProvider.GetRequiredService<IFolderPickerService>(),
            _serviceProvider.GetRequiredService<IFilePickerService>());
    }

    public HelpViewModel CreateHelp()
    {
        // Help and About are built with the same three services: localization, navigation and the
        // external link opener.
        return new HelpViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<INavigationService>(),
            _serviceProvider.GetRequiredService<IExternalLinkService>());
    }

    public AboutViewModel CreateAbout()
    {
        // Same three services as Help, in the same order.
        return new AboutViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<INavigationService>(),
            _serviceProvider.GetRequiredService<IExternalLinkService>());
    }

    /// <summary>
    /// Returns a PlaceholderViewModel as a ViewModelBase and passes both keys through as given.
    /// Callers that go through IViewModelFactory get the interface's default description key, which
    /// is the same string as the one here.
    /// </summary>
    public ViewModelBase CreatePlaceholder(string titleKey, string descriptionKey = "Placeholder.NotImplemented")
    {
        return new PlaceholderViewModel(
            _serviceProvider.GetRequiredService<ILocalizationService>(),
            _serviceProvider.GetRequiredService<INavigationService>(),
            titleKey,
            descriptionKey);
    }
}
