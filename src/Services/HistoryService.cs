/*
 * Keeps the download history as one JSON array in a single file, loading and rewriting the whole
 * file on every change. Loads return items newest first by ExecutedAt. Adding re-sorts and keeps
 * only the 100 newest, deleting filters out one job ID, and clearing writes an empty array.
 */
using System.Linq;
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

public sealed class HistoryService : IHistoryService
{
    private readonly JsonFileStore _jsonFileStore;
    private readonly string _historyFilePath;

    public HistoryService()
        : this(new JsonFileStore(), AppPaths.HistoryFilePath)
    {
    }
    
    /// <summary>
    /// Lets a different store and file path be supplied; the public constructor uses a new
    /// JsonFileStore and the AppPaths history location.
    /// </summary>
    internal HistoryService(JsonFileStore jsonFileStore, string historyFilePath)
    {
        _jsonFileStore = jsonFileStore;
        _historyFilePath = historyFilePath;
    }
    
    public async Task<IReadOnlyList<DownloadHistoryItem>> LoadAsync()
    {
        var items = await _jsonFileStore.LoadOrDefaultAsync<DownloadHistoryItem[]>(
            _historyFilePath,
            []);

        // Sorting here gives callers, including AddAsync and DeleteAsync, newest-first order
        // whatever order the file holds.
        return items.OrderByDescending(item => item.ExecutedAt).ToArray();
    }

    public async Task AddAsync(DownloadHistoryItem item)
    {
        ArgumentNullException.ThrowIfNull(item);

        var items = (await LoadAsync()).ToList();
        // LINQ ordering is stable, so inserting at index 0 keeps the new item ahead of existing
        // items with the same ExecutedAt. With 100 stored items, adding one gives 101 and
        // Take(100) drops the oldest, which is the new item itself if it is older than all the
        // others.
        items.Insert(0, item);
        var limitedItems = items.OrderByDescending(historyItem => historyItem.ExecutedAt)
            .Take(100)
            .ToArray();
        
        await _jsonFileStore.SaveAsync(_historyFilePath, limitedItems);
    }

    public async Task DeleteAsync(string jobId)
    {
        // The match is ordinal and case-sensitive; if nothing matches, the file is rewritten with
        // the same items.
        var items = (await LoadAsync())
            .Where(item => !string.Equals(item.JobId, jobId, StringComparison.Ordinal))
            .ToArray();
        
        await _jsonFileStore.SaveAsync(_historyFilePath, items);
    }
    
    public Task ClearAsync()
    {
        return _jsonFileStore.SaveAsync<DownloadHistoryItem[]>(_historyFilePath, []);
    }
}
