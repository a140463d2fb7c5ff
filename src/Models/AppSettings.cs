/*
 * Mutable user preferences. The initializers give a new instance its defaults, such as automatic
 * language and eight parallel downloads.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class AppSettings
{
    public string Language { get; set; } = "auto";

    public string DepotDownloaderPath { get; set; } = "";

    public string DefaultOutputDirectory { get; set; } = "";

    public bool SaveDetailedLogs { get; set; } = true;

    public bool OpenFolderAfterSuccess { get; set; }

    public int DefaultMaxDownloads { get; set; } = 8;
}
