/*
 * Works out the output folder for a request and builds the request that is actually used with it.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IOutputDirectoryResolver
{
    string ResolveOutputDirectory(DownloadRequest request);

    DownloadRequest CreateEffectiveRequest(DownloadRequest request);
}
