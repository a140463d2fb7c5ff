/*
 * Runs one depot download for a single request and reflects its progress and outcome for the view.
 * InitializeAsync starts StartCoreAsync. That method resolves the effective request, creates the
 * output directory, builds a command preview, then passes a DownloadJob and the preview to the
 * download runner. Log lines come back through InlineProgress into LogLines, a formatted LogText
 * and a coarse progress stage read from message text. Status text comes from the job status, that
 * stage and a cancelling flag, while Cancel and Continue enablement come from IsRunning, the
 * cancelling flag and a completion flag. On failure, hint keys from the error hint service fill
 * the error fields, the attempt is written to history once, and Continue then navigates to the
 * result view with the job.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

/// <summary>
/// Bound to one DownloadRequest for its whole life; because the start task is cached and never
/// reset, another download needs a new instance.
/// </summary>
public sealed class JobProgressViewModel : ViewModelBase
{
    /// <summary>
    /// The request as passed in; the effective request with the resolved output directory is
    /// derived from it in the constructor and again when the job starts.
    /// </summary>
    private readonly DownloadRequest _request;
    private readonly INavigationService _navigationService;
    private readonly IDepotCommandBuilder _depotCommandBuilder;
    private readonly IOutputDirectoryResolver _outputDirectoryResolver;
    private readonly IFileSystemService _fileSystemService;
    private readonly IDepotDownloadRunner _depotDownloadRunner;
    private readonly IErrorHintService _errorHintService;
    private readonly IHistoryService _historyService;
    /// <summary>
    /// Guards only the check-and-assign of _startTask, so concurrent InitializeAsync calls share
    /// one StartCoreAsync run.
    /// </summary>
    private readonly object _startLock = new();

    /// <summary>
    /// Created at the top of StartCoreAsync; its token goes to the runner and ExecuteCancel signals
    /// it, and until it exists ExecuteCancel does nothing.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _startTask;
    /// <summary>
    /// Null until StartCoreAsync builds it; after the run it is replaced by the instance the runner
    /// returns.
    /// </summary>
    private DownloadJob? _job;
    private bool _isRunning;
    private bool _canCancel;
    private bool _canCloseOrContinue;
    /// <summary>
    /// Set by ExecuteCancel; it overrides the status text and keeps Cancel disabled until the
    /// finally block of StartCoreAsync clears it.
    /// </summary>
    private bool _isCancelling;
    /// <summary>
    /// Set only once an attempt has ended, by either the setup-failure path or the finally block;
    /// together with !IsRunning it enables Continue.
    /// </summary>
    private bool _hasCompleted;
    private bool _historySaved;
    /// <summary>
    /// Coarse stage inferred from log text; it only affects StatusText while the job status is
    /// Running.
    /// </summary>
    private ProgressStage _progressStage = ProgressStage.Waiting;
    private string _title = string.Empty;
    private string _statusText = string.Empty;
    /// <summary>
    /// These cached status strings are refilled by RefreshTexts, so UpdateStatusText can pick the
    /// current language without calling T each time.
    /// </summary>
    private string _runningText = string.Empty;
    private string _succeededText = string.Empty;
    private string _failedText = string.Empty;
    private string _cancelledText = string.Empty;
    private string _cancellingText = string.Empty;
    private string _waitingText = string.Empty;
    private string _connectingToSteamText = string.Empty;
    private string _waitingForQrText = string.Empty;
    private string _preparingDownloadText = string.Empty;
    private string _downloadingText = string.Empty;
    private string _commandPreviewLabel = string.Empty;
    private string _errorSummaryTitle = string.Empty;
    private string _errorHintTitle = string.Empty;
    private string _nextStepsTitle = string.Empty;
    private string _technicalDetailsTitle = string.Empty;
    private string _cancelText = string.Empty;
    private string _continueText = string.Empty;
    private string _appIdLabel = string.Empty;
    private string _depotIdLabel = string.Empty;
    private string _manifestIdLabel = string.Empty;
    private string _outputDirectoryLabel = string.Empty;
    private string _statusLabel = string.Empty;
    private string _logTitle = string.Empty;
    private string _isRunningLabel = string.Empty;
    private string _commandPreviewText = string.Empty;
    private string _logText = string.Empty;
    private string _errorSummary = string.Empty;
    private string _errorHintText = string.Empty;
    private string _primaryErrorText = string.Empty;
    private string _nextStepsText = string.Empty;

    public JobProgressViewModel(
        ILocalizationService localizationService,
        INavigationService navigationService,
        IDepotCommandBuilder depotCommandBuilder,
        IOutputDirectoryResolver outputDirectoryResolver,
        IFileSystemService fileSystemService,
        IDepotDownloadRunner depotDownloadRunner,
        IErrorHintService errorHintService,
        IHistoryService historyService,
        DownloadRequest request)
        : base(localizationService)
    {
        _request = request;
        _navigationService = navigationService;
        _depotCommandBuilder = depotCommandBuilder;
        _outputDirectoryResolver = outputDirectoryResolver;
        _fileSystemService = fileSystemService;
        _depotDownloadRunner = depotDownloadRunner;
        _errorHintService = errorHintService;
        _historyService = historyService;

        // The displayed OutputDirectory comes from the resolved request rather than the raw one,
        // so it shows the directory the resolver chooses.
        var effectiveRequest = _outputDirectoryResolver.CreateEffectiveRequest(request);

        AppId = request.AppId;
        DepotId = request.DepotId;
        ManifestId = request.ManifestId;
        OutputDirectory = effectiveRequest.OutputDirectory;
        LogLines = new ObservableCollection<ProcessLogLine>();

        InitializeAsyncCommand = new AsyncRelayCommand(InitializeAsync);
        CancelCommand = new RelayCommand(ExecuteCancel);
        ContinueCommand = new RelayCommand(ExecuteContinue);

        // RefreshTexts fills the cached status strings before UpdateStatusText reads them;
        // UpdateActionStates then leaves both actions disabled because nothing is running or
        // completed yet.
        RefreshTexts();
        UpdateStatusText();
        UpdateActionStates();
    }

    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public string StatusText
    {
        get => _statusText;
        private set => SetProperty(ref _statusText, value);
    }

    public bool IsRunning
    {
        get => _isRunning;
        private set => SetProperty(ref _isRunning, value);
    }

    public bool CanCancel
    {
        get => _canCancel;
        private set => SetProperty(ref _canCancel, value);
    }

    public bool CanCloseOrContinue
    {
        get => _canCloseOrContinue;
        private set => SetProperty(ref _canCloseOrContinue, value);
    }

    public string AppId { get; }

    public string DepotId { get; }

    public string ManifestId { get; }

    public string OutputDirectory { get; }

    public ObservableCollection<ProcessLogLine> LogLines { get; }

    public string ErrorSummary
    {
        get => _errorSummary;
        private set
        {
            // SetProperty returns true only when the value actually changed, so the derived Has
            // flag is raised just in that case; the three setters below follow the same pattern.
            if (SetProperty(ref _errorSummary, value))
            {
                OnPropertyChanged(nameof(HasErrorSummary));
            }
        }
    }

    public string ErrorHintText
    {
        get => _errorHintText;
        private set
        {
            if (SetProperty(ref _errorHintText, value))
            {
                OnPropertyChanged(nameof(HasErrorHintText));
            }
        }
    }

    public string PrimaryErrorText
    {
        get => _primaryErrorText;
        private set
        {
            if (SetProperty(ref _primaryErrorText, value))
            {
                OnPropertyChanged(nameof(HasPrimaryErrorText));
            }
        }
    }

    public string NextStepsText
    {
        get => _nextStepsText;
        private set
        {
            if (SetProperty(ref _nextStepsText, value))
            {
                OnPropertyChanged(nameof(HasNextStepsText));
            }
        }
    }

    public string CommandPreviewText
    {
        get => _commandPreviewText;
        private set => SetProperty(ref _commandPreviewText, value);
    }

    public string LogText
    {
        get => _logText;
        private set => SetProperty(ref _logText, value);
    }

    public string CommandPreviewLabel
    {
        get => _commandPreviewLabel;
        private set => SetProperty(ref _commandPreviewLabel, value);
    }

    public string ErrorSummaryTitle
    {
        get => _errorSummaryTitle;
        private set => SetProperty(ref _errorSummaryTitle, value);
    }

    public string ErrorHintTitle
    {
        get => _errorHintTitle;
        private set => SetProperty(ref _errorHintTitle, value);
    }

    public string CancelText
    {
        get => _cancelText;
        private set => SetProperty(ref _cancelText, value);
    }

    public string ContinueText
    {
        get => _continueText;
        private set => SetProperty(ref _continueText, value);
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

    public string StatusLabel
    {
        get => _statusLabel;
        private set => SetProperty(ref _statusLabel, value);
    }

    public string LogTitle
    {
        get => _logTitle;
        private set => SetProperty(ref _logTitle, value);
    }

    public string IsRunningLabel
    {
        get => _isRunningLabel;
        private set => SetProperty(ref _isRunningLabel, value);
    }

    public string NextStepsTitle
    {
        get => _nextStepsTitle;
        private set => SetProperty(ref _nextStepsTitle, value);
    }

    public string TechnicalDetailsTitle
    {
        get => _technicalDetailsTitle;
        private set => SetProperty(ref _technicalDetailsTitle, value);
    }

    /// <summary>
    /// Whitespace-only text counts as absent, so the view can hide a section even when its string
    /// is not empty.
    /// </summary>
    public bool HasErrorSummary => !string.IsNullOrWhiteSpace(ErrorSummary);

    public bool HasErrorHintText => !string.IsNullOrWhiteSpace(ErrorHintText);

    public bool HasPrimaryErrorText => !string.IsNullOrWhiteSpace(PrimaryErrorText);

    public bool HasNextStepsText => !string.IsNullOrWhiteSpace(NextStepsText);

    public IAsyncRelayCommand InitializeAsyncCommand { get; }

    public RelayCommand CancelCommand { get; }

    public RelayCommand ContinueCommand { get; }

    /// <summary>
    /// The first call starts StartCoreAsync and caches its task under the lock; later calls,
    /// including those through InitializeAsyncCommand, return that same task, so the job never runs
    /// twice.
    /// </summary>
    public Task InitializeAsync()
    {
        lock (_startLock)
        {
            _startTask ??= StartCoreAsync();
            return _startTask;
        }
    }

    /// <summary>
    /// Re-reads every label through T and ends with UpdateStatusText, so the visible status
    /// switches to the new strings immediately instead of waiting for the next state change.
    /// </summary>
    public override void RefreshTexts()
    {
        Title = T("JobProgress.Title");
        CommandPreviewLabel = T("JobProgress.CommandPreview");
        ErrorSummaryTitle = T("JobProgress.ErrorSummary");
        ErrorHintTitle = T("JobProgress.ErrorHint");
        NextStepsTitle = T("JobProgress.NextSteps");
        TechnicalDetailsTitle = T("JobProgress.TechnicalDetails");
        CancelText = T("JobProgress.Cancel");
        ContinueText = T("JobProgress.Continue");
        AppIdLabel = T("JobProgress.AppId");
        DepotIdLabel = T("JobProgress.DepotId");
        ManifestIdLabel = T("JobProgress.ManifestId");
        OutputDirectoryLabel = T("JobProgress.OutputDirectory");
        StatusLabel = T("JobProgress.Status");
        LogTitle = T("JobProgress.LogTitle");
        IsRunningLabel = T("JobProgress.IsRunning");
        _runningText = T("JobProgress.Status.Running");
        _succeededText = T("JobProgress.Status.Succeeded");
        _failedText = T("JobProgress.Status.Failed");
        _cancelledText = T("JobProgress.Status.Cancelled");
        _cancellingText = T("JobProgress.Status.Cancelling");
        _waitingText = T("JobProgress.Status.Waiting");
        _connectingToSteamText = T("JobProgress.Status.ConnectingToSteam");
        _waitingForQrText = T("JobProgress.Status.WaitingForQr");
        _preparingDownloadText = T("JobProgress.Status.PreparingDownload");
        _downloadingText = T("JobProgress.Status.Downloading");
        UpdateStatusText();
    }

    private async Task StartCoreAsync()
    {
        // Resets all per-run state so the view starts from a clean, empty waiting state.
        _cancellationTokenSource = new CancellationTokenSource();
        _hasCompleted = false;
        _historySaved = false;
        PrimaryErrorText = string.Empty;
        NextStepsText = string.Empty;
        ErrorSummary = string.Empty;
        ErrorHintText = string.Empty;
        LogLines.Clear();
        LogText = string.Empty;
        _progressStage = ProgressStage.Waiting;

        CommandPreview preview;

        try
        {
            // Resolves the request, creates the output directory and builds the command against
            // the bundled DepotDownloader path; an exception in any of these means the runner is
            // never called.
            var effectiveRequest = _outputDirectoryResolver.CreateEffectiveRequest(_request);
            _fileSystemService.CreateDirectory(effectiveRequest.OutputDirectory);
            preview = _depotCommandBuilder.Build(effectiveRequest, AppPaths.BundledDepotDownloaderPath);
            CommandPreviewText = preview.DisplayText;
        }
        catch (Exception exception)
        {
            // Setup failed: a Failed job is created from the exception message so that history and
            // the result view still get a record. Empty log text is passed because nothing has run
            // yet.
            _job = new DownloadJob
            {
                JobId = $"job-{Guid.NewGuid():N}",
                Request = _request,
                Status = DownloadJobStatus.Failed,
                CreatedAt = DateTimeOffset.Now,
                ErrorSummary = exception.Message
            };
            _hasCompleted = true;
            SetFailureState(exception.Message, string.Empty);
            // History is saved before UpdateActionStates, so Continue stays disabled until the
            // save attempt has finished.
            await SaveHistoryOnceAsync();
            UpdateActionStates();
            return;
        }

        // The Running job is created only after setup succeeds; CreatedAt is recorded here, while
        // StartedAt is left to the runner, and history falls back to CreatedAt when StartedAt is
        // missing.
        _job = new DownloadJob
        {
            JobId = $"job-{Guid.NewGuid():N}",
            Request = _request,
            Status = DownloadJobStatus.Running,
            CreatedAt = DateTimeOffset.Now
        };

        // The stage is preset to ConnectingToSteam so the status shows a stage text straight away,
        // until log lines move it.
        IsRunning = true;
        _isCancelling = false;
        _progressStage = ProgressStage.ConnectingToSteam;
        UpdateStatusText();
        UpdateActionStates();

        // Routes every log line the runner reports into this view model.
        var progress = new InlineProgress(this);

        try
        {
            // The runner returns the job instance to keep, and its Status picks which branch below
            // clears or fills the error fields.
            _job = await _depotDownloadRunner.RunAsync(_job, preview, progress, _cancellationTokenSource.Token);

            switch (_job.Status)
            {
                case DownloadJobStatus.Succeeded:
                    ErrorSummary = string.Empty;
                    ErrorHintText = string.Empty;
                    PrimaryErrorText = string.Empty;
                    NextStepsText = string.Empty;
                    break;
                case DownloadJobStatus.Cancelled:
                    ErrorSummary = string.Empty;
                    ErrorHintText = string.Empty;
                    PrimaryErrorText = string.Empty;
                    NextStepsText = string.Empty;
                    break;
                case DownloadJobStatus.Failed:
                    // Uses the job's own ErrorSummary, or the generic localized summary when it is
                    // blank, and passes the log collected so far and the exit code so that hints
                    // can be matched.
                    SetFailureState(
                        string.IsNullOrWhiteSpace(_job.ErrorSummary) ? T("JobProgress.FailedSummary") : _job.ErrorSummary,
                        BuildLogTextForHints(),
                        _job.ExitCode);
                    break;
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation that surfaces as an exception rather than a Cancelled result is
            // recorded the same way: the job is marked Cancelled and no error is shown.
            if (_job is not null)
            {
                _job.Status = DownloadJobStatus.Cancelled;
            }

            ErrorSummary = string.Empty;
            ErrorHintText = string.Empty;
            PrimaryErrorText = string.Empty;
            NextStepsText = string.Empty;
        }
        catch (Exception exception)
        {
            // Any other exception counts as a failure; the message is stored on the job so that
            // history records it.
            if (_job is not null)
            {
                _job.Status = DownloadJobStatus.Failed;
                _job.ErrorSummary = exception.Message;
            }

            SetFailureState(exception.Message, BuildLogTextForHints());
        }
        finally
        {
            // History is saved first, so the record includes the status and ErrorHintText set
            // above. Then the running and cancelling flags drop, completion is set, and status and
            // action states are recomputed, which enables Continue.
            await SaveHistoryOnceAsync();
            IsRunning = false;
            _isCancelling = false;
            _hasCompleted = true;
            UpdateStatusText();
            UpdateActionStates();
        }
    }

    /// <summary>
    /// Ignored when nothing is running. It flags cancelling and disables Cancel before signalling
    /// the token, so the status reads as cancelling until the run ends; the final outcome still
    /// comes from the runner's result or an OperationCanceledException.
    /// </summary>
    private void ExecuteCancel()
    {
        if (!IsRunning || _cancellationTokenSource is null)
        {
            return;
        }

        _isCancelling = true;
        CanCancel = false;
        UpdateStatusText();
        _cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Does nothing unless Continue is enabled; if no job exists, a new job in the Created state is
    /// built from the request and passed instead.
    /// </summary>
    private void ExecuteContinue()
    {
        if (!CanCloseOrContinue)
        {
            return;
        }

        _navigationService.NavigateToJobResult(_job ?? new DownloadJob
        {
            JobId = $"job-{Guid.NewGuid():N}",
            Request = _request,
            Status = DownloadJobStatus.Created,
            CreatedAt = DateTimeOffset.Now
        });
    }

    /// <summary>
    /// Example: while running and not cancelling, Cancel is on and Continue off; after a cancel
    /// click both are off; after the finally block Cancel is off and Continue on.
    /// </summary>
    private void UpdateActionStates()
    {
        CanCancel = IsRunning && !_isCancelling;
        CanCloseOrContinue = !IsRunning && _hasCompleted;
    }

    /// <summary>
    /// Cancelling takes priority over the job status; a null job, or a status such as Created,
    /// falls to the waiting text.
    /// </summary>
    private void UpdateStatusText()
    {
        if (_isCancelling)
        {
            StatusText = _cancellingText;
            return;
        }

        StatusText = _job?.Status switch
        {
            DownloadJobStatus.Running => GetRunningStatusText(),
            DownloadJobStatus.Succeeded => _succeededText,
            DownloadJobStatus.Failed => _failedText,
            DownloadJobStatus.Cancelled => _cancelledText,
            _ => _waitingText
        };
    }

    /// <summary>
    /// Rebuilds the whole text from every line on each call; a line logged at 14:05:09 with level
    /// Error and message "x" becomes "[14:05:09] [Error] x".
    /// </summary>
    private void UpdateLogText()
    {
        var builder = new StringBuilder();

        foreach (var line in LogLines)
        {
            builder.Append('[')
                .Append(line.Timestamp.ToString("HH:mm:ss", CultureInfo.CurrentCulture))
                .Append("] [")
                .Append(line.Level)
                .Append("] ")
                .AppendLine(line.Message);
        }

        LogText = builder.ToString();
    }

    /// <summary>
    /// Waiting, and any stage not listed, falls back to the generic running text.
    /// </summary>
    private string GetRunningStatusText()
    {
        return _progressStage switch
        {
            ProgressStage.ConnectingToSteam => _connectingToSteamText,
            ProgressStage.WaitingForQr => _waitingForQrText,
            ProgressStage.PreparingDownload => _preparingDownloadText,
            ProgressStage.Downloading => _downloadingText,
            ProgressStage.Waiting => _runningText,
            _ => _runningText
        };
    }

    /// <summary>
    /// Ignored once the job has reached a final status, and for blank messages. The phrases are
    /// tested in order, and the order matters: "Downloading depot manifest" also contains
    /// "Downloading depot", so the manifest test must come first to map it to PreparingDownload. A
    /// message with none of the phrases keeps the current stage, and a later "Connecting to Steam"
    /// can move the stage back.
    /// </summary>
    private void UpdateProgressStageFromLog(ProcessLogLine logLine)
    {
        if (_job?.Status is DownloadJobStatus.Succeeded or DownloadJobStatus.Failed or DownloadJobStatus.Cancelled)
        {
            return;
        }

        var message = logLine.Message;
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        var nextStage = _progressStage;

        if (message.Contains("Logging in with QR code", StringComparison.OrdinalIgnoreCase) ||
            message.Contains("Use the Steam Mobile App to sign in", StringComparison.OrdinalIgnoreCase))
        {
            nextStage = ProgressStage.WaitingForQr;
        }
        else if (message.Contains("Connecting to Steam", StringComparison.OrdinalIgnoreCase))
        {
            nextStage = ProgressStage.ConnectingToSteam;
        }
        else if (message.Contains("Got AppInfo", StringComparison.OrdinalIgnoreCase) ||
                 message.Contains("Downloading depot manifest", StringComparison.OrdinalIgnoreCase))
        {
            nextStage = ProgressStage.PreparingDownload;
        }
        else if (message.Contains("Downloading depot", StringComparison.OrdinalIgnoreCase) ||
                 message.Contains("Pre-allocating", StringComparison.OrdinalIgnoreCase) ||
                 ContainsPercentage(message))
        {
            nextStage = ProgressStage.Downloading;
        }

        if (nextStage == _progressStage)
        {
            return;
        }

        _progressStage = nextStage;
        // The stage is always stored, but the status text is refreshed only while the job is
        // Running, since other statuses do not show stages.
        if (_job is not null && _job.Status == DownloadJobStatus.Running)
        {
            UpdateStatusText();
        }
    }

    /// <summary>
    /// Looks only at the first '%' and scans left, skipping dots and spaces, until it meets a
    /// digit. For "12.5 %" it skips the space, finds '5' and returns true. "%" at the start returns
    /// false, and "x% 50%" returns false because 'x' stops the scan.
    /// </summary>
    private static bool ContainsPercentage(string message)
    {
        var index = message.IndexOf('%');
        if (index <= 0)
        {
            return false;
        }

        for (var i = index - 1; i >= 0; i--)
        {
            var character = message[i];
            if (char.IsDigit(character))
            {
                return true;
            }

            if (character != '.' && character != ' ')
            {
                break;
            }
        }

        return false;
    }

    /// <summary>
    /// Hint keys are chosen from the exit code and from the summary joined with the log text. Every
    /// key is translated and listed, while the first key alone picks the primary error and the next
    /// steps. With no keys, both fall back to their generic texts. The job is forced to Failed and
    /// the status is refreshed.
    /// </summary>
    private void SetFailureState(string errorSummary, string logText, int? exitCode = null)
    {
        ErrorSummary = errorSummary;

        var hintKeys = _errorHintService.GetHintKeys(exitCode, errorSummary + Environment.NewLine + logText);
        ErrorHintText = string.Join(Environment.NewLine, hintKeys.Select(T));

        var primaryHintKey = hintKeys.FirstOrDefault();
        PrimaryErrorText = primaryHintKey is null ? T("JobProgress.FailedSummary") : T(primaryHintKey);
        NextStepsText = BuildNextStepsText(primaryHintKey);

        if (_job is not null)
        {
            _job.Status = DownloadJobStatus.Failed;
        }

        UpdateStatusText();
    }

    /// <summary>
    /// Prefers the formatted LogText and falls back to the raw messages joined by newlines when it
    /// is blank.
    /// </summary>
    private string BuildLogTextForHints()
    {
        if (!string.IsNullOrWhiteSpace(LogText))
        {
            return LogText;
        }

        return string.Join(Environment.NewLine, LogLines.Select(static line => line.Message));
    }

    /// <summary>
    /// Only these five hint keys have specific next steps; null or any other key gets the generic
    /// text.
    /// </summary>
    private string BuildNextStepsText(string? primaryHintKey)
    {
        return primaryHintKey switch
        {
            "ErrorHint.DepotDownloaderNotFound" => T("JobProgress.NextSteps.DepotDownloaderNotFound"),
            "ErrorHint.RuntimeMissing" => T("JobProgress.NextSteps.RuntimeMissing"),
            "ErrorHint.LoginRequired" => T("JobProgress.NextSteps.LoginRequired"),
            "ErrorHint.ManifestUnavailable" => T("JobProgress.NextSteps.ManifestUnavailable"),
            "ErrorHint.NetworkIssue" => T("JobProgress.NextSteps.NetworkIssue"),
            _ => T("JobProgress.NextSteps.Generic")
        };
    }

    /// <summary>
    /// The flag is set before the await, so a second call made during the save returns at once. A
    /// failed save is not retried; it is added as an Error log line, which then also shows in
    /// LogText. The record takes ErrorHintText and CommandPreviewText as they stand at this moment.
    /// </summary>
    private async Task SaveHistoryOnceAsync()
    {
        if (_historySaved || _job is null)
        {
            return;
        }

        _historySaved = true;

        try
        {
            await _historyService.AddAsync(new DownloadHistoryItem
            {
                JobId = _job.JobId,
                ExecutedAt = _job.StartedAt ?? _job.CreatedAt,
                FinishedAt = _job.FinishedAt,
                Status = _job.Status,
                Request = _job.Request,
                LogFilePath = _job.LogFilePath,
                ExitCode = _job.ExitCode,
                ErrorSummary = _job.ErrorSummary,
                ErrorHintText = ErrorHintText,
                CommandPreviewText = CommandPreviewText
            });
        }
        catch (Exception exception)
        {
            LogLines.Add(new ProcessLogLine
            {
                Timestamp = DateTimeOffset.Now,
                Level = ProcessLogLevel.Error,
                Message = $"History save failed: {exception.Message}"
            });
            UpdateLogText();
        }
    }

    /// <summary>
    /// Calls straight into the owner on whichever thread invokes Report, with no captured
    /// synchronization context.
    /// </summary>
    private sealed class InlineProgress : IProgress<ProcessLogLine>
    {
        private readonly JobProgressViewModel _owner;

        public InlineProgress(JobProgressViewModel owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The line is added first, then the stage is updated, which may change the status text,
        /// then LogText is rebuilt to include the new line.
        /// </summary>
        public void Report(ProcessLogLine value)
        {
            _owner.LogLines.Add(value);
            _owner.UpdateProgressStageFromLog(value);
            _owner.UpdateLogText();
        }
    }

    /// <summary>
    /// Stages only change the status text while the job is Running; Waiting maps to the generic
    /// running text.
    /// </summary>
    private enum ProgressStage
    {
        Waiting,
        ConnectingToSteam,
        WaitingForQr,
        PreparingDownload,
        Downloading
    }
}
