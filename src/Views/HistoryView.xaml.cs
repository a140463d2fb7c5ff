/*
 * Code-behind that only loads the History screen's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class HistoryView : UserControl
{
    public HistoryView()
    {
        InitializeComponent();
    }
}
