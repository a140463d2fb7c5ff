/*
 * Asks the user for a file. The nullable result allows for no file being chosen.
 */
namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IFilePickerService
{
    string? PickFile(string title, string filter, string initialDirectory);
}
