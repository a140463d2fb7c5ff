/*
 * Turns a download request and an executable path into a command preview.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IDepotCommandBuilder
{
    CommandPreview Build(DownloadRequest request, string executablePath);
}
