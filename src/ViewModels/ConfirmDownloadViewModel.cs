/*
 * Builds a read-only confirmation page for one DownloadRequest. The constructor asks the output
 * directory resolver for an effective request, passes it with the bundled executable path to the
 * command builder, and copies values for display. These values are get-only and fixed for the life
 * of the view model. Labels and the login and on/off words are localized in RefreshTexts and can
 * be read again later. Start hands the original request, not the effective one, to the job
 * progress page, and Back returns to the manifest download page.
 */
using CommunityToolkit.Mvvm.Input;
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

public sealed class ConfirmDownloadViewModel : ViewModelBase
{
    private readonly INavigationService _navigationService;
    /// <summary>
    /// This holds the request as the caller passed it; the resolved copy exists only inside the
    /// constructor.
    /// </summary>
    private readonly DownloadRequest _request;

    private string _title = string.Empty;
    private string _description = string.Empty;
    private string _appIdLabel = string.Empty;
    private string _depotIdLabel = string.Empty;
    private string _manifestIdLabel = string.Empty;
    private string _outputDirectoryLabel = string.Empty;
    private string _loginMethodLabel = string.Empty;
    private string _usernameLabel = string.Empty;
    private string _validateAfterDownloadLabel = string.Empty;
    private string _maxDownloadsLabel = string.Empty;
    private string _rememberLoginSessionLabel = string.Empty;
    private string _commandPreviewLabel = string.Empty;
    private string _notesTitle = string.Empty;
    private string _passwordNote = string.Empty;
    private string _nextStepNote = string.Empty;
    private string _backText = string.Empty;
    private string _startText = string.Empty;

    /// <summary>
    /// These cached words are plain fields with no change notification; the computed text
    /// properties read them, so RefreshTexts has to raise notifications for those properties
    /// itself.
    /// </summary>
    private string _qrLoginText = string.Empty;
    private string _usernameLoginText = string.Empty;
    private string _anonymousLoginText = string.Empty;
    private string _enabledText = string.Empty;
    private string _disabledText = string.Empty;

