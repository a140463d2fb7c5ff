/*
 * Code-behind that only loads the About screen's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
    }
}
