/*
 * Abstraction for opening a web address outside the application.
 */
namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IExternalLinkService
{
    void OpenUrl(string url);
}
