/*
 * Bundles an executable path, its separate argument list and a readable command text.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class CommandPreview
{
    public string ExecutablePath { get; init; } = "";

    public IReadOnlyList<string> Arguments { get; init; } = Array.Empty<string>();

    public string DisplayText { get; init; } = "";
}
