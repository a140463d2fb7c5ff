/*
 * Backs the start page: it holds five commands, each of which asks the navigation service to move
 * to one other page, and eight heading and button strings that RefreshTexts fills. The constructor
 * calls RefreshTexts once, so the texts are set before the page is first displayed. Calling
 * RefreshTexts again replaces all eight strings with whatever T returns at that time.
 */
using CommunityToolkit.Mvvm.Input;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

public sealed class HomeViewModel : ViewModelBase
{
    private readonly INavigationService _navigationService;

    private string _title = string.Empty;
    private string _subtitle = string.Empty;
    private string _description = string.Empty;
    private string _startManifestDownloadText = string.Empty;
    private string _historyText = string.Empty;
    private string _settingsText = string.Empty;
    private string _helpText = string.Empty;
    private string _aboutText = string.Empty;

    public HomeViewModel(
        ILocalizationService localizationService,
        INavigationService navigationService)
        : base(localizationService)
    {
        _navigationService = navigationService;

        // Each command keeps no state and only forwards to the navigation service, so that service
        // decides which page opens. None has a can-execute condition, so the buttons are always
        // enabled.
        StartManifestDownloadCommand = new RelayCommand(() => _navigationService.NavigateToManifestDownload());
        OpenHistoryCommand = new RelayCommand(() => _navigationService.NavigateToHistory());
        OpenSettingsCommand = new RelayCommand(() => _navigationService.NavigateToSettings());
        OpenHelpCommand = new RelayCommand(() => _navigationService.NavigateToHelp());
        OpenAboutCommand = new RelayCommand(() => _navigationService.NavigateToAbout());

        // Without this call every label would stay the empty string set on its field until
        // RefreshTexts was called from elsewhere.
        RefreshTexts();
    }

    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public string Subtitle
    {
        get => _subtitle;
        private set => SetProperty(ref _subtitle, value);
    }

    public string Description
    {
        get => _description;
        private set => SetProperty(ref _description, value);
    }

    public string StartManifestDownloadText
    {
        get => _startManifestDownloadText;
        private set => SetProperty(ref _startManifestDownloadText, value);
    }

    public string HistoryText
    {
        get => _historyText;
        private set => SetProperty(ref _historyText, value);
    }

    public string SettingsText
    {
        get => _settingsText;
        private set => SetProperty(ref _settingsText, value);
    }

    public string HelpText
    {
        get => _helpText;
        private set => SetProperty(ref _helpText, value);
    }

    public string AboutText
    {
        get => _aboutText;
        private set => SetProperty(ref _aboutText, value);
    }

    public RelayCommand StartManifestDownloadCommand { get; }

    public RelayCommand OpenHistoryCommand { get; }

    public RelayCommand OpenSettingsCommand { get; }

    public RelayCommand OpenHelpCommand { get; }

    public RelayCommand OpenAboutCommand { get; }

    /// <summary>
    /// Each assignment goes through a private setter that calls SetProperty, so bound labels are
    /// notified of the new text; all keys share the Home prefix.
    /// </summary>
    public override void RefreshTexts()
    {
        Title = T("Home.Title");
        Subtitle = T("Home.Subtitle");
        Description = T("Home.Description");
        StartManifestDownloadText = T("Home.StartManifestDownload");
        HistoryText = T("Home.History");
        SettingsText = T("Home.Settings");
        HelpText = T("Home.Help");
        AboutText = T("Home.About");
    }
}
