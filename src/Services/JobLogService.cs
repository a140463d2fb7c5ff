/*
 * Writes and reads per-job plain-text log files under a logs directory. CreateLogFilePathAsync
 * names the file after the job ID and ensures the directory exists. AppendLineAsync adds one
 * timestamped, level-tagged line per call, creating the parent directory if needed, and
 * ReadAllTextAsync returns empty text for a missing file.
 */
using System.IO;
using System.Text;
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

public sealed class JobLogService : IJobLogService
{
    /// <summary>
    /// Passing false means this encoding emits no byte-order mark; the same encoding is used for
    /// both writing and reading.
    /// </summary>
    private static readonly UTF8Encoding Utf8Encoding = new(false);
    private readonly string _logsDirectory;
    
    public JobLogService()
        : this(AppPaths.LogsDirectory)
    {
    }
    
    internal JobLogService(string logsDirectory)
    {
        _logsDirectory = logsDirectory;
    }
    
    public Task<string> CreateLogFilePathAsync(string jobId)
    {
        // Beyond this blank check the job ID is used as given for the file name.
        if (string.IsNullOrWhiteSpace(jobId))
        {
            throw new ArgumentException("Job ID is required.", nameof(jobId));
        }

        Directory.CreateDirectory(_logsDirectory);
        return Task.FromResult(Path.Combine(_logsDirectory, $"{jobId}.log"));
    }

    public async Task AppendLineAsync(string logFilePath, ProcessLogLine line)
    {
        ArgumentNullException.ThrowIfNull(line);

        var directory = Path.GetDirectoryName(logFilePath);
        if (!string.IsNullOrWhiteSpace(directory))
        {
            Directory.CreateDirectory(directory);
        }
        
        // Flattening line breaks keeps each entry on exactly one line of the log, so "a\r\nb" is
        // written as "a b".
        var message = NormalizeMessage(line.Message);
        var content =
            $"[{line.Timestamp:yyyy-MM-dd HH:mm:ss}] [{line.Level}] {message}{Environment.NewLine}";

        await File.AppendAllTextAsync(logFilePath, content, Utf8Encoding);
    }

    public async Task<string> ReadAllTextAsync(string logFilePath)
    {
        if (!File.Exists(logFilePath))
        {
            return string.Empty;
        }

        return await File.ReadAllTextAsync(logFilePath, Utf8Encoding);
    }

    /// <summary>
    /// "\r\n" is replaced before the single characters so a Windows line break becomes one space,
    /// not two; a null message becomes empty text.
    /// </summary>
    private static string NormalizeMessage(string message)
    {
        return (message ?? string.Empty)
            .Replace("\r\n", " ", StringComparison.Ordinal)
            .Replace('\n', ' ')
            .Replace('\r', ' ');
    }
}
