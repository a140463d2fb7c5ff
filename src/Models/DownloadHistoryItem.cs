/*
 * Immutable history record of one download, holding the request, the outcome, the log location and
 * the error texts kept for later display.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class DownloadHistoryItem
{
    public string JobId { get; init; } = "";

    public DateTimeOffset ExecutedAt { get; init; }

    /// <summary>
    /// Null when no finish time was recorded.
    /// </summary>
    public DateTimeOffset? FinishedAt { get; init; }

    public DownloadJobStatus Status { get; init; }

    /// <summary>
    /// Null when no exit code was recorded.
    /// </summary>
    public int? ExitCode { get; init; }

    public DownloadRequest Request { get; init; } = new();

    public string LogFilePath { get; init; } = "";

    public string ErrorSummary { get; init; } = "";

    public string ErrorHintText { get; init; } = "";

    public string CommandPreviewText { get; init; } = "";
}
