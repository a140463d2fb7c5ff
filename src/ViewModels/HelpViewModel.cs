/*
 * Supplies a help page with the same pattern as the about page: localized texts, three localized
 * lists rebuilt in place, and two commands. The constructor wires Home to the navigation service
 * and the detailed guide command to the external link service with AppLinks.BlogGuideUrl. It then
 * calls RefreshTexts, so all properties and lists are filled before a view binds. RefreshTexts can
 * run again later to swap every text and list entry to the current language without replacing the
 * collection instances.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

public sealed class HelpViewModel : ViewModelBase
{
    private readonly INavigationService _navigationService;
    private readonly IExternalLinkService _externalLinkService;

    /// <summary>
    /// Fields start empty rather than null, so bindings always read a string even before the first
    /// refresh.
    /// </summary>
    private string _title = string.Empty;
    private string _description = string.Empty;
    private string _featuresTitle = string.Empty;
    private string _stepsTitle = string.Empty;
    private string _loginMethodsTitle = string.Empty;
    private string _commonErrorsTitle = string.Empty;
    private string _missingDepotDownloaderTitle = string.Empty;
    private string _passwordNoticeTitle = string.Empty;
    private string _homeText = string.Empty;
    private string _openDetailedGuideText = string.Empty;
    private string _blogGuideNote = string.Empty;
    private string _featuresSummary = string.Empty;
    private string _missingDepotDownloaderText = string.Empty;

    /// <summary>
    /// This field is set only through PasswordNoticeText, which RefreshTexts updates like every
    /// other text.
    /// </summary>
    private string _passwordNoticeText = string.Empty;

    public HelpViewModel(
        ILocalizationService localizationService,
        INavigationService navigationService,
        IExternalLinkService externalLinkService
    )
        : base(localizationService)
    {
        _navigationService = navigationService;
        _externalLinkService = externalLinkService;

        // The lists must exist before RefreshTexts at the end of the constructor, because
        // ReplaceItems clears them.
        BasicSteps = [];
        LoginMethods = [];
        CommonErrors = [];
        HomeCommand = new RelayCommand(() => _navigationService.NavigateToHome());

        // The address comes from AppLinks, not from localization, so the guide link does not
        // change with the language.
        OpenDetailedGuideCommand = new RelayCommand(() =>
            _externalLinkService.OpenUrl(AppLinks.BlogGuideUrl)
        );

        // This call is last because it fills the collections created above.
        RefreshTexts();
    }

    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public string Description
    {
        get => _description;
        private set => SetProperty(ref _description, value);
    }

    public string FeaturesTitle
    {
        get => _featuresTitle;
        private set => SetProperty(ref _featuresTitle, value);
    }

    public string FeaturesSummary
    {
        get => _featuresSummary;
        private set => SetProperty(ref _featuresSummary, value);
    }

    public string StepsTitle
    {
        get => _stepsTitle;
        private set => SetProperty(ref _stepsTitle, value);
    }

    public string LoginMethodsTitle
    {
        get => _loginMethodsTitle;
        private set => SetProperty(ref _loginMethodsTitle, value);
    }

    public string CommonErrorsTitle
    {
        get => _commonErrorsTitle;
        private set => SetProperty(ref _commonErrorsTitle, value);
    }

    public string MissingDepotDownloaderTitle
    {
        get => _missingDepotDownloaderTitle;
        private set => SetProperty(ref _missingDepotDownloaderTitle, value);
    }

    public string MissingDepotDownloaderText
    {
        get => _missingDepotDownloaderText;
        private set => SetProperty(ref _missingDepotDownloaderText, value);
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

    public string HomeText
    {
        get => _homeText;
        private set => SetProperty(ref _homeText, value);
    }

    public string OpenDetailedGuideText
    {
        get => _openDetailedGuideText;
        private set => SetProperty(ref _openDetailedGuideText, value);
    }

    public string BlogGuideNote
    {
        get => _blogGuideNote;
        private set => SetProperty(ref _blogGuideNote, value);
    }

    /// <summary>
    /// This property is get-only; RefreshTexts changes only the contents, so a view bound once
    /// stays bound after a language change.
    /// </summary>
    public ObservableCollection<string> BasicSteps { get; }

    public ObservableCollection<string> LoginMethods { get; }

    public ObservableCollection<string> CommonErrors { get; }

    public RelayCommand HomeCommand { get; }

    public RelayCommand OpenDetailedGuideCommand { get; }

    /// <summary>
    /// Each call reads every key again and fully refills the three lists, so calling it twice in a
    /// row leaves the same contents.
    /// </summary>
    public override void RefreshTexts()
    {
        Title = T("Help.Title");
        Description = T("Help.Description");
        FeaturesTitle = T("Help.FeaturesTitle");
        FeaturesSummary = T("Help.FeaturesSummary");
        StepsTitle = T("Help.StepsTitle");
        LoginMethodsTitle = T("Help.LoginMethodsTitle");
        CommonErrorsTitle = T("Help.CommonErrorsTitle");
        MissingDepotDownloaderTitle = T("Help.MissingDepotDownloaderTitle");
        MissingDepotDownloaderText = T("Help.MissingDepotDownloaderText");
        PasswordNoticeTitle = T("Help.PasswordNoticeTitle");
        PasswordNoticeText = T("Help.PasswordNoticeText");
        HomeText = T("Help.Home");
        OpenDetailedGuideText = T("Help.OpenDetailedGuide");
        BlogGuideNote = T("Help.BlogGuideNote");

        // The six steps are shown in the order their keys are listed here; adding a step means
        // adding a key here and in the localization data.
        ReplaceItems(BasicSteps, [
            T("Help.Step1"),
            T("Help.Step2"),
            T("Help.Step3"),
            T("Help.Step4"),
            T("Help.Step5"),
            T("Help.Step6"),
        ]);

        // The login methods are listed as QR, username, anonymous, the same three choices the
        // confirmation page uses for its login text.
        ReplaceItems(LoginMethods, [
            T("Help.LoginMethod.Qr"),
            T("Help.LoginMethod.Username"),
            T("Help.LoginMethod.Anonymous"),
        ]);

        // There are four common error entries, each a localized display string.
        ReplaceItems(CommonErrors, [
            T("Help.CommonError.DepotDownloaderNotFound"),
            T("Help.CommonError.LoginRequired"),
            T("Help.CommonError.ManifestUnavailable"),
            T("Help.CommonError.NetworkIssue"),
        ]);
    }

    /// <summary>
    /// Each call clears the collection and then adds each item in order, so a view sees one clear
    /// and then one add per entry; for example BasicSteps gets a clear and six adds.
    /// </summary>
    private static void ReplaceItems(ObservableCollection<string> collection, IEnumerable<string> items)
    {
        collection.Clear();

        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
