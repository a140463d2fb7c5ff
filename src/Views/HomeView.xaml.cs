/*
 * Code-behind that only loads the Home screen's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class HomeView : UserControl
{
    public HomeView()
    {
        InitializeComponent();
    }
}
