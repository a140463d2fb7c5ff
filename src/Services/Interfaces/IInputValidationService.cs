/*
 * Checks a download request and returns the field errors it finds.
 */
using DepotDownloaderGuiHelper.Models;

namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IInputValidationService
{
    ValidationResult ValidateDownloadRequest(DownloadRequest request);
}
