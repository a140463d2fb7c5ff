/*
 * Outcome of checking a DepotDownloader executable: whether it exists and can run, the version it
 * reports, the problem found, and the captured output streams.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class DepotDownloaderHealthCheckResult
{
    public bool Exists { get; init; }

    public bool CanExecute { get; init; }

    public string VersionText { get; init; } = "";

    public DepotDownloaderHealthIssue Issue { get; init; } = DepotDownloaderHealthIssue.None;

    public string StandardOutput { get; init; } = "";

    public string StandardError { get; init; } = "";
}
