/*
 * Picks the DepotDownloader executable path from settings, reporting its source and any failure
 * reason.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IDepotDownloaderPathResolver
{
    DepotDownloaderPathResolveResult Resolve(AppSettings settings);
}
