/*
 * Runs a prepared command for a job, reports log lines through progress, takes a cancellation
 * token and returns the job.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IDepotDownloadRunner
{
    Task<DownloadJob> RunAsync(
        DownloadJob job,
        CommandPreview command,
        IProgress<ProcessLogLine> progress,
        CancellationToken cancellationToken);
}
