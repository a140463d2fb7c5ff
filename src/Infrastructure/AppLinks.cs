/*
 * Holds one constant web address for the blog guide to this tool.
 */
namespace DepotDownloaderGuiHelper.Infrastructure;

public static class AppLinks
{
    public const string BlogGuideUrl = "https://blog.example/2026/05/06/depotdownloader-gui-helper-how-to-use/";
}
