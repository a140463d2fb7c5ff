/*
 * Loads and saves the application settings as one JSON file. Loading gives the store a full
 * default settings object as fallback, then normalises the result: blank language becomes "auto",
 * a null DepotDownloader path becomes empty, and a blank output directory gets the factory
 * default. DefaultMaxDownloads outside 1 to 32 becomes 8. Saving writes the given object
 * unchanged, so normalisation only happens on load.
 */
using System;
using static System.Environment;
using System.IO;
using System.Threading.Tasks;
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

public sealed class SettingsService : ISettingsService
{
    private readonly JsonFileStore _jsonFileStore;
    private readonly string _settingsFilePath;
    /// <summary>
    /// Supplies the default output directory; the public constructor passes
    /// GetDefaultOutputDirectory, and the internal one lets another factory be used.
    /// </summary>
    private readonly Func<string> _defaultOutputDirectoryFactory;

    public SettingsService()
        : this(
            new JsonFileStore(),
            AppPaths.SettingsFilePath,
            GetDefaultOutputDirectory)
    {
    }

    internal SettingsService(
        JsonFileStore jsonFileStore,
        string settingsFilePath,
        Func<string> defaultOutputDirectoryFactory)
    {
        _jsonFileStore = jsonFileStore;
        _settingsFilePath = settingsFilePath;
        _defaultOutputDirectoryFactory = defaultOutputDirectoryFactory;
    }

    public async Task<AppSettings> LoadAsync()
    {
        // CreateDefaultSettings runs on every load, even when the file exists, so the factory is
        // called each time.
        var settings = await _jsonFileStore.LoadOrDefaultAsync(
            _settingsFilePath,
            CreateDefaultSettings());

        return Normalize(settings);
    }

    public Task SaveAsync(AppSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        return _jsonFileStore.SaveAsync(_settingsFilePath, settings);
    }
    
    private AppSettings CreateDefaultSettings()
    {
        return new AppSettings
        {
            Language = "auto",
            DepotDownloaderPath = "",
            DefaultOutputDirectory = _defaultOutputDirectoryFactory(),
            SaveDetailedLogs = true,
            OpenFolderAfterSuccess = false,
            DefaultMaxDownloads = 8
        };
    }
    
    /// <summary>
    /// Builds a new object instead of changing the loaded one.
    /// </summary>
    private AppSettings Normalize(AppSettings settings)
    {
        var normalized = new AppSettings
        {
            Language = string.IsNullOrWhiteSpace(settings.Language) ? "auto" : settings.Language,
            DepotDownloaderPath = settings.DepotDownloaderPath ?? "",
            DefaultOutputDirectory = string.IsNullOrWhiteSpace(settings.DefaultOutputDirectory)
                ? _defaultOutputDirectoryFactory()
                : settings.DefaultOutputDirectory,
            SaveDetailedLogs = settings.SaveDetailedLogs,
            OpenFolderAfterSuccess = settings.OpenFolderAfterSuccess
        };

        // Stored values of 0 or 64 become 8, while 32 is kept; this range matches the MaxDownloads
        // check in InputValidationService.
        normalized.DefaultMaxDownloads = settings.DefaultMaxDownloads is >= 1 and <= 32
            ? settings.DefaultMaxDownloads
            : 8;

        return normalized;
    }

    private static string GetDefaultOutputDirectory()
    {
        // This resolves to the user profile folder combined with "Downloads" and
        // "DepotDownloaderGUI".
        var userProfile = GetFolderPath(SpecialFolder.UserProfile);
        return Path.Combine(userProfile, "Downloads", "DepotDownloaderGUI");
    }
}
