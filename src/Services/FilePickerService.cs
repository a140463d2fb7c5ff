/*
 * Shows the open-file dialog with the given title, filter and start folder, and returns the chosen
 * path, or null when cancelled. CheckFileExists means only an existing file can be returned.
 */
using DepotDownloaderGuiHelper.Services.Interfaces;
using Microsoft.Win32;

namespace DepotDownloaderGuiHelper.Services;

public sealed class FilePickerService : IFilePickerService
{
    public string? PickFile(string title, string filter, string initialDirectory)
    {
        var dialog = new OpenFileDialog
        {
            Title = title,
            Filter = filter,
            InitialDirectory = initialDirectory,
            CheckFileExists = true
        };

        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }
}
