/*
 * One timestamped message from the running process, tagged with a severity that defaults to Info.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class ProcessLogLine
{
    public DateTimeOffset Timestamp { get; init; }

    public ProcessLogLevel Level { get; init; } = ProcessLogLevel.Info;

    public string Message { get; init; } = "";
}
