using System.Globalization;
using System.Text.Json;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

/// <summary>
/// Loads one flat JSON string file per language from Resources/Strings beside the app. "auto"
/// follows the OS UI culture: Japanese gives ja-JP, anything else en-US.
/// </summary>
public sealed class LocalizationService : ILocalizationService
{
    private static readonly string StringsDirectory = Path.Combine(AppContext.BaseDirectory, "Resources", "Strings");

    private IReadOnlyDictionary<string, string> _strings = new Dictionary<string, string>();

    public event EventHandler? LanguageChanged;

    public string CurrentLanguage { get; private set; } = "en-US";

    public Task InitializeAsync(string configuredLanguage)
    {
        return LoadAsync(configuredLanguage);
    }

    /// <summary>
    /// An unknown key is returned as it is, so a missing text shows its key instead of nothing.
    /// </summary>
    public string GetString(string key)
    {
        return _strings.TryGetValue(key, out var value) ? value : key;
    }

    public async Task ChangeLanguageAsync(string language)
    {
        await LoadAsync(language);
        LanguageChanged?.Invoke(this, EventArgs.Empty);
    }

    private async Task LoadAsync(string language)
    {
        var resolvedLanguage = ResolveLanguage(language);
        await using var stream = File.OpenRead(Path.Combine(StringsDirectory, $"{resolvedLanguage}.json"));
        _strings = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(stream)
            ?? new Dictionary<string, string>();
        CurrentLanguage = resolvedLanguage;
    }

    private static string ResolveLanguage(string language)
    {
        // "auto" and any value other than the two shipped languages follow the OS UI culture.
        return language switch
        {
            "ja-JP" or "en-US" => language,
            _ => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? "ja-JP" : "en-US"
        };
    }
}