    public ConfirmDownloadViewModel(
        ILocalizationService localizationService,
        INavigationService navigationService,
        IDepotCommandBuilder depotCommandBuilder,
        IOutputDirectoryResolver outputDirectoryResolver,
        DownloadRequest request
    )
        : base(localizationService)
    {
        _navigationService = navigationService;
        _request = request;

        // The effective request is used only for the shown output directory and the command
        // preview. All other displayed values come from the original request.
        var effectiveRequest = outputDirectoryResolver.CreateEffectiveRequest(request);
        // The preview comes from the effective request, so it shows the resolved output directory.
        var command = depotCommandBuilder.Build(effectiveRequest, AppPaths.BundledDepotDownloaderPath);

        AppId = request.AppId;
        DepotId = request.DepotId;
        ManifestId = request.ManifestId;
        OutputDirectory = effectiveRequest.OutputDirectory;
        Username = request.Username;
        // The username row is shown only for a Steam login that does not use QR and has a
        // non-blank username; for example, Steam login with QR off and Username "   " gives false.
        IsUsernameVisible = request.UseSteamLogin && !request.UseQrLogin && !string.IsNullOrWhiteSpace(request.Username);
        // The number is turned into text once here, for example 8 becomes "8", so a later language
        // change does not reformat it.
        MaxDownloads = request.MaxDownloads.ToString();
        CommandPreviewText = command.DisplayText;

        BackCommand = new RelayCommand(() => _navigationService.NavigateToManifestDownload());
        // The lambda captures the original _request, so the next page gets the request before the
        // output directory was resolved.
        StartCommand = new RelayCommand(() => _navigationService.NavigateToJobProgress(_request));

        // This runs last so that the cached login and on/off words are filled before any binding
        // reads the computed text properties.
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

    public string AppIdLabel
    {
        get => _appIdLabel;
        private set => SetProperty(ref _appIdLabel, value);
    }

    public string DepotIdLabel
    {
        get => _depotIdLabel;
        private set => SetProperty(ref _depotIdLabel, value);
    }

    public string ManifestIdLabel
    {
        get => _manifestIdLabel;
        private set => SetProperty(ref _manifestIdLabel, value);
    }

    public string OutputDirectoryLabel
    {
        get => _outputDirectoryLabel;
        private set => SetProperty(ref _outputDirectoryLabel, value);
    }

    public string LoginMethodLabel
    {
        get => _loginMethodLabel;
        private set => SetProperty(ref _loginMethodLabel, value);
    }

    public string UsernameLabel
    {
        get => _usernameLabel;
        private set => SetProperty(ref _usernameLabel, value);
    }

    public string ValidateAfterDownloadLabel
    {
        get => _validateAfterDownloadLabel;
        private set => SetProperty(ref _validateAfterDownloadLabel, value);
    }

    public string MaxDownloadsLabel
    {
        get => _maxDownloadsLabel;
        private set => SetProperty(ref _maxDownloadsLabel, value);
    }

    public string RememberLoginSessionLabel
    {
        get => _rememberLoginSessionLabel;
        private set => SetProperty(ref _rememberLoginSessionLabel, value);
    }

    public string CommandPreviewLabel
    {
        get => _commandPreviewLabel;
        private set => SetProperty(ref _commandPreviewLabel, value);
    }

    public string NotesTitle
    {
        get => _notesTitle;
        private set => SetProperty(ref _notesTitle, value);
    }

    public string PasswordNote
    {
        get => _passwordNote;
        private set => SetProperty(ref _passwordNote, value);
    }

    public string NextStepNote
    {
        get => _nextStepNote;
        private set => SetProperty(ref _nextStepNote, value);
    }

    public string BackText
    {
        get => _backText;
        private set => SetProperty(ref _backText, value);
    }

    public string StartText
    {
        get => _startText;
        private set => SetProperty(ref _startText, value);
    }

    /// <summary>
    /// These values are set only in the constructor and do not depend on the language, so
    /// RefreshTexts leaves them unchanged.
    /// </summary>
    public string AppId { get; }

    public string DepotId { get; }

    public string ManifestId { get; }

    public string OutputDirectory { get; }

    public string Username { get; }

    public bool IsUsernameVisible { get; }

    public string MaxDownloads { get; }

    public string CommandPreviewText { get; }

    /// <summary>
    /// The QR flag is checked only when Steam login is on. Steam login off gives the anonymous text
    /// even if UseQrLogin is true, and Steam login on with QR off gives the username text.
    /// </summary>
    public string LoginMethodText =>
        _request.UseSteamLogin
            ? _request.UseQrLogin
                ? _qrLoginText
                : _usernameLoginText
            : _anonymousLoginText;

    /// <summary>
    /// These two properties share the same enabled and disabled words, so one refresh updates both.
    /// </summary>
    public string ValidateAfterDownloadText =>
        _request.ValidateAfterDownload
            ? _enabledText
            : _disabledText;

    public string RememberLoginSessionText =>
        _request.RememberLoginSession
            ? _enabledText
            : _disabledText;

    public RelayCommand BackCommand { get; }

    public RelayCommand StartCommand { get; }

    /// <summary>
    /// Labels set through their setters notify on their own; the computed texts depend on the
    /// fields set below, so they get explicit notifications at the end.
    /// </summary>
    public override void RefreshTexts()
    {
        Title = T("ConfirmDownload.Title");
        Description = T("ConfirmDownload.Description");
        AppIdLabel = T("ConfirmDownload.AppId");
        DepotIdLabel = T("ConfirmDownload.DepotId");
        ManifestIdLabel = T("ConfirmDownload.ManifestId");
        OutputDirectoryLabel = T("ConfirmDownload.OutputDirectory");
        LoginMethodLabel = T("ConfirmDownload.LoginMethod");
        UsernameLabel = T("ConfirmDownload.Username");
        ValidateAfterDownloadLabel = T("ConfirmDownload.ValidateAfterDownload");
        MaxDownloadsLabel = T("ConfirmDownload.MaxDownloads");
        RememberLoginSessionLabel = T("ConfirmDownload.RememberLoginSession");
        CommandPreviewLabel = T("ConfirmDownload.CommandPreview");
        NotesTitle = T("ConfirmDownload.NotesTitle");
        PasswordNote = T("ConfirmDownload.PasswordNote");
        NextStepNote = T("ConfirmDownload.NextStepNote");
        BackText = T("ConfirmDownload.Back");
        StartText = T("ConfirmDownload.Start");

        // These assignments raise no notification, so a view would keep showing the old words
        // without the calls that follow.
        _qrLoginText = T("ConfirmDownload.LoginMethod.Qr");
        _usernameLoginText = T("ConfirmDownload.LoginMethod.Username");
        _anonymousLoginText = T("ConfirmDownload.LoginMethod.Anonymous");
        _enabledText = T("Common.Enabled");
        _disabledText = T("Common.Disabled");

        // These calls must follow the field assignments above; raised earlier, bindings would read
        // the previous language's words.
        OnPropertyChanged(nameof(LoginMethodText));
        OnPropertyChanged(nameof(ValidateAfterDownloadText));
        OnPropertyChanged(nameof(RememberLoginSessionText));
    }
}
