/*
 * Picks the tool executable to use from the settings. The result records the chosen path, where it
 * came from, and why it could not be resolved, so callers can tell a wrong user path from a
 * missing bundled copy.
 */
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

/// <summary>
/// A path in the settings wins, even when its file is missing; a blank one falls back to the copy
/// bundled beside the app.
/// </summary>
public sealed class DepotDownloaderPathResolver : IDepotDownloaderPathResolver
{
    private readonly IFileSystemService _fileSystemService;

    public DepotDownloaderPathResolver(IFileSystemService fileSystemService)
    {
        _fileSystemService = fileSystemService;
    }

    public DepotDownloaderPathResolveResult Resolve(AppSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        // Trimming makes a setting of only spaces count as blank. For example, "   " becomes empty
        // and falls through to the bundled copy, while a real path is returned trimmed.
        var userPath = settings.DepotDownloaderPath?.Trim() ?? string.Empty;
        if (userPath.Length > 0)
        {
            // A missing user file gives no fallback: Path keeps the user's path, IsResolved is
            // false, and the issue is UserSpecifiedFileMissing.
            var exists = _fileSystemService.FileExists(userPath);
            return new DepotDownloaderPathResolveResult
            {
                IsResolved = exists,
                Path = userPath,
                Source = DepotDownloaderPathSource.UserSpecified,
                Issue = exists ? DepotDownloaderPathResolveIssue.None : DepotDownloaderPathResolveIssue.UserSpecifiedFileMissing
            };
        }

        var bundledPath = AppPaths.BundledDepotDownloaderPath;
        if (_fileSystemService.FileExists(bundledPath))
        {
            return new DepotDownloaderPathResolveResult
            {
                IsResolved = true,
                Path = bundledPath,
                Source = DepotDownloaderPathSource.Bundled
            };
        }

        // When neither source exists, Path keeps its default and IsResolved stays false.
        return new DepotDownloaderPathResolveResult
        {
            Source = DepotDownloaderPathSource.None,
            Issue = DepotDownloaderPathResolveIssue.BundledFileMissing
        };
    }
}
