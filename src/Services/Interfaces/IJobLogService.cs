/*
 * Manages per-job log files: it gets a log path for a job id, appends timestamped lines to that
 * file, and reads the whole file back.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IJobLogService
{
    Task<string> CreateLogFilePathAsync(string jobId);

    Task AppendLineAsync(string logFilePath, ProcessLogLine line);

    Task<string> ReadAllTextAsync(string logFilePath);
}
