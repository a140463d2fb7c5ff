/*
 * Checks that the tool can run by starting it with no arguments under a time limit and capturing
 * both of its output streams. A missing file, a failed start, a timeout and a missing runtime each
 * map to their own issue. Otherwise the result is marked executable and carries a version line
 * taken from the output. The missing-runtime case is found through the error hint service, so it
 * follows the same signs as download failures.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

/// <summary>
/// Runs the tool with no arguments, when it prints its version and usage and exits.
/// </summary>
public sealed class DepotDownloaderHealthCheckService : IDepotDownloaderHealthCheckService
{
    /// <summary>
    /// This limit is linked with the caller's token, and both a caller cancel and the limit running
    /// out are reported as TimedOut.
    /// </summary>
    private static readonly TimeSpan TimeLimit = TimeSpan.FromSeconds(5);

    private readonly IFileSystemService _fileSystemService;
    private readonly IErrorHintService _errorHintService;

    public DepotDownloaderHealthCheckService(IFileSystemService fileSystemService, IErrorHintService errorHintService)
    {
        _fileSystemService = fileSystemService;
        _errorHintService = errorHintService;
    }

    public async Task<DepotDownloaderHealthCheckResult> CheckAsync(string executablePath, CancellationToken cancellationToken)
    {
        // Checked before starting, so a missing file is reported as FileNotFound rather than
        // CannotExecute.
        if (!_fileSystemService.FileExists(executablePath))
        {
            return new DepotDownloaderHealthCheckResult { Issue = DepotDownloaderHealthIssue.FileNotFound };
        }

        using var process = new Process
        {
            StartInfo = new ProcessStartInfo(executablePath)
            {
                WorkingDirectory = Path.GetDirectoryName(executablePath) ?? string.Empty,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            }
        };

        try
        {
            process.Start();
        }
        catch (Exception exception) when (exception is Win32Exception or InvalidOperationException)
        {
            return new DepotDownloaderHealthCheckResult { Exists = true, Issue = DepotDownloaderHealthIssue.CannotExecute };
        }

        // Both reads start before the wait, so output that fills the pipe buffers cannot stop the
        // tool from exiting. They take no token and end when the streams close.
        var standardOutputTask = process.StandardOutput.ReadToEndAsync(CancellationToken.None);
        var standardErrorTask = process.StandardError.ReadToEndAsync(CancellationToken.None);
        using var timeLimit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        timeLimit.CancelAfter(TimeLimit);

        try
        {
            await process.WaitForExitAsync(timeLimit.Token);
        }
        catch (OperationCanceledException)
        {
            process.Kill(entireProcessTree: true);
            return new DepotDownloaderHealthCheckResult { Exists = true, Issue = DepotDownloaderHealthIssue.TimedOut };
        }

        var standardOutput = await standardOutputTask;
        var standardError = await standardErrorTask;
        // The two streams are joined with a newline so a sign in either one is matched. The exit
        // code is passed too, so the framework-missing exit code counts even when the text has no
        // sign.
        var hintKeys = _errorHintService.GetHintKeys(process.ExitCode, standardOutput + Environment.NewLine + standardError);
        // Only the runtime hint changes the result; any other hint keys found are ignored here.
        if (hintKeys.Contains("ErrorHint.RuntimeMissing"))
        {
            return new DepotDownloaderHealthCheckResult
            {
                Exists = true,
                Issue = DepotDownloaderHealthIssue.RuntimeMissing,
                StandardOutput = standardOutput,
                StandardError = standardError
            };
        }

        // Splitting on '\n' with trimming removes '\r' and blank lines. For the output
        // "Usage:\r\n\r\nDepotDownloader ready\r\n", the version text is "DepotDownloader ready".
        // With no line naming the tool, the first non-blank line is used, and empty output gives
        // an empty string.
        var outputLines = standardOutput.Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        return new DepotDownloaderHealthCheckResult
        {
            Exists = true,
            CanExecute = true,
            VersionText = outputLines.FirstOrDefault(line => line.Contains("DepotDownloader", StringComparison.OrdinalIgnoreCase))
                ?? outputLines.FirstOrDefault()
                ?? string.Empty,
            StandardOutput = standardOutput,
            StandardError = standardError
        };
    }
}
