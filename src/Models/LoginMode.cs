/*
 * Ways to sign in: QR code, username or anonymous. Qr is zero and so is the default value.
 */
namespace DepotDownloaderGuiHelper.Models;

public enum LoginMode
{
    Qr = 0,
    Username = 1,
    Anonymous = 2
}
