/*
 * Maps an optional exit code and the log text to a list of hint keys.
 */
namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IErrorHintService
{
    IReadOnlyList<string> GetHintKeys(int? exitCode, string logText);
}
