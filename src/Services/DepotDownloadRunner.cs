/*
 * Starts the external tool from a prepared command and records the job's start and finish times.
 * Each output line goes to the caller's progress and, when detailed logs are on in the settings,
 * to a log file for that job. Standard output and error are read at the same time into one
 * channel, which RunAsync drains itself. Cancelling kills the whole process tree. A failed start,
 * a cancel and a non-zero exit all come back through the returned job's status rather than as
 * exceptions.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading.Channels;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

/// <summary>
/// Runs the tool with the command's arguments and streams its output. Standard input is not
/// redirected, so the tool can ask for a password in its own console.
/// </summary>
public sealed class DepotDownloadRunner : IDepotDownloadRunner
{
    private readonly ISettingsService _settingsService;
    private readonly IJobLogService _jobLogService;

    public DepotDownloadRunner(ISettingsService settingsService, IJobLogService jobLogService)
    {
        _settingsService = settingsService;
        _jobLogService = jobLogService;
    }

    /// <summary>
    /// Fills in and returns the same job object the caller passed in.
    /// </summary>
    public async Task<DownloadJob> RunAsync(
        DownloadJob job,
        CommandPreview command,
        IProgress<ProcessLogLine> progress,
        CancellationToken cancellationToken)
    {
        job.StartedAt = DateTimeOffset.Now;
        // Settings are read on every run, so a change to the detailed-log option applies from the
        // next download onward.
        var settings = await _settingsService.LoadAsync();
        if (settings.SaveDetailedLogs)
        {
            job.LogFilePath = await _jobLogService.CreateLogFilePathAsync(job.JobId);
        }

        // The working directory is the executable's folder. GetDirectoryName returns null for a
        // root path, and the empty fallback then leaves the current directory in use.
        var startInfo = new ProcessStartInfo(command.ExecutablePath)
        {
            WorkingDirectory = Path.GetDirectoryName(command.ExecutablePath) ?? string.Empty,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
            StandardErrorEncoding = Encoding.UTF8
        };
        // ArgumentList quotes each argument on its own, so a folder path with spaces stays a
        // single argument.
        foreach (var argument in command.Arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        using var process = new Process { StartInfo = startInfo };
        try
        {
            process.Start();
        }
        catch (Exception exception) when (exception is Win32Exception or InvalidOperationException)
        {
            // When the start fails, the job has no exit code and no log lines, and the exception
            // message becomes its error summary.
            job.Status = DownloadJobStatus.Failed;
            job.ErrorSummary = exception.Message;
            job.FinishedAt = DateTimeOffset.Now;
            return job;
        }

        // If the token is already cancelled, Register runs the callback at once, so a cancel made
        // before this point kills the tool just after it started. The using ends the registration
        // when the method returns.
        using var cancellation = cancellationToken.Register(() => KillProcessTree(process));

        // Both streams are read in the background into one channel; the lines are reported from
        // this method's own awaits, so they come back one at a time on the caller's thread.
        var lines = Channel.CreateUnbounded<ProcessLogLine>();
        var readers = Task.WhenAll(
            ReadLinesAsync(process.StandardOutput, ProcessLogLevel.Info, lines.Writer),
            ReadLinesAsync(process.StandardError, ProcessLogLevel.Error, lines.Writer));
        // Completing the writer only after both readers are done is what ends the await foreach
        // below; without it the loop would wait forever.
        _ = readers.ContinueWith(_ => lines.Writer.Complete(), TaskScheduler.Default);

        // These hold the last non-blank line of each stream for the error summary. For example,
        // with empty stderr and a last stdout line of "Error: manifest 42 ...", that stdout line
        // becomes the summary.
        var lastOutputLine = string.Empty;
        var lastErrorLine = string.Empty;
        await foreach (var line in lines.Reader.ReadAllAsync())
        {
            if (!string.IsNullOrWhiteSpace(line.Message))
            {
                if (line.Level == ProcessLogLevel.Error)
                {
                    lastErrorLine = line.Message;
                }
                else
                {
                    lastOutputLine = line.Message;
                }
            }

            progress.Report(line);
            if (!string.IsNullOrEmpty(job.LogFilePath))
            {
                // Each line is appended and awaited before the next one is taken, so the log file
                // keeps the order of the channel.
                await _jobLogService.AppendLineAsync(job.LogFilePath, line);
            }
        }

        // CancellationToken.None lets this wait finish even after a kill, so FinishedAt is still
        // set. By now both streams have closed and the loop has ended.
        await process.WaitForExitAsync(CancellationToken.None);
        job.FinishedAt = DateTimeOffset.Now;

        // A cancel wins over any exit code, so a killed tool's non-zero code is neither stored in
        // ExitCode nor reported as a failure.
        if (cancellationToken.IsCancellationRequested)
        {
            job.Status = DownloadJobStatus.Cancelled;
            return job;
        }

        job.ExitCode = process.ExitCode;
        if (process.ExitCode == 0)
        {
            job.Status = DownloadJobStatus.Succeeded;
        }
        else
        {
            job.Status = DownloadJobStatus.Failed;
            // The last error line is preferred, and the last output line is the fallback; that
            // fallback is empty if the tool printed nothing.
            job.ErrorSummary = string.IsNullOrEmpty(lastErrorLine) ? lastOutputLine : lastErrorLine;
        }

        return job;
    }

    /// <summary>
    /// Reads until ReadLineAsync returns null at the end of the stream. The channel is unbounded,
    /// so WriteAsync does not hold the reader back.
    /// </summary>
    private static async Task ReadLinesAsync(StreamReader reader, ProcessLogLevel level, ChannelWriter<ProcessLogLine> writer)
    {
        while (await reader.ReadLineAsync().ConfigureAwait(false) is { } message)
        {
            await writer.WriteAsync(new ProcessLogLine
            {
                Timestamp = DateTimeOffset.Now,
                Level = level,
                Message = message
            }).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Kill can race the tool's own exit. Those exceptions are swallowed so the cancel callback
    /// never throws.
    /// </summary>
    private static void KillProcessTree(Process process)
    {
        try
        {
            process.Kill(entireProcessTree: true);
        }
        catch (Exception exception) when (exception is InvalidOperationException or Win32Exception)
        {
            // The tool has already exited.
        }
    }
}
