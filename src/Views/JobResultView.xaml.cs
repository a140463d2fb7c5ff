/*
 * Code-behind that only loads the job result screen's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class JobResultView : UserControl
{
    public JobResultView()
    {
        InitializeComponent();
    }
}
