/*
 * Origin of the chosen executable path. None is 2, so a default value reads as UserSpecified.
 */
namespace DepotDownloaderGuiHelper.Models;

public enum DepotDownloaderPathSource
{
    UserSpecified = 0,
    Bundled = 1,
    None = 2
}
