/*
 * Checks an executable path asynchronously and reports whether DepotDownloader can run. The check
 * can be cancelled.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IDepotDownloaderHealthCheckService
{
    Task<DepotDownloaderHealthCheckResult> CheckAsync(string executablePath, CancellationToken cancellationToken);
}
