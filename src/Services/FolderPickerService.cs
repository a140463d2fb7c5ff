/*
 * Shows the folder dialog with the given title and start folder, and returns the chosen folder, or
 * null when the dialog is cancelled or closed.
 */
using DepotDownloaderGuiHelper.Services.Interfaces;
using Microsoft.Win32;

namespace DepotDownloaderGuiHelper.Services;

public sealed class FolderPickerService : IFolderPickerService
{
    public string? PickFolder(string title, string initialDirectory)
    {
        var dialog = new OpenFolderDialog
        {
            Title = title,
            InitialDirectory = initialDirectory
        };

        return dialog.ShowDialog() == true ? dialog.FolderName : null;
    }
}
