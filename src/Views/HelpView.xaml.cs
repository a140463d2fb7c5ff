/*
 * Code-behind that only loads the Help screen's XAML layout.
 */
using System.Windows.Controls;

namespace DepotDownloaderGuiHelper.Views;

public partial class HelpView : UserControl
{
    public HelpView()
    {
        InitializeComponent();
    }
}
