/*
 * Mutable state of one download run. The request and creation time are fixed when the job is
 * created, while status, timings, exit code, log path and error summary can be changed afterwards.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class DownloadJob
{
    public string JobId { get; init; } = "";

    public DownloadRequest Request { get; init; } = new();

    public DownloadJobStatus Status { get; set; } = DownloadJobStatus.Created;

    public DateTimeOffset CreatedAt { get; init; }

    public DateTimeOffset? StartedAt { get; set; }

    public DateTimeOffset? FinishedAt { get; set; }

    public int? ExitCode { get; set; }

    public string LogFilePath { get; set; } = "";

    public string ErrorSummary { get; set; } = "";
}
