/*
 * Shows the saved download history as a newest-first list and keeps its labels in the current
 * language. InitializeAsync loads records from the history service, wraps each in a nested
 * HistoryItemViewModel that fixes its display strings when it is created, and swaps the new rows
 * into Items. RefreshTexts refills the page labels and the three status words, then pushes those
 * words into every row already shown. Rows read the status words at creation, so RefreshTexts must
 * run before any row is built, and the constructor makes that call.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

public sealed class HistoryViewModel : ViewModelBase
{
    private readonly IHistoryService _historyService;
    private readonly IOutputDirectoryResolver _outputDirectoryResolver;
    private readonly INavigationService _navigationService;

    private string _title = string.Empty;
    private string _description = string.Empty;
    private string _emptyMessage = string.Empty;
    private string _homeText = string.Empty;
    private string _refreshText = string.Empty;
    /// <summary>
    /// The status words are not bound by the view; they are handed to each row, both when
    /// CreateItemViewModel builds it and when RefreshTexts runs.
    /// </summary>
    private string _statusSucceededText = string.Empty;
    private string _statusFailedText = string.Empty;
    private string _statusCancelledText = string.Empty;
    private string _appIdLabel = string.Empty;
    private string _depotIdLabel = string.Empty;
    private string _manifestIdLabel = string.Empty;
    private string _outputDirectoryLabel = string.Empty;
    private string _executedAtLabel = string.Empty;
    private string _exitCodeLabel = string.Empty;

    public HistoryViewModel(
        ILocalizationService localizationService,
        IHistoryService historyService,
        IOutputDirectoryResolver outputDirectoryResolver,
        INavigationService navigationService)
        : base(localizationService)
    {
        _historyService = historyService;
        _outputDirectoryResolver = outputDirectoryResolver;
        _navigationService = navigationService;

        Items = new ObservableCollection<HistoryItemViewModel>();

        // Both the initialize command and the refresh command run the same InitializeAsync, so a
        // refresh reloads and rebuilds the whole list rather than patching it.
        InitializeAsyncCommand = new AsyncRelayCommand(InitializeAsync);
        HomeCommand = new RelayCommand(() => _navigationService.NavigateToHome());
        RefreshCommand = new AsyncRelayCommand(InitializeAsync);

        // This must run before any row is created; otherwise CreateItemViewModel would give rows
        // the empty initial status words.
        RefreshTexts();
    }

    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public string Description
    {
        get => _description;
        private set => SetProperty(ref _description, value);
    }

    public string EmptyMessage
    {
        get => _emptyMessage;
        private set => SetProperty(ref _emptyMessage, value);
    }

    public string HomeText
    {
        get => _homeText;
        private set => SetProperty(ref _homeText, value);
    }

    public string RefreshText
    {
        get => _refreshText;
        private set => SetProperty(ref _refreshText, value);
    }

    public string AppIdLabel
    {
        get => _appIdLabel;
        private set => SetProperty(ref _appIdLabel, value);
    }

    public string DepotIdLabel
    {
        get => _depotIdLabel;
        private set => SetProperty(ref _depotIdLabel, value);
    }

    public string ManifestIdLabel
    {
        get => _manifestIdLabel;
        private set => SetProperty(ref _manifestIdLabel, value);
    }

    public string OutputDirectoryLabel
    {
        get => _outputDirectoryLabel;
        private set => SetProperty(ref _outputDirectoryLabel, value);
    }

    public string ExecutedAtLabel
    {
        get => _executedAtLabel;
        private set => SetProperty(ref _executedAtLabel, value);
    }

    public string ExitCodeLabel
    {
        get => _exitCodeLabel;
        private set => SetProperty(ref _exitCodeLabel, value);
    }

    public ObservableCollection<HistoryItemViewModel> Items { get; }

    /// <summary>
    /// HasItems and IsEmpty are computed from Items and have no setter, so the view learns of their
    /// new values only when InitializeAsync raises change notifications for them.
    /// </summary>
    public bool HasItems => Items.Count > 0;

    public bool IsEmpty => Items.Count == 0;

    public IAsyncRelayCommand InitializeAsyncCommand { get; }

    public RelayCommand HomeCommand { get; }

    public IAsyncRelayCommand RefreshCommand { get; }

    public async Task InitializeAsync()
    {
        // Items is not touched until loading, sorting and row creation have finished, so if
        // LoadAsync or a row constructor throws, the previous list stays as it was.
        var items = await _historyService.LoadAsync();

        // Sorts by finish time and falls back to start time for records that have none. For
        // example, a job started at 10:00 and finished at 10:05 is listed above one started at
        // 10:03 that never finished. ToArray builds every row before the list is cleared.
        var sortedItems = items
            .OrderByDescending(item => item.FinishedAt ?? item.ExecutedAt)
            .Select(CreateItemViewModel)
            .ToArray();

        Items.Clear();

        foreach (var item in sortedItems)
        {
            Items.Add(item);
        }

        OnPropertyChanged(nameof(HasItems));
        OnPropertyChanged(nameof(IsEmpty));
    }

    public override void RefreshTexts()
    {
        Title = T("History.Title");
        Description = T("History.Description");
        EmptyMessage = T("History.Empty");
        HomeText = T("History.Home");
        RefreshText = T("History.Refresh");

        AppIdLabel = T("History.AppId");
        DepotIdLabel = T("History.DepotId");
        ManifestIdLabel = T("History.ManifestId");
        OutputDirectoryLabel = T("History.OutputDirectory");
        ExecutedAtLabel = T("History.ExecutedAt");
        ExitCodeLabel = T("History.ExitCode");

        // CreateItemViewModel reads these fields for rows built later, and the loop below
        // reapplies them to rows already shown, so a language change reaches both.
        _statusSucceededText = T("History.Status.Succeeded");
        _statusFailedText = T("History.Status.Failed");
        _statusCancelledText = T("History.Status.Cancelled");

        foreach (var item in Items)
        {
            item.RefreshTexts(_statusSucceededText, _statusFailedText, _statusCancelledText);
        }
    }

    private HistoryItemViewModel CreateItemViewModel(DownloadHistoryItem item)
    {
        var viewModel = new HistoryItemViewModel(item, _outputDirectoryResolver);
        viewModel.RefreshTexts(_statusSucceededText, _statusFailedText, _statusCancelledText);
        return viewModel;
    }

    /// <summary>
    /// One history row. Most values are copied and formatted once in the constructor, so they do
    /// not follow later changes; only Status reads the stored record on each access, and StatusText
    /// changes only through RefreshTexts.
    /// </summary>
    public sealed class HistoryItemViewModel
    {
        private readonly DownloadHistoryItem _item;

        public HistoryItemViewModel(
            DownloadHistoryItem item,
            IOutputDirectoryResolver outputDirectoryResolver)
        {
            _item = item;
            JobId = item.JobId;
            AppId = item.Request.AppId;
            DepotId = item.Request.DepotId;
            ManifestId = item.Request.ManifestId;
            // The displayed directory is what the resolver derives from the stored request.
            OutputDirectory = outputDirectoryResolver.ResolveOutputDirectory(item.Request);
            // A record with no exit code shows a dash.
            ExitCodeText = item.ExitCode?.ToString() ?? "-";
            ErrorSummary = item.ErrorSummary;
            ErrorHintText = item.ErrorHintText;
            // Uses the same finish-then-start fallback as the list ordering, converted to local
            // time and shown as year-month-day and 24-hour hours:minutes:seconds.
            ExecutedAtText = (item.FinishedAt ?? item.ExecutedAt).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string JobId { get; }

        public string AppId { get; }

        public string DepotId { get; }

        public string ManifestId { get; }

        public string OutputDirectory { get; }

        public string ExitCodeText { get; }

        public string ErrorSummary { get; }

        public string? ErrorHintText { get; }

        public string ExecutedAtText { get; }

        public DownloadJobStatus Status => _item.Status;

        public string StatusText { get; private set; } = string.Empty;

        /// <summary>
        /// Prefers the hint over the error summary; a hint that is null, empty or only whitespace
        /// falls back to ErrorSummary.
        /// </summary>
        public string SummaryText => string.IsNullOrWhiteSpace(ErrorHintText)
            ? ErrorSummary
            : ErrorHintText;

        public void RefreshTexts(
            string succeededText,
            string failedText,
            string cancelledText)
        {
            // Only Succeeded and Cancelled get their own words; every other status value, not just
            // Failed, shows the failed text.
            StatusText = _item.Status switch
            {
                DownloadJobStatus.Succeeded => succeededText,
                DownloadJobStatus.Cancelled => cancelledText,
                _ => failedText
            };
        }
    }
}
