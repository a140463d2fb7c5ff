/*
 * Builds the dependency container at startup, links the navigation service to the main screen
 * model, and then creates and shows the main window. The main model is initialised only after
 * that, and the container lives until exit, where disposing it disposes the disposable singletons
 * it created.
 */
using System.Windows;
using DepotDownloaderGuiHelper.Services;
using DepotDownloaderGuiHelper.Services.Interfaces;
using DepotDownloaderGuiHelper.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace DepotDownloaderGuiHelper;

public partial class App : Application
{
    private ServiceProvider? _serviceProvider;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var services = new ServiceCollection();
        services.AddDepotDownloaderGuiHelper();
        services.AddSingleton<IFolderPickerService, FolderPickerService>();
        services.AddSingleton<IFilePickerService, FilePickerService>();
        services.AddSingleton<MainWindow>();
        _serviceProvider = services.BuildServiceProvider();

        var mainViewModel = _serviceProvider.GetRequiredService<MainViewModel>();
        _serviceProvider.GetRequiredService<INavigationService>().Attach(mainViewModel);

        MainWindow = _serviceProvider.GetRequiredService<MainWindow>();
        MainWindow.Show();

        // This is awaited after Show, so the window is already on screen while the main model
        // loads.
        await mainViewModel.InitializeAsync();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _serviceProvider?.Dispose();
        base.OnExit(e);
    }
}
