/*
 * Holds the page view model currently on screen plus the app-wide header texts. InitializeAsync
 * must be awaited once at startup: it loads settings, starts localization with the saved language,
 * fills the texts, navigates home and only then sets IsInitialized.
 */
using CommunityToolkit.Mvvm.Input;
using DepotDownloaderGuiHelper.Services.Interfaces;
using System.Threading.Tasks;

namespace DepotDownloaderGuiHelper.ViewModels;

public sealed class MainViewModel : ViewModelBase
{
    private readonly ISettingsService _settingsService;
    private readonly ILocalizationService _localizationService;
    private readonly INavigationService _navigationService;
    /// <summary>
    /// Typed as object with a public setter, so any page view model can be assigned from outside
    /// this class.
    /// </summary>
    private object? _currentViewModel;
    private bool _isInitialized;
    private string _appTitle = string.Empty;
    private string _appSubtitle = string.Empty;
    private string _homeText = string.Empty;

    public MainViewModel(
        ISettingsService settingsService,
        ILocalizationService localizationService,
        INavigationService navigationService)
        : base(localizationService)
    {
        _settingsService = settingsService;
        _localizationService = localizationService;
        _navigationService = navigationService;
        NavigateHomeCommand = new RelayCommand(() => _navigationService.NavigateToHome());
    }

    public object? CurrentViewModel
    {
        get => _currentViewModel;
        set => SetProperty(ref _currentViewModel, value);
    }

    public string AppTitle { get => _appTitle; private set => SetProperty(ref _appTitle, value); }

    public string AppSubtitle { get => _appSubtitle; private set => SetProperty(ref _appSubtitle, value); }

    public string HomeText { get => _homeText; private set => SetProperty(ref _homeText, value); } 

    public bool IsInitialized
    {
        get => _isInitialized;
        private set => SetProperty(ref _isInitialized, value);
    }

    public RelayCommand NavigateHomeCommand { get; }

    public async Task InitializeAsync()
    {
        var settings = await _settingsService.LoadAsync();
        // Localization must be initialized before RefreshTexts, so that T resolves keys in the
        // saved language.
        await _localizationService.InitializeAsync(settings.Language);
        RefreshTexts();
        _navigationService.NavigateToHome();
        // Set last, so anything bound to IsInitialized sees true only after the home page has been
        // requested.
        IsInitialized = true;
    }

    public override void RefreshTexts()
    {
        AppTitle = T("Home.Title");
        AppSubtitle = T("Home.Subtitle");
        HomeText = T("Common.Home");

    }
}
