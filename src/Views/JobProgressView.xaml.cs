/*
 * Code-behind that only loads the job progress screen's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class JobProgressView : UserControl
{
    public JobProgressView()
    {
        InitializeComponent();
    }
}
