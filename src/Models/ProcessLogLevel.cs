/*
 * Severity of a captured process log line. Info is the zero value.
 */
namespace DepotDownloaderGuiHelper.Models;

public enum ProcessLogLevel
{
    Info = 0,
    Warning = 1,
    Error = 2
}
