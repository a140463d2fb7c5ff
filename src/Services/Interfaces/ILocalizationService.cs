/*
 * Gives text by key in the current language. The language is set up from a configured value, can
 * be changed at runtime, and has an event for language changes.
 */
namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface ILocalizationService
{
    event EventHandler? LanguageChanged;

    string CurrentLanguage { get; }

    Task InitializeAsync(string configuredLanguage);

    string GetString(string key);

    Task ChangeLanguageAsync(string language);
}
