/*
 * Code-behind that only loads the download confirmation screen's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class ConfirmDownloadView : UserControl
{
    public ConfirmDownloadView()
    {
        InitializeComponent();
    }
}
