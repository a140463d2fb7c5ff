/*
 * Reports which executable path was chosen, where it came from, and why resolving failed.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class DepotDownloaderPathResolveResult
{
    public bool IsResolved { get; init; }

    public string Path { get; init; } = "";

    /// <summary>
    /// This property has no initializer, so unless it is set it reads as UserSpecified, the enum's
    /// zero value.
    /// </summary>
    public DepotDownloaderPathSource Source { get; init; }

    public DepotDownloaderPathResolveIssue Issue { get; init; } = DepotDownloaderPathResolveIssue.None;
}
