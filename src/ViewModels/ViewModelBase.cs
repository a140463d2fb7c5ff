using CommunityToolkit.Mvvm.ComponentModel;

using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

/// <summary>
/// 画面用 ViewModel の共通基底クラスです。
/// </summary>
public class ViewModelBase : ObservableObject
{
    private readonly ILocalizationService _localizationService;
    private string _errorMessage = string.Empty;
    private string _infoMessage = string.Empty;

    /// <summary>
    /// ViewModelBase を初期化します。
    /// </summary>
    /// <param name="localizationService">言語リソース取得サービスです。</param>
    protected ViewModelBase(ILocalizationService localizationService)
    {
        _localizationService = localizationService;
        // The handler is never detached, so the localization service keeps every view model alive
        // for as long as the service itself lives.
        _localizationService.LanguageChanged += OnLanguageChanged;
    }

    /// <summary>
    /// エラーメッセージを取得します。
    /// </summary>
    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            // HasError is derived from the message, so its notification is raised only when the
            // message actually changes.
            if (SetProperty(ref _errorMessage, value))
            {
                OnPropertyChanged(nameof(HasError));
            }
        }
    }

    /// <summary>
    /// エラーメッセージが存在するかどうかを取得します。
    /// </summary>
    public bool HasError => !string.IsNullOrWhiteSpace(ErrorMessage);

    /// <summary>
    /// 情報メッセージを取得します。
    /// </summary>
    public string InfoMessage
    {
        get => _infoMessage;
        private set
        {
            if (SetProperty(ref _infoMessage, value))
            {
                OnPropertyChanged(nameof(HasInfo));
            }
        }
    }

    /// <summary>
    /// 情報メッセージが存在するかどうかを取得します。
    /// </summary>
    public bool HasInfo => !string.IsNullOrWhiteSpace(InfoMessage);

    /// <summary>
    /// ローカライズ済み文字列を取得します。
    /// </summary>
    /// <param name="key">リソースキーです。</param>
    /// <returns>表示用文字列です。</returns>
    protected string T(string key)
    {
        return _localizationService.GetString(key);
    }

    /// <summary>
    /// エラーメッセージを設定します。
    /// </summary>
    /// <param name="message">設定するメッセージです。</param>
    public void SetError(string message)
    {
        // A null message is stored as an empty string, so HasError stays false and the binding
        // never receives null.
        ErrorMessage = message ?? string.Empty;
    }

    /// <summary>
    /// エラーメッセージをクリアします。
    /// </summary>
    public void ClearError()
    {
        ErrorMessage = string.Empty;
    }

    /// <summary>
    /// 情報メッセージを設定します。
    /// </summary>
    /// <param name="message">設定するメッセージです。</param>
    public void SetInfo(string message)
    {
        InfoMessage = message ?? string.Empty;
    }

    /// <summary>
    /// 情報メッセージをクリアします。
    /// </summary>
    public void ClearInfo()
    {
        InfoMessage = string.Empty;
    }

    /// <summary>
    /// 画面の言語表示を更新します。
    /// </summary>
    public virtual void RefreshTexts()
    {
    }

    /// <summary>
    /// 言語が変更されたときに呼び出されます。
    /// </summary>
    /// <param name="sender">通知元です。</param>
    /// <param name="e">イベント引数です。</param>
    private void OnLanguageChanged(object? sender, EventArgs e)
    {
        // Subclasses override RefreshTexts, so this runs the derived version even for events
        // raised while a derived constructor is still running.
        RefreshTexts();
    }
}
