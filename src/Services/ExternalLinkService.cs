using System.Diagnostics;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

public sealed class ExternalLinkService : IExternalLinkService
{
    public void OpenUrl(string url)
    {
        // Shell execute hands the address to the default browser.
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
