/*
 * Shows a title, a body text and a back-home button label for a page that has no real content, all
 * looked up from resource keys. The keys are stored so that RefreshTexts can look them up again;
 * it runs once in the constructor and again whenever the base class receives LanguageChanged.
 */
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

/// <summary>
/// 未実装ページ用のプレースホルダー ViewModel です。
/// </summary>
public sealed class PlaceholderViewModel : ViewModelBase
{
    /// <summary>
    /// These hold resource keys, not text. Keeping them lets each language change produce fresh
    /// strings.
    /// </summary>
    private readonly string _titleKey;
    private readonly string _descriptionKey;
    private readonly INavigationService _navigationService;
    private string _title = string.Empty;
    private string _description = string.Empty;
    private string _backHomeText = string.Empty;

    /// <summary>
    /// PlaceholderViewModel を初期化します。
    /// </summary>
    /// <param name="localizationService">言語リソース取得サービスです。</param>
    /// <param name="navigationService">画面遷移サービスです。</param>
    /// <param name="titleKey">タイトルキーです。</param>
    /// <param name="descriptionKey">本文キーです。</param>
    public PlaceholderViewModel(
        ILocalizationService localizationService,
        INavigationService navigationService,
        string titleKey,
        string descriptionKey = "Placeholder.NotImplemented"
    )
        : base(localizationService)
    {
        _navigationService = navigationService;
        _titleKey = titleKey;
        _descriptionKey = descriptionKey;
        // The command only asks the navigation service to go home. It has no CanExecute condition.
        BackHomeCommand = new(() => _navigationService.NavigateToHome());
        // Runs before the view binds, so all three texts are filled when the page first appears.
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
    /// 本文を取得します。
    /// </summary>
    public string Description
    {
        get => _description;
        private set => SetProperty(ref _description, value);
    }

    /// <summary>
    /// ホームに戻るボタンの表示文字列を取得します。
    /// </summary>
    public string BackHomeText
    {
        get => _backHomeText;
        private set => SetProperty(ref _backHomeText, value);
    }

    /// <summary>
    /// ホームに戻るコマンドを取得します。
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand BackHomeCommand { get; }

    /// <inheritdoc />
    public override void RefreshTexts()
    {
        // Each lookup uses the current language. SetProperty raises change notification only when
        // the looked-up string differs.
        Title = T(_titleKey);
        Description = T(_descriptionKey);
        BackHomeText = T("Placeholder.BackHome");
    }
}
