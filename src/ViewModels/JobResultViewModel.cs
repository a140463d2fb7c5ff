/*
 * Shows the outcome of a finished download job as localized text the view can bind to. The
 * constructor copies the request identifiers, the resolved output directory, the exit code and the
 * error summary into fixed properties. It then wires the three commands and calls RefreshTexts.
 * RefreshTexts fills the static labels and caches the per-status title and status strings, then
 * ApplyStatusTexts picks the set that matches the job status. Any status other than Succeeded or
 * Cancelled goes to the failure branch, which asks the error hint service for hint keys and builds
 * the headline and next steps from the first key. Calling RefreshTexts again re-translates every
 * text, the status-specific ones included.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using DepotDownloaderGuiHelper.Infrastructure;
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.ViewModels;

public sealed class JobResultViewModel : ViewModelBase
{
    /// <summary>
    /// The job is kept so every text refresh can re-read its Status, ExitCode and summary, and so
    /// CanOpenDetailedGuide can read its status.
    /// </summary>
    private readonly DownloadJob _job;
    private readonly INavigationService _navigationService;
    private readonly IExternalLinkService _externalLinkService;
    private readonly IErrorHintService _errorHintService;

    public JobResultViewModel(
        ILocalizationService localizationService,
        INavigationService navigationService,
        IOutputDirectoryResolver outputDirectoryResolver,
        IExternalLinkService externalLinkService,
        IErrorHintService errorHintService,
        DownloadJob job)
        : base(localizationService)
    {
        _job = job;
        _navigationService = navigationService;
        _externalLinkService = externalLinkService;
        _errorHintService = errorHintService;
        // These values are read from the request once and never reassigned, so they are get-only
        // properties and raise no change notification.
        AppId = job.Request.AppId;
        DepotId = job.Request.DepotId;
        ManifestId = job.Request.ManifestId;
        OutputDirectory = outputDirectoryResolver.ResolveOutputDirectory(job.Request);
        // A job with no exit code shows "-". An exit code of 1 shows "1".
        ExitCodeText = job.ExitCode?.ToString() ?? "-";
        // A null summary is stored as empty, so HasTechnicalDetails is false and the hint service
        // is given an empty string rather than null.
        ErrorSummary = job.ErrorSummary ?? string.Empty;
        HomeCommand = new RelayCommand(() => _navigationService.NavigateToHome());
        RetryCommand = new RelayCommand(() => _navigationService.NavigateToManifestDownload());
        OpenDetailedGuideCommand = new RelayCommand(() => _externalLinkService.OpenUrl(AppLinks.BlogGuideUrl));
        // Must come after ErrorSummary is assigned, because the failure branch passes ErrorSummary
        // to the hint service.
        RefreshTexts();
    }

    private string _title = string.Empty;
    private string _resultTitle = string.Empty;
    private string _statusText = string.Empty;
    private string _appIdLabel = string.Empty;
    private string _depotIdLabel = string.Empty;
    private string _manifestIdLabel = string.Empty;
    private string _outputDirectoryLabel = string.Empty;
    private string _exitCodeLabel = string.Empty;
    private string _primaryMessageTitle = string.Empty;
    private string _nextStepsTitle = string.Empty;
    private string _technicalDetailsTitle = string.Empty;
    private string _errorHintTitle = string.Empty;
    private string _homeText = string.Empty;
    private string _retryText = string.Empty;
    private string _openDetailedGuideText = string.Empty;
    private string _blogGuideNote = string.Empty;
    /// <summary>
    /// The per-status strings are cached in plain fields with no notification. Only ResultTitle and
    /// StatusText, which are picked from them in ApplyStatusTexts, are bound.
    /// </summary>
    private string _succeededTitleText = string.Empty;
    private string _failedTitleText = string.Empty;
    private string _cancelledTitleText = string.Empty;
    private string _succeededStatusText = string.Empty;
    private string _failedStatusText = string.Empty;
    private string _cancelledStatusText = string.Empty;
    private string _primaryMessage = string.Empty;
    private string _nextStepsText = string.Empty;
    private string _errorHintText = string.Empty;

    public string Title { get => _title; private set => SetProperty(ref _title, value); }
    public string ResultTitle { get => _resultTitle; private set => SetProperty(ref _resultTitle, value); }
    public string StatusText { get => _statusText; private set => SetProperty(ref _statusText, value); }
    public string AppIdLabel { get => _appIdLabel; private set => SetProperty(ref _appIdLabel, value); }
    public string DepotIdLabel { get => _depotIdLabel; private set => SetProperty(ref _depotIdLabel, value); }
    public string ManifestIdLabel { get => _manifestIdLabel; private set => SetProperty(ref _manifestIdLabel, value); }
    public string OutputDirectoryLabel { get => _outputDirectoryLabel; private set => SetProperty(ref _outputDirectoryLabel, value); }
    public string ExitCodeLabel { get => _exitCodeLabel; private set => SetProperty(ref _exitCodeLabel, value); }
    public string PrimaryMessageTitle { get => _primaryMessageTitle; private set => SetProperty(ref _primaryMessageTitle, value); }
    public string NextStepsTitle { get => _nextStepsTitle; private set => SetProperty(ref _nextStepsTitle, value); }
    public string TechnicalDetailsTitle { get => _technicalDetailsTitle; private set => SetProperty(ref _technicalDetailsTitle, value); }
    public string ErrorHintTitle { get => _errorHintTitle; private set => SetProperty(ref _errorHintTitle, value); }
    public string HomeText { get => _homeText; private set => SetProperty(ref _homeText, value); }
    public string RetryText { get => _retryText; private set => SetProperty(ref _retryText, value); }
    public string OpenDetailedGuideText { get => _openDetailedGuideText; private set => SetProperty(ref _openDetailedGuideText, value); }
    public string BlogGuideNote { get => _blogGuideNote; private set => SetProperty(ref _blogGuideNote, value); }

    public string AppId { get; }
    public string DepotId { get; }
    public string ManifestId { get; }
    public string OutputDirectory { get; }
    public string ExitCodeText { get; }
    public string ErrorSummary { get; }
    public string PrimaryMessage
    {
        get => _primaryMessage;
        private set
        {
            // SetProperty returns true only when the value actually changed, so the matching Has
            // flag is re-raised only then. The next steps and error hint setters below use the
            // same pattern.
            if (SetProperty(ref _primaryMessage, value))
            {
                OnPropertyChanged(nameof(HasPrimaryMessage));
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
    /// <summary>
    /// These flags are computed on every read. Three of them are notified from the setters above.
    /// HasTechnicalDetails depends on ErrorSummary, which is fixed once construction ends.
    /// </summary>
    public bool HasPrimaryMessage => !string.IsNullOrWhiteSpace(PrimaryMessage);
    public bool HasNextStepsText => !string.IsNullOrWhiteSpace(NextStepsText);
    public bool HasTechnicalDetails => !string.IsNullOrWhiteSpace(ErrorSummary);
    public bool HasErrorHintText => !string.IsNullOrWhiteSpace(ErrorHintText);
    /// <summary>
    /// Only a succeeded job enables the guide link. No change notification is ever raised for this
    /// flag.
    /// </summary>
    public bool CanOpenDetailedGuide => _job.Status == DownloadJobStatus.Succeeded;

    public RelayCommand HomeCommand { get; }
    public RelayCommand RetryCommand { get; }
    public RelayCommand OpenDetailedGuideCommand { get; }

    public override void RefreshTexts()
    {
        Title = T("JobResult.Title");
        AppIdLabel = T("JobResult.AppId");
        DepotIdLabel = T("JobResult.DepotId");
        ManifestIdLabel = T("JobResult.ManifestId");
        OutputDirectoryLabel = T("JobResult.OutputDirectory");
        ExitCodeLabel = T("JobResult.ExitCode");
        PrimaryMessageTitle = T("JobResult.PrimaryMessage");
        NextStepsTitle = T("JobResult.NextSteps");
        TechnicalDetailsTitle = T("JobResult.TechnicalDetails");
        ErrorHintTitle = T("JobResult.ErrorHint");
        HomeText = T("JobResult.Home");
        RetryText = T("JobResult.Retry");
        OpenDetailedGuideText = T("JobResult.OpenDetailedGuide");
        BlogGuideNote = T("JobResult.BlogGuideNote");
        // These cached strings must be refreshed before ApplyStatusTexts runs, because it copies
        // from them.
        _succeededTitleText = T("JobResult.ResultTitle.Succeeded");
        _failedTitleText = T("JobResult.ResultTitle.Failed");
        _cancelledTitleText = T("JobResult.ResultTitle.Cancelled");
        _succeededStatusText = T("JobResult.Status.Succeeded");
        _failedStatusText = T("JobResult.Status.Failed");
        _cancelledStatusText = T("JobResult.Status.Cancelled");
        ApplyStatusTexts();
    }

    private void ApplyStatusTexts()
    {
        // Succeeded and Cancelled clear ErrorHintText, so a hint set by an earlier refresh cannot
        // remain. Every other status value is treated as a failure.
        switch (_job.Status)
        {
            case DownloadJobStatus.Succeeded:
                ResultTitle = _succeededTitleText;
                StatusText = _succeededStatusText;
                PrimaryMessage = T("JobResult.PrimaryMessage.Succeeded");
                NextStepsText = T("JobResult.NextSteps.Succeeded");
                ErrorHintText = string.Empty;
                return;
            case DownloadJobStatus.Cancelled:
                ResultTitle = _cancelledTitleText;
                StatusText = _cancelledStatusText;
                PrimaryMessage = T("JobResult.PrimaryMessage.Cancelled");
                NextStepsText = T("JobResult.NextSteps.Cancelled");
                ErrorHintText = string.Empty;
                return;
            default:
                ResultTitle = _failedTitleText;
                StatusText = _failedStatusText;
                ApplyFailureTexts();
                return;
        }
    }

    private void ApplyFailureTexts()
    {
        // The returned keys may be empty, for example when the service recognizes nothing in the
        // exit code or summary. The same sequence is read twice below, once for the joined text
        // and once for the first key.
        var hintKeys = _errorHintService.GetHintKeys(_job.ExitCode, ErrorSummary);
        // Each key is translated and the results are joined one per line, so two keys give two
        // lines. With no keys the result is an empty string and HasErrorHintText becomes false.
        ErrorHintText = string.Join(Environment.NewLine, hintKeys.Select(T));
        var primaryHintKey = hintKeys.FirstOrDefault();
        // When a hint key exists, the first one becomes the headline message itself. With no keys,
        // the generic failure message is used instead.
        PrimaryMessage = primaryHintKey is null ? T("JobResult.PrimaryMessage.Failed") : T(primaryHintKey);
        // Only the five listed first keys map to specific guidance. Any other key, or no key at
        // all (null), falls through to the generic text. For example, a first key of
        // "ErrorHint.NetworkIssue" gives "JobResult.NextSteps.NetworkIssue".
        NextStepsText = primaryHintKey switch
        {
            "ErrorHint.DepotDownloaderNotFound" => T("JobResult.NextSteps.DepotDownloaderNotFound"),
            "ErrorHint.RuntimeMissing" => T("JobResult.NextSteps.RuntimeMissing"),
            "ErrorHint.LoginRequired" => T("JobResult.NextSteps.LoginRequired"),
            "ErrorHint.ManifestUnavailable" => T("JobResult.NextSteps.ManifestUnavailable"),
            "ErrorHint.NetworkIssue" => T("JobResult.NextSteps.NetworkIssue"),
            _ => T("JobResult.NextSteps.Generic")
        };
    }
}
