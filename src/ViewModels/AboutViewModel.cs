/*
 * Supplies an about page with localized texts, three localized string lists and three commands.
 * The constructor stores the navigation and link services, creates empty collections, wires the
 * commands and then calls RefreshTexts, so every bindable property holds localized text before a
 * view reads it. RefreshTexts reads each string through T from the base class and refills the
 * lists with ReplaceItems. It keeps the same collection instances, so bound views get change
 * notifications instead of a new reference. The commands only delegate: Home goes to the
 * navigation service, and the two open commands pass a fixed address to the external link service.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Input;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

/// <summary>
/// The analyzer rule is silenced for the whole class, but the justification is about an exception
/// type inside RelayCommand, not about any type declared here.
/// </summary>
[SuppressMessage(
    "Minor Code Smell",
    "S3925:\"ISerializable\" should be implemented correctly",
    Justification = "CommunityToolkit.Mvvm.Input.RelayCommand 内部的异常类型未实现完整序列化构造函数；当前项目不会序列化该异常。"
)]
public sealed class AboutViewModel : ViewModelBase
{
    /// <summary>
    /// These addresses are constants and are not localized, so a language change in RefreshTexts
    /// never alters what the open commands launch.
    /// </summary>
    private const string DepotDownloaderProjectUrl = "https://github.com/SteamRE/DepotDownloader";
    private const string SteamOfficialUrl = "https://store.steampowered.com/";

    /// <summary>
    /// Both services are only used inside the command lambdas, so they must be set before any
    /// command can run, which the constructor ensures.
    /// </summary>
    private readonly INavigationService _navigationService;
    private readonly IExternalLinkService _externalLinkService;

    /// <summary>
    /// All text fields start as empty strings rather than null, so a binding that reads them before
    /// RefreshTexts finishes still gets a string.
    /// </summary>
    private string _title = string.Empty;
    private string _appName = string.Empty;
    private string _appSummary = string.Empty;
    private string _unofficialTitle = string.Empty;
    private string _passwordNoticeTitle = string.Empty;
    private string _passwordNoticeText = string.Empty;
    private string _depotDownloaderTitle = string.Empty;
    private string _licenseFilesTitle = string.Empty;
    private string _openDepotDownloaderProjectText = string.Empty;
    private string _openSteamOfficialText = string.Empty;
    private string _homeText = string.Empty;

    public AboutViewModel(
        ILocalizationService localizationService,
        INavigationService navigationService,
        IExternalLinkService externalLinkService
    )
        : base(localizationService)
    {
        _navigationService = navigationService;
        _externalLinkService = externalLinkService;

        // The collections must exist before RefreshTexts runs at the end of the constructor,
        // because ReplaceItems calls Clear on them.
        UnofficialNotices = [];
        DepotDownloaderItems = [];
        LicenseFiles = [];

        // No can-execute delegate is passed, so each command is always enabled; the lambdas read
        // the readonly fields when they run, not when they are built.
        HomeCommand = new RelayCommand(() => _navigationService.NavigateToHome());
        OpenDepotDownloaderProjectCommand = new RelayCommand(() =>
            _externalLinkService.OpenUrl(DepotDownloaderProjectUrl)
        );
        OpenSteamOfficialCommand = new RelayCommand(() =>
            _externalLinkService.OpenUrl(SteamOfficialUrl)
        );

        // This call comes last because it needs the collections created above.
        RefreshTexts();
    }

    public string Title
    {
        get => _title;
        // The setter is private, so only RefreshTexts changes this text; the same pattern holds
        // for every string property below.
        private set => SetProperty(ref _title, value);
    }

    public string AppName
    {
        get => _appName;
        private set => SetProperty(ref _appName, value);
    }

    public string AppSummary
    {
        get => _appSummary;
        private set => SetProperty(ref _appSummary, value);
    }

    public string UnofficialTitle
    {
        get => _unofficialTitle;
        private set => SetProperty(ref _unofficialTitle, value);
    }

    public string PasswordNoticeTitle
    {
        get => _passwordNoticeTitle;
        private set => SetProperty(ref _passwordNoticeTitle, value);
    }

    public string PasswordNoticeText
    {
        get => _passwordNoticeText;
        private set => SetProperty(ref _passwordNoticeText, value);
    }

    public string DepotDownloaderTitle
    {
        get => _depotDownloaderTitle;
        private set => SetProperty(ref _depotDownloaderTitle, value);
    }

    public string LicenseFilesTitle
    {
        get => _licenseFilesTitle;
        private set => SetProperty(ref _licenseFilesTitle, value);
    }

    public string OpenDepotDownloaderProjectText
    {
        get => _openDepotDownloaderProjectText;
        private set => SetProperty(ref _openDepotDownloaderProjectText, value);
    }

    public string OpenSteamOfficialText
    {
        get => _openSteamOfficialText;
        private set => SetProperty(ref _openSteamOfficialText, value);
    }

    public string HomeText
    {
        get => _homeText;
        private set => SetProperty(ref _homeText, value);
    }

    /// <summary>
    /// This property is get-only, so its instance never changes; RefreshTexts changes the contents
    /// in place, which keeps a view bound to this collection valid after a language change.
    /// </summary>
    public ObservableCollection<string> UnofficialNotices { get; }

    public ObservableCollection<string> DepotDownloaderItems { get; }

    public ObservableCollection<string> LicenseFiles { get; }

    public RelayCommand HomeCommand { get; }

    public RelayCommand OpenDepotDownloaderProjectCommand { get; }

    public RelayCommand OpenSteamOfficialCommand { get; }

    /// <summary>
    /// Each call reads every key again, so calling it after the language changes updates all texts
    /// and all three lists together.
    /// </summary>
    public override void RefreshTexts()
    {
        Title = T("About.Title");
        AppName = T("About.AppName");
        AppSummary = T("About.AppSummary");
        UnofficialTitle = T("About.UnofficialTitle");
        PasswordNoticeTitle = T("About.PasswordNoticeTitle");
        PasswordNoticeText = T("About.PasswordNoticeText");
        DepotDownloaderTitle = T("About.DepotDownloaderTitle");
        LicenseFilesTitle = T("About.LicenseFilesTitle");
        OpenDepotDownloaderProjectText = T("About.OpenDepotDownloaderProject");
        OpenSteamOfficialText = T("About.OpenSteamOfficial");
        HomeText = T("About.Home");

        // The item count and order are fixed by this code: two notices, two depot items and four
        // license files, each shown in the order its key is listed.
        ReplaceItems(
            UnofficialNotices,
            [
                T("About.UnofficialItem1"),
                T("About.UnofficialItem2"),
            ]
        );

        ReplaceItems(
            DepotDownloaderItems,
            [
                T("About.DepotDownloaderItem1"),
                T("About.DepotDownloaderItem2"),
            ]
        );

        // Each entry is a localized display string for a file, not a path, so nothing here checks
        // that the file exists.
        ReplaceItems(
            LicenseFiles,
            [
                T("About.LicenseFile.DepotDownloaderLicense"),
                T("About.LicenseFile.DepotDownloaderNotice"),
                T("About.LicenseFile.DepotDownloaderSource"),
                T("About.LicenseFile.ThirdPartyNotices"),
            ]
        );
    }

    /// <summary>
    /// The collection is cleared and then refilled item by item, so a view sees one clear followed
    /// by one add per item; for example LicenseFiles gets a clear and four adds. An empty items
    /// sequence leaves the collection empty.
    /// </summary>
    private static void ReplaceItems(
        ObservableCollection<string> collection,
        IEnumerable<string> items
    )
    {
        collection.Clear();

        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
