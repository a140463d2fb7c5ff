/*
 * Lifecycle states of a download job: Created, Running, then Succeeded, Failed or Cancelled.
 */
namespace DepotDownloaderGuiHelper.Models;

public enum DownloadJobStatus
{
    Created = 0,
    Running = 1,
    Succeeded = 2,
    Failed = 3,
    Cancelled = 4
}
