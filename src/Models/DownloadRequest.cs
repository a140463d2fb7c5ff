/*
 * Immutable description of what to download and how: the app, depot and manifest identifiers as
 * text, the target folder, the login choices, parallelism and a validation flag.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class DownloadRequest
{
    public string AppId { get; init; } = "";

    public string DepotId { get; init; } = "";

    public string ManifestId { get; init; } = "";

    public string OutputDirectory { get; init; } = "";

    public bool UseSteamLogin { get; init; }

    public bool UseQrLogin { get; init; }

    public string Username { get; init; } = "";

    /// <summary>
    /// Defaults to eight, the same value as AppSettings.DefaultMaxDownloads.
    /// </summary>
    public int MaxDownloads { get; init; } = 8;

    public bool ValidateAfterDownload { get; init; }

    public bool RememberLoginSession { get; init; }
}
