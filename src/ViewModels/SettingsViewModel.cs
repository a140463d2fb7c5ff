/*
 * Backs the settings screen: it loads AppSettings, exposes the DepotDownloader path, default
 * output folder, max downloads and language for editing, and writes them back. InitializeAsync,
 * run through InitializeAsyncCommand, copies stored values into the properties and into
 * _loadedSettings. Save carries SaveDetailedLogs and OpenFolderAfterSuccess forward from
 * _loadedSettings, so without that load the values of a new AppSettings would be saved. Saving
 * validates the typed text, stores the settings, then switches the language and refreshes every
 * label. The path resolver receives a snapshot of the current inputs, both for the resolved-path
 * message and for the health check when no path is typed.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.Input;

using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

/// <summary>
/// 設定画面の ViewModel です。
/// </summary>
public sealed class SettingsViewModel : ViewModelBase
{
    /// <summary>
    /// True only while a health check is awaiting its result; it is reset in a finally block.
    /// </summary>
    private bool _isCheckingDepotDownloader;
    /// <summary>
    /// Kept here as well as in the base class because the base field is private, and
    /// ChangeLanguageAsync has to be called from this class.
    /// </summary>
    private readonly ILocalizationService _localizationService;
    private readonly ISettingsService _settingsService;
    private readonly INavigationService _navigationService;
    private readonly IDepotDownloaderPathResolver _pathResolver;
    private readonly IDepotDownloaderHealthCheckService _healthCheckService;
    private readonly IFolderPickerService _folderPickerService;
    private readonly IFilePickerService _filePickerService;
    /// <summary>
    /// Holds the last settings that were loaded or successfully saved. It is the source for fields
    /// this screen does not edit.
    /// </summary>
    private AppSettings _loadedSettings = new();
    private string _title = string.Empty;
    private string _description = string.Empty;
    private string _depotDownloaderSectionTitle = string.Empty;
    private string _depotDownloaderPathLabel = string.Empty;
    private string _browseDepotDownloaderText = string.Empty;
    private string _clearDepotDownloaderPathText = string.Empty;
    private string _checkDepotDownloaderText = string.Empty;
    private string _defaultDownloadSectionTitle = string.Empty;
    private string _defaultOutputDirectoryLabel = string.Empty;
    private string _browseOutputDirectoryText = string.Empty;
    private string _defaultMaxDownloadsLabel = string.Empty;
    private string _defaultMaxDownloadsHint = string.Empty;
    private string _languageSectionTitle = string.Empty;
    private string _languageLabel = string.Empty;
    private string _languageAutoText = string.Empty;
    private string _languageJapaneseText = string.Empty;
    private string _languageEnglishText = string.Empty;
    private string _saveText = string.Empty;
    private string _homeText = string.Empty;
    private string _validationErrorsTitle = string.Empty;
    private string _depotDownloaderDialogTitle = string.Empty;
    private string _depotDownloaderDialogFilter = string.Empty;
    private string _outputDirectoryDialogTitle = string.Empty;
    /// <summary>
    /// An empty value is allowed and means the resolver chooses the executable.
    /// </summary>
    private string _depotDownloaderPath = string.Empty;
    private string _defaultOutputDirectory = string.Empty;
    /// <summary>
    /// This default and the text below start in step; the numeric setter rewrites the text.
    /// </summary>
    private int _defaultMaxDownloads = 8;
    /// <summary>
    /// The text box binds here; at save time only this string is parsed and validated, not the
    /// number.
    /// </summary>
    private string _defaultMaxDownloadsText = "8";
    /// <summary>
    /// The radio-button properties recognise only "auto", "ja-JP" and "en-US"; any other stored
    /// value leaves all three false.
    /// </summary>
    private string _selectedLanguage = "auto";
    private string _healthCheckMessage = string.Empty;
    private string _resolvedPathMessage = string.Empty;

    /// <summary>
    /// SettingsViewModel を初期化します。
    /// </summary>
    /// <param name="localizationService">言語リソース取得サービスです。</param>
    /// <param name="settingsService">設定保存サービスです。</param>
    /// <param name="navigationService">画面遷移サービスです。</param>
    /// <param name="pathResolver">パス解決サービスです。</param>
    /// <param name="healthCheckService">DepotDownloader の健全性確認サービスです。</param>
    /// <param name="folderPickerService">フォルダー選択サービスです。</param>
    /// <param name="filePickerService">ファイル選択サービスです。</param>
    public SettingsViewModel(
        ILocalizationService localizationService,
        ISettingsService settingsService,
        INavigationService navigationService,
        IDepotDownloaderPathResolver pathResolver,
        IDepotDownloaderHealthCheckService healthCheckService,
        IFolderPickerService folderPickerService,
        IFilePickerService filePickerService
    )
        : base(localizationService)
    {
        _localizationService = localizationService;
        _settingsService = settingsService;
        _navigationService = navigationService;
        _pathResolver = pathResolver;
        _healthCheckService = healthCheckService;
        _folderPickerService = folderPickerService;
        _filePickerService = filePickerService;
        // Created once and only cleared or refilled afterwards, so the view's binding to this
        // collection stays valid.
        ValidationErrors = [];

        // The constructor does not load the settings; the view must execute this command,
        // otherwise the fields keep their initial values.
        InitializeAsyncCommand = new AsyncRelayCommand(InitializeAsync);
        BrowseDepotDownloaderCommand = new(ExecuteBrowseDepotDownloader);
        // Clearing hands the choice back to the resolver, and the message is refreshed right away
        // to show which executable would now be used.
        ClearDepotDownloaderPathCommand = new(() =>
        {
            DepotDownloaderPath = string.Empty;
            RefreshResolvedPathMessage();
        });
        BrowseOutputDirectoryCommand = new(ExecuteBrowseOutputDirectory);
        CheckDepotDownloaderCommand = new AsyncRelayCommand(ExecuteCheckDepotDownloaderAsync);
        SaveCommand = new AsyncRelayCommand(ExecuteSaveAsync);
        HomeCommand = new(() => _navigationService.NavigateToHome());
        // Fills every label in the current language before the first binding.
        RefreshTexts();
    }

    /// <summary>
    /// タイトルを取得します。
    /// </summary>
    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    /// <summary>
    /// 説明文を取得します。
    /// </summary>
    public string Description
    {
        get => _description;
        private set => SetProperty(ref _description, value);
    }

    /// <summary>
    /// DepotDownloaderセクションの見出しを取得します。
    /// </summary>
    public string DepotDownloaderSectionTitle
    {
        get => _depotDownloaderSectionTitle;
        private set => SetProperty(ref _depotDownloaderSectionTitle, value);
    }

    /// <summary>
    /// DepotDownloaderパスのラベルを取得します。
    /// </summary>
    public string DepotDownloaderPathLabel
    {
        get => _depotDownloaderPathLabel;
        private set => SetProperty(ref _depotDownloaderPathLabel, value);
    }

    /// <summary>
    /// DepotDownloader参照ボタンのテキストを取得します。
    /// </summary>
    public string BrowseDepotDownloaderText
    {
        get => _browseDepotDownloaderText;
        private set => SetProperty(ref _browseDepotDownloaderText, value);
    }

    /// <summary>
    /// DepotDownloaderパスクリアボタンのテキストを取得します。
    /// </summary>
    public string ClearDepotDownloaderPathText
    {
        get => _clearDepotDownloaderPathText;
        private set => SetProperty(ref _clearDepotDownloaderPathText, value);
    }

    /// <summary>
    /// DepotDownloader確認ボタンのテキストを取得します。
    /// </summary>
    public string CheckDepotDownloaderText
    {
        get => _checkDepotDownloaderText;
        private set => SetProperty(ref _checkDepotDownloaderText, value);
    }

    /// <summary>
    /// 既定ダウンロードセクションの見出しを取得します。
    /// </summary>
    public string DefaultDownloadSectionTitle
    {
        get => _defaultDownloadSectionTitle;
        private set => SetProperty(ref _defaultDownloadSectionTitle, value);
    }

    /// <summary>
    /// 既定出力先フォルダーのラベルを取得します。
    /// </summary>
    public string DefaultOutputDirectoryLabel
    {
        get => _defaultOutputDirectoryLabel;
        private set => SetProperty(ref _defaultOutputDirectoryLabel, value);
    }

    /// <summary>
    /// 出力先参照ボタンのテキストを取得します。
    /// </summary>
    public string BrowseOutputDirectoryText
    {
        get => _browseOutputDirectoryText;
        private set => SetProperty(ref _browseOutputDirectoryText, value);
    }

    /// <summary>
    /// 既定最大同時ダウンロード数のラベルを取得します。
    /// </summary>
    public string DefaultMaxDownloadsLabel
    {
        get => _defaultMaxDownloadsLabel;
        private set => SetProperty(ref _defaultMaxDownloadsLabel, value);
    }

    /// <summary>
    /// 最大同時ダウンロード数の補足テキストを取得します。
    /// </summary>
    public string DefaultMaxDownloadsHint
    {
        get => _defaultMaxDownloadsHint;
        private set => SetProperty(ref _defaultMaxDownloadsHint, value);
    }

    /// <summary>
    /// 言語セクションの見出しを取得します。
    /// </summary>
    public string LanguageSectionTitle
    {
        get => _languageSectionTitle;
        private set => SetProperty(ref _languageSectionTitle, value);
    }

    /// <summary>
    /// 言語ラベルを取得します。
    /// </summary>
    public string LanguageLabel
    {
        get => _languageLabel;
        private set => SetProperty(ref _languageLabel, value);
    }

    /// <summary>
    /// OS設定に従う表示文字列を取得します。
    /// </summary>
    public string LanguageAutoText
    {
        get => _languageAutoText;
        private set => SetProperty(ref _languageAutoText, value);
    }

    /// <summary>
    /// 日本語表示文字列を取得します。
    /// </summary>
    public string LanguageJapaneseText
    {
        get => _languageJapaneseText;
        private set => SetProperty(ref _languageJapaneseText, value);
    }

    /// <summary>
    /// 英語表示文字列を取得します。
    /// </summary>
    public string LanguageEnglishText
    {
        get => _languageEnglishText;
        private set => SetProperty(ref _languageEnglishText, value);
    }

    /// <summary>
    /// 保存ボタンの表示文字列を取得します。
    /// </summary>
    public string SaveText
    {
        get => _saveText;
        private set => SetProperty(ref _saveText, value);
    }

    /// <summary>
    /// ホームボタンの表示文字列を取得します。
    /// </summary>
    public string HomeText
    {
        get => _homeText;
        private set => SetProperty(ref _homeText, value);
    }

    /// <summary>
    /// 入力検証エラーの見出しを取得します。
    /// </summary>
    public string ValidationErrorsTitle
    {
        get => _validationErrorsTitle;
        private set => SetProperty(ref _validationErrorsTitle, value);
    }

    /// <summary>
    /// DepotDownloader選択ダイアログのタイトルを取得します。
    /// </summary>
    public string DepotDownloaderDialogTitle
    {
        get => _depotDownloaderDialogTitle;
        private set => SetProperty(ref _depotDownloaderDialogTitle, value);
    }

    /// <summary>
    /// DepotDownloader選択ダイアログのフィルターを取得します。
    /// </summary>
    public string DepotDownloaderDialogFilter
    {
        get => _depotDownloaderDialogFilter;
        private set => SetProperty(ref _depotDownloaderDialogFilter, value);
    }

    /// <summary>
    /// 出力先選択ダイアログのタイトルを取得します。
    /// </summary>
    public string OutputDirectoryDialogTitle
    {
        get => _outputDirectoryDialogTitle;
        private set => SetProperty(ref _outputDirectoryDialogTitle, value);
    }

    /// <summary>
    /// DepotDownloader 実行ファイルパスを取得または設定します。
    /// 空の場合は同梱済み DepotDownloader\DepotDownloader.exe を利用します。
    /// </summary>
    public string DepotDownloaderPath
    {
        get => _depotDownloaderPath;
        set => SetProperty(ref _depotDownloaderPath, value);
    }

    /// <summary>
    /// 既定の出力先ディレクトリパスを取得または設定します。
    /// </summary>
    public string DefaultOutputDirectory
    {
        get => _defaultOutputDirectory;
        set => SetProperty(ref _defaultOutputDirectory, value);
    }

    /// <summary>
    /// 既定の最大同時ダウンロード数を取得または設定します。
    /// </summary>
    public int DefaultMaxDownloads
    {
        get => _defaultMaxDownloads;
        set
        {
            // Setting the number also rewrites the text, but typing in the text box never updates
            // the number, so the two can differ until save-time parsing. The text is rewritten even
            // when the number is unchanged, so that reloading drops unsaved typing.
            SetProperty(ref _defaultMaxDownloads, value);
            DefaultMaxDownloadsText = value.ToString();
        }
    }

    /// <summary>
    /// 既定の最大同時ダウンロード数の入力値を取得または設定します。
    /// </summary>
    public string DefaultMaxDownloadsText
    {
        get => _defaultMaxDownloadsText;
        set => SetProperty(ref _defaultMaxDownloadsText, value);
    }

    /// <summary>
    /// 現在選択されている言語値を取得または設定します。
    /// </summary>
    public string SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            // SetProperty returns true only on a real change. The three radio-button properties
            // are notified only then, so one selection updates all three buttons.
            if (SetProperty(ref _selectedLanguage, value))
            {
                OnPropertyChanged(nameof(IsLanguageAutoSelected));
                OnPropertyChanged(nameof(IsLanguageJapaneseSelected));
                OnPropertyChanged(nameof(IsLanguageEnglishSelected));
            }
        }
    }

    /// <summary>
    /// 健全性確認結果メッセージを取得します。
    /// </summary>
    public string HealthCheckMessage
    {
        get => _healthCheckMessage;
        private set => SetProperty(ref _healthCheckMessage, value);
    }

    /// <summary>
    /// 解決済みパスの情報メッセージを取得します。
    /// </summary>
    public string ResolvedPathMessage
    {
        get => _resolvedPathMessage;
        private set => SetProperty(ref _resolvedPathMessage, value);
    }

    /// <summary>
    /// DepotDownloader のヘルスチェック実行中かどうかを取得します。
    /// </summary>
    public bool IsCheckingDepotDownloader
    {
        get => _isCheckingDepotDownloader;
        private set => SetProperty(ref _isCheckingDepotDownloader, value);
    }

    /// <summary>
    /// 検証エラー一覧を取得します。
    /// </summary>
    public ObservableCollection<string> ValidationErrors { get; }

    /// <summary>
    /// 検証エラーが存在するかどうかを取得します。
    /// </summary>
    public bool HasValidationErrors => ValidationErrors.Count > 0;

    /// <summary>
    /// OS設定に従う言語がこの選択肢で選択されているかどうかを取得または設定します。
    /// </summary>
    public bool IsLanguageAutoSelected
    {
        // False is ignored, so unchecking a radio button never clears the choice. Only the button
        // being checked writes a value.
        get => SelectedLanguage == "auto";
        set
        {
            if (value)
            {
                SelectedLanguage = "auto";
            }
        }
    }

    /// <summary>
    /// 日本語がこの選択肢で選択されているかどうかを取得または設定します。
    /// </summary>
    public bool IsLanguageJapaneseSelected
    {
        get => SelectedLanguage == "ja-JP";
        set
        {
            if (value)
            {
                SelectedLanguage = "ja-JP";
            }
        }
    }

    /// <summary>
    /// 英語がこの選択肢で選択されているかどうかを取得または設定します。
    /// </summary>
    public bool IsLanguageEnglishSelected
    {
        get => SelectedLanguage == "en-US";
        set
        {
            if (value)
            {
                SelectedLanguage = "en-US";
            }
        }
    }

    /// <summary>
    /// 設定初期化用コマンドを取得します。
    /// </summary>
    public IAsyncRelayCommand InitializeAsyncCommand { get; }

    /// <summary>
    /// DepotDownloader参照用コマンドを取得します。
    /// </summary>
    public RelayCommand BrowseDepotDownloaderCommand { get; }

    /// <summary>
    /// DepotDownloaderパスクリア用コマンドを取得します。
    /// </summary>
    public RelayCommand ClearDepotDownloaderPathCommand { get; }

    /// <summary>
    /// 出力先参照用コマンドを取得します。
    /// </summary>
    public RelayCommand BrowseOutputDirectoryCommand { get; }

    /// <summary>
    /// DepotDownloader接続確認用コマンドを取得します。
    /// </summary>
    public IAsyncRelayCommand CheckDepotDownloaderCommand { get; }

    /// <summary>
    /// 保存用コマンドを取得します。
    /// </summary>
    public IAsyncRelayCommand SaveCommand { get; }

    /// <summary>
    /// ホーム遷移用コマンドを取得します。
    /// </summary>
    public RelayCommand HomeCommand { get; }

    /// <summary>
    /// 設定情報を初期化します。
    /// </summary>
    /// <returns>非同期タスクです。</returns>
    public async Task InitializeAsync()
    {
        // The loaded object is kept whole, so that fields without an editor on this screen are
        // saved back unchanged later.
        _loadedSettings = await _settingsService.LoadAsync();
        DepotDownloaderPath = _loadedSettings.DepotDownloaderPath;
        DefaultOutputDirectory = _loadedSettings.DefaultOutputDirectory;
        // The setter also rewrites the text, which discards any unsaved typing in the
        // max-downloads box.
        DefaultMaxDownloads = _loadedSettings.DefaultMaxDownloads;
        // This changes only the selection. The display language switches only after a successful
        // save.
        SelectedLanguage = _loadedSettings.Language;
        // Clears the message from any earlier check so it cannot be mistaken for the result of the
        // newly loaded path.
        HealthCheckMessage = string.Empty;
        ClearValidationErrors();
        RefreshResolvedPathMessage();
    }

    /// <inheritdoc />
    public override void RefreshTexts()
    {
        Title = T("Settings.Title");
        Description = T("Settings.Description");
        DepotDownloaderSectionTitle = T("Settings.DepotDownloaderSection");
        DepotDownloaderPathLabel = T("Settings.DepotDownloaderPath");
        BrowseDepotDownloaderText = T("Settings.BrowseDepotDownloader");
        ClearDepotDownloaderPathText = T("Settings.ClearDepotDownloaderPath");
        CheckDepotDownloaderText = T("Settings.CheckDepotDownloader");
        DefaultDownloadSectionTitle = T("Settings.DefaultDownloadSection");
        DefaultOutputDirectoryLabel = T("Settings.DefaultOutputDirectory");
        BrowseOutputDirectoryText = T("Settings.BrowseOutputDirectory");
        DefaultMaxDownloadsLabel = T("Settings.DefaultMaxDownloads");
        DefaultMaxDownloadsHint = T("Settings.DefaultMaxDownloadsHint");
        LanguageSectionTitle = T("Settings.LanguageSection");
        LanguageLabel = T("Settings.Language");
        LanguageAutoText = T("Settings.LanguageAuto");
        LanguageJapaneseText = T("Settings.LanguageJapanese");
        LanguageEnglishText = T("Settings.LanguageEnglish");
        SaveText = T("Settings.Save");
        HomeText = T("Settings.Home");
        ValidationErrorsTitle = T("Settings.ValidationErrorsTitle");
        DepotDownloaderDialogTitle = T("Settings.DepotDownloaderDialogTitle");
        DepotDownloaderDialogFilter = T("Settings.DepotDownloaderDialogFilter");
        OutputDirectoryDialogTitle = T("Settings.OutputDirectoryDialogTitle");
    }

    /// <summary>
    /// DepotDownloader の実行ファイルをファイルダイアログで選択します。
    /// </summary>
    private void ExecuteBrowseDepotDownloader()
    {
        // The dialog opens in the folder of the current path, or with no start folder if the path
        // is blank. Example: C:\Tools\DepotDownloader.exe gives C:\Tools.
        string initialDirectory = TryGetDirectory(DepotDownloaderPath);
        string? selectedPath = _filePickerService.PickFile(
            DepotDownloaderDialogTitle,
            DepotDownloaderDialogFilter,
            initialDirectory
        );

        // A cancelled dialog, meaning a null or blank result, leaves the current path and message
        // untouched.
        if (!string.IsNullOrWhiteSpace(selectedPath))
        {
            DepotDownloaderPath = selectedPath;
            RefreshResolvedPathMessage();
        }
    }

    /// <summary>
    /// 出力先フォルダーをフォルダーダイアログで選択します。
    /// </summary>
    private void ExecuteBrowseOutputDirectory()
    {
        string? selectedPath = _folderPickerService.PickFolder(
            OutputDirectoryDialogTitle,
            DefaultOutputDirectory
        );

        // As with the file picker, a cancelled dialog keeps the existing folder.
        if (!string.IsNullOrWhiteSpace(selectedPath))
        {
            DefaultOutputDirectory = selectedPath;
        }
    }

    /// <summary>
    /// 現在入力中の DepotDownloader 設定で実際に起動確認を行います。
    /// </summary>
    /// <returns>非同期タスクです。</returns>
    private async Task ExecuteCheckDepotDownloaderAsync()
    {
        // Refreshed first, so the shown resolution matches the path that is about to be checked.
        RefreshResolvedPathMessage();

        // A typed path takes priority, even if it has not been saved yet.
        string targetPath = ResolveExecutablePathForCheck();

        // If there is neither a typed path nor a resolved one, the failure text is shown and the
        // health check service is not called.
        if (string.IsNullOrWhiteSpace(targetPath))
        {
            HealthCheckMessage = T("Settings.DepotDownloaderCheckFailed");
            return;
        }

        // Set before the await and cleared in finally, so an exception cannot leave the flag stuck
        // at true.
        IsCheckingDepotDownloader = true;

        try
        {
            DepotDownloaderHealthCheckResult result =
                await _healthCheckService.CheckAsync(targetPath, CancellationToken.None);

            HealthCheckMessage = result.CanExecute
                ? FormatSuccessMessage(result)
                : FormatFailureMessage(result);
        }
        catch (Exception ex)
        {
            // The exception message is appended to the localized failure text, separated by one
            // space.
            HealthCheckMessage = T("Settings.DepotDownloaderCheckFailed") + " " + ex.Message;
        }
        finally
        {
            IsCheckingDepotDownloader = false;
        }
    }

    /// <summary>
    /// 現在の設定を保存します。
    /// </summary>
    /// <returns>非同期タスクです。</returns>
    private async Task ExecuteSaveAsync()
    {
        // The previous error, info and validation output are cleared, so only the result of this
        // attempt is shown.
        ClearError();
        ClearInfo();
        ClearValidationErrors();

        List<string> errors = ValidateInputs();

        // Any validation error stops the save before anything is written.
        if (errors.Count > 0)
        {
            SetValidationErrors(errors);
            return;
        }

        // DefaultMaxDownloads here already reflects the typed text. ValidateInputs parsed it and
        // wrote the backing field, so text "16" with a previous value of 8 saves 16.
        AppSettings settings =
            new()
            {
                Language = SelectedLanguage,
                DepotDownloaderPath = DepotDownloaderPath.Trim(),
                DefaultOutputDirectory = DefaultOutputDirectory.Trim(),
                DefaultMaxDownloads = DefaultMaxDownloads,
                SaveDetailedLogs = _loadedSettings.SaveDetailedLogs,
                OpenFolderAfterSuccess = _loadedSettings.OpenFolderAfterSuccess,
            };

        try
        {
            await _settingsService.SaveAsync(settings);
            // Updated only after SaveAsync returns, so a failed save keeps the previous baseline.
            _loadedSettings = settings;
            // The language is switched before the info text is looked up, so "Saved" and the
            // resolved-path message appear in the new language.
            await ChangeLanguageIfNeededAsync(settings.Language);
            SetInfo(T("Settings.Saved"));
            RefreshResolvedPathMessage();
        }
        catch (Exception ex)
        {
            // This also catches failures from the language switch. By that point the save and the
            // _loadedSettings update have already happened.
            SetError(T("Settings.SaveFailed") + " " + ex.Message);
        }
    }

    /// <summary>
    /// 必要に応じて表示言語を切り替えます。
    /// </summary>
    /// <param name="language">言語値です。</param>
    /// <returns>非同期タスクです。</returns>
    private async Task ChangeLanguageIfNeededAsync(string language)
    {
        // Called on every successful save, whether or not the language changed. RefreshTexts is
        // called directly and does not depend on a LanguageChanged event.
        await _localizationService.ChangeLanguageAsync(language);
        RefreshTexts();
    }

    /// <summary>
    /// 入力値を検証します。
    /// </summary>
    /// <returns>検証エラー一覧です。</returns>
    private List<string> ValidateInputs()
    {
        List<string> errors = [];
        // The text is parsed once, and the result drives both the format check and the range check
        // below.
        bool isValidMaxDownloads = TryParseDefaultMaxDownloads(out int parsedMaxDownloads);

        if (!isValidMaxDownloads)
        {
            // Text that cannot be parsed gets the same range message as an out-of-range number.
            errors.Add(T("Settings.Validation.DefaultMaxDownloadsRange"));
        }

        if (string.IsNullOrWhiteSpace(DefaultOutputDirectory))
        {
            errors.Add(T("Settings.Validation.DefaultOutputDirectoryRequired"));
        }

        // Checked only when parsing succeeded, so the range message appears at most once.
        // Examples: "0" or "33" fail here, "abc" fails above, and "1" through "32" pass.
        if (isValidMaxDownloads && (parsedMaxDownloads < 1 || parsedMaxDownloads > 32))
        {
            errors.Add(T("Settings.Validation.DefaultMaxDownloadsRange"));
        }

        // A blank path is accepted because the resolver can pick an executable. Otherwise only the
        // extension is checked, case-insensitively: DepotDownloader.EXE passes and
        // DepotDownloader.dll fails. The file's existence is not checked.
        string trimmedExecutablePath = DepotDownloaderPath.Trim();

        if (
            !string.IsNullOrWhiteSpace(trimmedExecutablePath)
            && !trimmedExecutablePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
        )
        {
            errors.Add(T("Settings.Validation.DepotDownloaderPathExe"));
        }

        return errors;
    }

    /// <summary>
    /// 既定の最大同時ダウンロード数の入力文字列を解釈します。
    /// </summary>
    /// <param name="parsedMaxDownloads">解釈した値です。</param>
    /// <returns>解釈できた場合は <see langword="true"/>、それ以外は <see langword="false"/> です。</returns>
    private bool TryParseDefaultMaxDownloads(out int parsedMaxDownloads)
    {
        // Surrounding spaces are trimmed, so " 12 " parses as 12. A null text makes TryParse
        // return false.
        bool isParsed = int.TryParse(DefaultMaxDownloadsText?.Trim(), out parsedMaxDownloads);

        if (isParsed)
        {
            // Writing the backing field directly raises no PropertyChanged event and leaves the
            // text as typed. This is how the typed number reaches DefaultMaxDownloads before the
            // settings are built.
            _defaultMaxDownloads = parsedMaxDownloads;
        }

        return isParsed;
    }

    /// <summary>
    /// 健全性確認に使用する実行ファイルパスを解決します。
    /// </summary>
    /// <returns>解決した実行ファイルパスです。解決できない場合は空文字列です。</returns>
    private string ResolveExecutablePathForCheck()
    {
        // A typed path is returned without asking the resolver whether it exists; the health check
        // itself then reports problems such as FileNotFound.
        if (!string.IsNullOrWhiteSpace(DepotDownloaderPath))
        {
            return DepotDownloaderPath.Trim();
        }

        DepotDownloaderPathResolveResult result = _pathResolver.Resolve(
            BuildCurrentSettings()
        );

        // An unresolved result becomes an empty string, which the caller treats as "nothing to
        // check".
        return result.IsResolved ? result.Path : string.Empty;
    }

    /// <summary>
    /// 解決済みパス表示メッセージを更新します。
    /// </summary>
    private void RefreshResolvedPathMessage()
    {
        // The resolver sees the unsaved inputs, so the message follows edits as they happen.
        DepotDownloaderPathResolveResult result = _pathResolver.Resolve(
            BuildCurrentSettings()
        );

        // A resolved user path shows the resolver's path, while an unresolved one shows the
        // trimmed typed text. Bundled shows result.Path without checking IsResolved, and any other
        // source shows the None text.
        ResolvedPathMessage = result.Source switch
        {
            DepotDownloaderPathSource.UserSpecified when result.IsResolved
                => string.Format(T("Settings.ResolvedPath.UserSpecified"), result.Path),
            DepotDownloaderPathSource.UserSpecified
                => string.Format(
                    T("Settings.ResolvedPath.UserSpecifiedMissing"),
                    DepotDownloaderPath.Trim()
                ),
            DepotDownloaderPathSource.Bundled
                => string.Format(T("Settings.ResolvedPath.Bundled"), result.Path),
            _ => T("Settings.ResolvedPath.None"),
        };
    }

    /// <summary>
    /// 現在の入力内容から一時的な設定オブジェクトを組み立てます。
    /// </summary>
    /// <returns>現在の入力内容を反映した AppSettings です。</returns>
    private AppSettings BuildCurrentSettings()
    {
        // Unlike the saved object, this uses the current DefaultMaxDownloads value without parsing
        // the text first.
        return new AppSettings
        {
            Language = SelectedLanguage,
            DepotDownloaderPath = DepotDownloaderPath.Trim(),
            DefaultOutputDirectory = DefaultOutputDirectory.Trim(),
            DefaultMaxDownloads = DefaultMaxDownloads,
            SaveDetailedLogs = _loadedSettings.SaveDetailedLogs,
            OpenFolderAfterSuccess = _loadedSettings.OpenFolderAfterSuccess,
        };
    }

    /// <summary>
    /// 正常確認時の表示文言を組み立てます。
    /// </summary>
    /// <param name="result">確認結果です。</param>
    /// <returns>表示用メッセージです。</returns>
    private string FormatSuccessMessage(DepotDownloaderHealthCheckResult result)
    {
        // When a version text is present, it follows the success text after one space; otherwise
        // only the success text is shown.
        return string.IsNullOrWhiteSpace(result.VersionText)
            ? T("Settings.DepotDownloaderCheckSucceeded")
            : T("Settings.DepotDownloaderCheckSucceeded") + " " + result.VersionText;
    }

    /// <summary>
    /// 異常確認時の表示文言を組み立てます。
    /// </summary>
    /// <param name="result">確認結果です。</param>
    /// <returns>表示用メッセージです。</returns>
    private string FormatFailureMessage(DepotDownloaderHealthCheckResult result)
    {
        // Each known issue maps to its own resource key. Any other value, including future ones,
        // falls back to the Unknown text.
        string issueMessage = result.Issue switch
        {
            DepotDownloaderHealthIssue.FileNotFound => T("Settings.HealthIssue.FileNotFound"),
            DepotDownloaderHealthIssue.RuntimeMissing => T(
                "Settings.HealthIssue.RuntimeMissing"
            ),
            DepotDownloaderHealthIssue.CannotExecute => T("Settings.HealthIssue.CannotExecute"),
            DepotDownloaderHealthIssue.TimedOut => T("Settings.HealthIssue.TimedOut"),
            _ => T("Settings.HealthIssue.Unknown"),
        };

        return T("Settings.DepotDownloaderCheckFailed") + " " + issueMessage;
    }

    /// <summary>
    /// 検証エラーを設定します。
    /// </summary>
    /// <param name="errors">検証エラー一覧です。</param>
    private void SetValidationErrors(IEnumerable<string> errors)
    {
        // The collection is cleared first so repeated saves never accumulate old messages.
        ValidationErrors.Clear();

        foreach (string error in errors)
        {
            ValidationErrors.Add(error);
        }

        // HasValidationErrors is computed, not stored, so its change has to be announced manually.
        OnPropertyChanged(nameof(HasValidationErrors));
    }

    /// <summary>
    /// 検証エラーをクリアします。
    /// </summary>
    private void ClearValidationErrors()
    {
        if (ValidationErrors.Count > 0)
        {
            ValidationErrors.Clear();
        }

        // The notification is raised even when the collection was already empty. This is harmless,
        // because the computed value stays false.
        OnPropertyChanged(nameof(HasValidationErrors));
    }

    /// <summary>
    /// 指定パスの親ディレクトリを取得します。
    /// </summary>
    /// <param name="path">パスです。</param>
    /// <returns>親ディレクトリです。</returns>
    private static string TryGetDirectory(string path)
    {
        // Path.GetDirectoryName returns null for a root such as C:\, and that null becomes an
        // empty string here.
        return string.IsNullOrWhiteSpace(path)
            ? string.Empty
            : Path.GetDirectoryName(path) ?? string.Empty;
    }
}
