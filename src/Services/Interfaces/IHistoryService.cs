/*
 * Asynchronous store of download history items: load all of them, add one, delete one by job id,
 * or clear everything.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IHistoryService
{
    Task<IReadOnlyList<DownloadHistoryItem>> LoadAsync();

    Task AddAsync(DownloadHistoryItem item);

    Task DeleteAsync(string jobId);

    Task ClearAsync();
}
