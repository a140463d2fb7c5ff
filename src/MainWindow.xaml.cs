/*
 * Binds the window to the main view model and, on first load, sizes it to the smaller of 1180×900
 * or 92% of the work area, then centers it.
 */
using System;
using System.Windows;
using DepotDownloaderGuiHelper.ViewModels;

namespace DepotDownloaderGuiHelper;

public partial class MainWindow : Window
{
    private const double DefaultWindowWidth = 1180;
    private const double DefaultWindowHeight = 900;
    private const double WorkAreaUsageRatio = 0.92;

    public MainWindow(MainViewModel mainViewModel)
    {
        InitializeComponent();
        DataContext = mainViewModel;

        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribing limits the resizing to the first Loaded event.
        Loaded -= OnLoaded;

        var workArea = SystemParameters.WorkArea;
        var width = Math.Min(DefaultWindowWidth, workArea.Width * WorkAreaUsageRatio);
        // For example, a 1280×720 work area gives a height of min(900, 662.4) = 662.4.
        var height = Math.Min(DefaultWindowHeight, workArea.Height * WorkAreaUsageRatio);

        Width = width;
        Height = height;
        Left = workArea.Left + (workArea.Width - width) / 2;
        Top = workArea.Top + (workArea.Height - height) / 2;
    }
}
