/*
 * Collects the inputs for a manifest download and turns them into a DownloadRequest. The inputs
 * are the app, depot and manifest IDs, the output folder, the login method and the advanced
 * options. The Next command builds a trimmed request and runs it through the validation service.
 * It then either shows the translated errors or navigates to the confirm step with that request.
 * LoginMode is the single source of truth for the three mode booleans: they only write to it, and
 * UpdateLoginState re-notifies them along with the username and remember-session visibility.
 * InitializeAsync, also exposed as a command, resets the form from saved settings to QR login with
 * every option off.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using System.Threading.Tasks;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;
using System.Collections.Generic;

namespace DepotDownloaderGuiHelper.ViewModels;

public sealed class ManifestDownloadViewModel : ViewModelBase
{
    private readonly ISettingsService _settingsService;
    private readonly IInputValidationService _inputValidationService;
    private readonly INavigationService _navigationService;
    private readonly IFolderPickerService _folderPickerService;

    public ManifestDownloadViewModel(
        ILocalizationService localizationService,
        ISettingsService settingsService,
        IInputValidationService inputValidationService,
        INavigationService navigationService,
        IFolderPickerService folderPickerService)
        : base(localizationService)
    {
        _settingsService = settingsService;
        _inputValidationService = inputValidationService;
        _navigationService = navigationService;
        _folderPickerService = folderPickerService;
        // Holds translated error messages for display. The collection's own changes do not raise
        // HasValidationErrors, so the helpers below raise it explicitly.
        ValidationErrors = new ObservableCollection<string>();
        // Gives the selectable parallel download counts: Range(1, 32) yields 32 values, from 1
        // through 32.
        MaxDownloadOptions = Enumerable.Range(1, 32).ToArray();
        InitializeAsyncCommand = new AsyncRelayCommand(InitializeAsync);
        NextCommand = new RelayCommand(ExecuteNext);
        BackCommand = new RelayCommand(() => _navigationService.NavigateToHome());
        SelectOutputDirectoryCommand = new RelayCommand(ExecuteSelectOutputDirectory);
        ToggleAdvancedOptionsCommand = new RelayCommand(() => IsAdvancedOptionsExpanded = !IsAdvancedOptionsExpanded);
        // Texts are filled at construction. UpdateLoginState then aligns the visibility flags with
        // the default LoginMode, which never passes through the LoginMode setter and so would not
        // trigger that update on its own.
        RefreshTexts();
        UpdateLoginState();
    }

    private string _title = string.Empty;
    private string _description = string.Empty;
    private string _appIdLabel = string.Empty;
    private string _depotIdLabel = string.Empty;
    private string _manifestIdLabel = string.Empty;
    private string _outputDirectoryLabel = string.Empty;
    private string _browseOutputDirectoryText = string.Empty;
    private string _loginMethodLabel = string.Empty;
    private string _useQrLoginText = string.Empty;
    private string _useUsernameLoginText = string.Empty;
    private string _useAnonymousLoginText = string.Empty;
    private string _usernameLabel = string.Empty;
    private string _passwordNoteText = string.Empty;
    private string _advancedOptionsText = string.Empty;
    private string _validateAfterDownloadText = string.Empty;
    private string _maxDownloadsText = string.Empty;
    private string _rememberLoginSessionText = string.Empty;
    private string _backText = string.Empty;
    private string _nextText = string.Empty;
    private string _validationErrorsTitle = string.Empty;
    private string _outputDirectoryDialogTitle = string.Empty;
    private string _appId = string.Empty;
    private string _depotId = string.Empty;
    private string _manifestId = string.Empty;
    private string _outputDirectory = string.Empty;
    private bool _validateAfterDownload;
    private string _username = string.Empty;
    /// <summary>
    /// This default of 8 applies until InitializeAsync replaces it with the saved default.
    /// </summary>
    private int _maxDownloads = 8;
    private bool _rememberLoginSession;
    /// <summary>
    /// Starts true to match the default, non-anonymous mode. After that it is changed only by
    /// UpdateLoginState.
    /// </summary>
    private bool _isRememberLoginSessionVisible = true;
    private bool _isAdvancedOptionsExpanded;
    private bool _isUsernameVisible;
    private LoginMode _loginMode;

    public string Title { get => _title; private set => SetProperty(ref _title, value); }
    public string Description { get => _description; private set => SetProperty(ref _description, value); }
    public string AppIdLabel { get => _appIdLabel; private set => SetProperty(ref _appIdLabel, value); }
    public string DepotIdLabel { get => _depotIdLabel; private set => SetProperty(ref _depotIdLabel, value); }
    public string ManifestIdLabel { get => _manifestIdLabel; private set => SetProperty(ref _manifestIdLabel, value); }
    public string OutputDirectoryLabel { get => _outputDirectoryLabel; private set => SetProperty(ref _outputDirectoryLabel, value); }
    public string BrowseOutputDirectoryText { get => _browseOutputDirectoryText; private set => SetProperty(ref _browseOutputDirectoryText, value); }
    public string LoginMethodLabel { get => _loginMethodLabel; private set => SetProperty(ref _loginMethodLabel, value); }
    public string UseQrLoginText { get => _useQrLoginText; private set => SetProperty(ref _useQrLoginText, value); }
    public string UseUsernameLoginText { get => _useUsernameLoginText; private set => SetProperty(ref _useUsernameLoginText, value); }
    public string UseAnonymousLoginText { get => _useAnonymousLoginText; private set => SetProperty(ref _useAnonymousLoginText, value); }
    public string UsernameLabel { get => _usernameLabel; private set => SetProperty(ref _usernameLabel, value); }
    public string PasswordNoteText { get => _passwordNoteText; private set => SetProperty(ref _passwordNoteText, value); }
    public string AdvancedOptionsText { get => _advancedOptionsText; private set => SetProperty(ref _advancedOptionsText, value); }
    public string ValidateAfterDownloadText { get => _validateAfterDownloadText; private set => SetProperty(ref _validateAfterDownloadText, value); }
    public string MaxDownloadsText { get => _maxDownloadsText; private set => SetProperty(ref _maxDownloadsText, value); }
    public string RememberLoginSessionText { get => _rememberLoginSessionText; private set => SetProperty(ref _rememberLoginSessionText, value); }
    public string BackText { get => _backText; private set => SetProperty(ref _backText, value); }
    public string NextText { get => _nextText; private set => SetProperty(ref _nextText, value); }
    public string ValidationErrorsTitle { get => _validationErrorsTitle; private set => SetProperty(ref _validationErrorsTitle, value); }
    public string OutputDirectoryDialogTitle { get => _outputDirectoryDialogTitle; private set => SetProperty(ref _outputDirectoryDialogTitle, value); }   

    public string AppId
    {
        get => _appId;
        set => SetProperty(ref _appId, value);
    }

    public string DepotId
    {
        get => _depotId;
        set => SetProperty(ref _depotId, value);
    }

    public string ManifestId
    {
        get => _manifestId;
        set => SetProperty(ref _manifestId, value);
    }

    public string OutputDirectory
    {
        get => _outputDirectory;
        set => SetProperty(ref _outputDirectory, value);
    }

    public LoginMode LoginMode
    {
        get => _loginMode;
        set
        {
            if (SetProperty(ref _loginMode, value))
            {
                // Switching to anonymous also clears the remember-session choice, so a hidden
                // checkbox cannot keep a stale true value. This happens before the visibility
                // flags are updated.
                if (value == LoginMode.Anonymous)
                {
                    RememberLoginSession = false;
                }
                UpdateLoginState();
            }
        }
    }

    public bool IsQrLoginMode
    {
        get => LoginMode == LoginMode.Qr;
        // A false write is ignored, so unchecking one option never changes the mode. The mode
        // moves only when another option is set true, and UpdateLoginState then re-notifies all
        // three booleans.
        set
        {
            if (value)
            {
                LoginMode = LoginMode.Qr;
            }
        }
    }

    public bool IsUsernameLoginMode
    {
        get => LoginMode == LoginMode.Username;
        set
        {
            if (value)
            {
                LoginMode = LoginMode.Username;
            }
        }
    }

    public bool IsAnonymousLoginMode
    {
        get => LoginMode == LoginMode.Anonymous;
        set
        {
            if (value)
            {
                LoginMode = LoginMode.Anonymous;
            }
        }
    }

    public string Username
    {
        get => _username;
        set => SetProperty(ref _username, value);
    }

    public bool ValidateAfterDownload
    {
        get => _validateAfterDownload;
        set => SetProperty(ref _validateAfterDownload, value);
    }

    public int MaxDownloads
    {
        get => _maxDownloads;
        set => SetProperty(ref _maxDownloads, value);
    }

    public bool RememberLoginSession
    {
        get => _rememberLoginSession;
        set => SetProperty(ref _rememberLoginSession, value);
    }

    public bool IsAdvancedOptionsExpanded
    {
        get => _isAdvancedOptionsExpanded;
        set => SetProperty(ref _isAdvancedOptionsExpanded, value);
    }

    public bool IsUsernameVisible
    {
        get => _isUsernameVisible;
        private set => SetProperty(ref _isUsernameVisible, value);
    }

    public bool IsRememberLoginSessionVisible
    {
        get => _isRememberLoginSessionVisible;
        private set => SetProperty(ref _isRememberLoginSessionVisible, value);
    }

    public ObservableCollection<string> ValidationErrors { get; }
    /// <summary>
    /// Computed from the collection's count on each read.
    /// </summary>
    public bool HasValidationErrors => ValidationErrors.Count > 0;
    public IReadOnlyList<int> MaxDownloadOptions { get; }
    public IAsyncRelayCommand InitializeAsyncCommand { get; }
    public RelayCommand NextCommand { get; }
    public RelayCommand BackCommand { get; }
    public RelayCommand SelectOutputDirectoryCommand { get; }
    public RelayCommand ToggleAdvancedOptionsCommand { get; }

    public async Task InitializeAsync()
    {
        var settings = await _settingsService.LoadAsync();
        OutputDirectory = settings.DefaultOutputDirectory;
        MaxDownloads = settings.DefaultMaxDownloads;
        // If the mode is already Qr, the setter returns early and UpdateLoginState does not run.
        // The flags then already match Qr, so nothing is missed.
        LoginMode = LoginMode.Qr;
        ValidateAfterDownload = false;
        RememberLoginSession = false;
        IsAdvancedOptionsExpanded = false;
        // Clears any errors left from a previous visit, so the reset form starts without messages.
        ClearValidationErrors();
    }

    public override void RefreshTexts()
    {
        Title = T("ManifestDownload.Title");
        Description = T("ManifestDownload.Description");
        AppIdLabel = T("ManifestDownload.AppIdLabel");
        DepotIdLabel = T("ManifestDownload.DepotIdLabel");
        ManifestIdLabel = T("ManifestDownload.ManifestIdLabel");
        OutputDirectoryLabel = T("ManifestDownload.OutputDirectoryLabel");
        BrowseOutputDirectoryText = T("ManifestDownload.BrowseOutputDirectory");
        LoginMethodLabel = T("ManifestDownload.LoginMethod");
        UseQrLoginText = T("ManifestDownload.UseQrLogin");
        UseUsernameLoginText = T("ManifestDownload.UseUsernameLogin");
        UseAnonymousLoginText = T("ManifestDownload.UseAnonymousLogin");
        UsernameLabel = T("ManifestDownload.UsernameLabel");
        PasswordNoteText = T("ManifestDownload.PasswordNote");
        AdvancedOptionsText = T("ManifestDownload.AdvancedOptions");
        ValidateAfterDownloadText = T("ManifestDownload.ValidateAfterDownload");
        MaxDownloadsText = T("ManifestDownload.MaxDownloads");
        RememberLoginSessionText = T("ManifestDownload.RememberLoginSession");
        BackText = T("ManifestDownload.Back");
        NextText = T("ManifestDownload.Next");
        ValidationErrorsTitle = T("ManifestDownload.ValidationErrorsTitle");
        OutputDirectoryDialogTitle = T("ManifestDownload.OutputDirectoryDialogTitle");
    }

    private void ExecuteNext()
    {
        var request = CreateRequest();
        // Validation sees exactly the trimmed request that would be sent, so any trailing spaces
        // in the inputs do not affect the result.
        var result = _inputValidationService.ValidateDownloadRequest(request);

        if (!result.IsValid)
        {
            // Each error carries a message key that is translated here. The list is replaced as a
            // whole, so errors from an earlier attempt do not pile up.
            SetValidationErrors(result.Errors.Select(error => T(error.MessageKey)));
            return;
        }

        ClearValidationErrors();
        // Errors are cleared first, and only a request that passed validation is forwarded.
        _navigationService.NavigateToConfirm(request);
    }

    private DownloadRequest CreateRequest()
    {
        // Username and Qr both count as a Steam login, but only Qr sets UseQrLogin. Username mode
        // gives true and false, plus the trimmed username. Qr gives true and true with an empty
        // username. Anonymous gives false for both, an empty username, and RememberLoginSession
        // false whatever the checkbox says.
        var useSteamLogin = LoginMode != LoginMode.Anonymous;
        var useQrLogin = LoginMode == LoginMode.Qr;

        return new DownloadRequest
        {
            AppId = AppId.Trim(),
            DepotId = DepotId.Trim(),
            ManifestId = ManifestId.Trim(),
            OutputDirectory = OutputDirectory.Trim(),
            UseSteamLogin = useSteamLogin,
            UseQrLogin = useQrLogin,
            Username = useSteamLogin && !useQrLogin ? Username.Trim() : string.Empty,
            ValidateAfterDownload = ValidateAfterDownload,
            MaxDownloads = MaxDownloads,
            RememberLoginSession = useSteamLogin && RememberLoginSession
        };
    }

    private void ExecuteSelectOutputDirectory()
    {
        // The current folder is passed as the picker's starting location, together with the
        // translated dialog title.
        var selectedDirectory = _folderPickerService.PickFolder(OutputDirectoryDialogTitle, OutputDirectory);
        // A null, empty or whitespace result leaves OutputDirectory as it was.
        if (!string.IsNullOrWhiteSpace(selectedDirectory))
        {
            OutputDirectory = selectedDirectory;
        }
    }

    private void UpdateLoginState()
    {
        // The username field appears only in Username mode. The remember-session option is hidden
        // only for Anonymous.
        IsUsernameVisible = LoginMode == LoginMode.Username;
        IsRememberLoginSessionVisible = LoginMode != LoginMode.Anonymous;
        // The three booleans are computed from LoginMode and have no fields of their own, so their
        // changes must be announced here.
        OnPropertyChanged(nameof(IsQrLoginMode));
        OnPropertyChanged(nameof(IsUsernameLoginMode));
        OnPropertyChanged(nameof(IsAnonymousLoginMode));
    }

    private void SetValidationErrors(IEnumerable<string> errors)
    {
        // The old messages are replaced as a whole, and HasValidationErrors is raised once after
        // all the new ones are added.
        ValidationErrors.Clear();
        foreach (var error in errors)
        {
            ValidationErrors.Add(error);
        }
        OnPropertyChanged(nameof(HasValidationErrors));
    }

    private void ClearValidationErrors()
    {
        // Both paths raise the notification. The early return only skips clearing a collection
        // that is already empty.
        if (ValidationErrors.Count == 0)
        {
            OnPropertyChanged(nameof(HasValidationErrors));
            return;
        }

        ValidationErrors.Clear();
        OnPropertyChanged(nameof(HasValidationErrors));
    }
}
