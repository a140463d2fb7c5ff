/*
 * Works out the folder a download actually goes into: a subfolder of the requested output
 * directory named after the app, depot and manifest IDs. CreateEffectiveRequest copies the request
 * with only OutputDirectory replaced by that path.
 */
using System.IO;
using System.Linq;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

public sealed class OutputDirectoryResolver : IOutputDirectoryResolver
{
    public string ResolveOutputDirectory(DownloadRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);

        // For AppId "10", DepotId "11" and ManifestId "123" under output directory "Out", the
        // result is "Out" combined with "App_10_Depot_11_Manifest_123".
        var depotSubDirectory = $"App_{SanitizeSegment(request.AppId)}_Depot_{SanitizeSegment(request.DepotId)}_Manifest_{SanitizeSegment(request.ManifestId)}";
        return Path.Combine(request.OutputDirectory, depotSubDirectory);
    }

    public DownloadRequest CreateEffectiveRequest(DownloadRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Properties are copied one by one, so any DownloadRequest property not listed here keeps
        // its default in the new request.
        return new DownloadRequest
        {
            AppId = request.AppId,
            DepotId = request.DepotId,
            ManifestId = request.ManifestId,
            OutputDirectory = ResolveOutputDirectory(request),
            UseSteamLogin = request.UseSteamLogin,
            UseQrLogin = request.UseQrLogin,
            Username = request.Username,
            ValidateAfterDownload = request.ValidateAfterDownload,
            MaxDownloads = request.MaxDownloads,
            RememberLoginSession = request.RememberLoginSession
        };
    }

    private static string SanitizeSegment(string value)
    {
        // A blank ID becomes "Unknown", so every segment of the folder name has text.
        if (string.IsNullOrWhiteSpace(value))
        {
            return "Unknown";
        }

        var invalidCharacters = Path.GetInvalidFileNameChars();
        var sanitized = new char[value.Length];

        for (var i = 0; i < value.Length; i++)
        {
            // Each invalid file-name character becomes '_' and the length is unchanged, so "1/2"
            // becomes "1_2"; Trim then strips surrounding whitespace.
            sanitized[i] = invalidCharacters.Contains(value[i]) ? '_' : value[i];
        }

        return new string(sanitized).Trim();
    }
}
