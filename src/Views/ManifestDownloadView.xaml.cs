/*
 * Code-behind that only loads the manifest download form's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class ManifestDownloadView : UserControl
{
    public ManifestDownloadView()
    {
        InitializeComponent();
    }
}
