/*
 * Asks the user for a folder. The nullable result allows for no folder being chosen.
 */
namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IFolderPickerService
{
    string? PickFolder(string title, string initialDirectory);
}
