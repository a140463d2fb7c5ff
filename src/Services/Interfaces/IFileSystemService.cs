/*
 * Wraps file and folder existence checks, folder creation, a write-permission test, and opening a
 * folder for the user.
 */
namespace DepotDownloaderGuiHelper.Services.Interfaces;

public interface IFileSystemService
{
    bool FileExists(string path);

    bool DirectoryExists(string path);

    void CreateDirectory(string path);

    bool CanWriteToDirectory(string path);

    void OpenDirectory(string path);
}
