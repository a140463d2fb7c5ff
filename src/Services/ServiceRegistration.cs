/*
 * Adds the app's services and shared screen models to the container as singletons, so each one is
 * built once, on first request, and then shared.
 */
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace DepotDownloaderGuiHelper.Services;

/// <summary>
/// Registers every service and the shared screen models. The two dialog services are WPF types, so
/// the app adds them itself.
/// </summary>
public static class ServiceRegistration
{
    public static IServiceCollection AddDepotDownloaderGuiHelper(this IServiceCollection services)
    {
        // Registration order does not matter, because the container resolves constructor
        // dependencies when a type is first requested.
        services.AddSingleton<ILocalizationService, LocalizationService>();
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSingleton<IHistoryService, HistoryService>();
        services.AddSingleton<IJobLogService, JobLogService>();
        services.AddSingleton<IFileSystemService, FileSystemService>();
        services.AddSingleton<IExternalLinkService, ExternalLinkService>();
        services.AddSingleton<IInputValidationService, InputValidationService>();
        services.AddSingleton<IOutputDirectoryResolver, OutputDirectoryResolver>();
        services.AddSingleton<IDepotCommandBuilder, DepotCommandBuilder>();
        services.AddSingleton<IDepotDownloadRunner, DepotDownloadRunner>();
        services.AddSingleton<IErrorHintService, ErrorHintService>();
        services.AddSingleton<IDepotDownloaderPathResolver, DepotDownloaderPathResolver>();
        services.AddSingleton<IDepotDownloaderHealthCheckService, DepotDownloaderHealthCheckService>();
        services.AddSingleton<IViewModelFactory, ViewModelFactory>();
        services.AddSingleton<INavigationService, NavigationService>();
        // Because these screen models are singletons, going back to Home or the form returns the
        // same instance. That is why values typed into the form survive the confirm screen's Back.
        services.AddSingleton<HomeViewModel>();
        services.AddSingleton<ManifestDownloadViewModel>();
        services.AddSingleton<MainViewModel>();
        return services;
    }
}
