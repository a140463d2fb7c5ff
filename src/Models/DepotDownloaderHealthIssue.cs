/*
 * Classifies why a DepotDownloader health check failed. None means no problem was found.
 */
namespace DepotDownloaderGuiHelper.Models;

public enum DepotDownloaderHealthIssue
{
    None = 0,
    FileNotFound = 1,
    CannotExecute = 2,
    RuntimeMissing = 3,
    TimedOut = 4,
    Unknown = 5
}
