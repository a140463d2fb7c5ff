/*
 * Reasons the executable path could not be resolved, split by where the path was sought.
 */
namespace DepotDownloaderGuiHelper.Models;

public enum DepotDownloaderPathResolveIssue
{
    None = 0,
    UserSpecifiedFileMissing = 1,
    BundledFileMissing = 2
}
