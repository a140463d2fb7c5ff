/*
 * Checks a download request field by field and collects every problem as a ValidationError holding
 * a field name and a message key, rather than stopping at the first failure. AppId, DepotId and
 * ManifestId must be non-blank whole numbers of at least 1 that fit a ulong. The output directory
 * must be given and writable according to the file system service, and MaxDownloads must lie from
 * 1 to 32. An empty error list means no check failed.
 */
using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

public sealed class InputValidationService : IInputValidationService
{
    private readonly IFileSystemService _fileSystemService;
    
    public InputValidationService(IFileSystemService fileSystemService)
    {
        _fileSystemService = fileSystemService;
    }
    
    public ValidationResult ValidateDownloadRequest(DownloadRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);

        var errors = new List<ValidationError>();

        ValidateRequiredPositiveInteger(
            errors,
            request.AppId,
            nameof(request.AppId),
            "Validation.AppId.Required",
            "Validation.AppId.NumericOnly");
        
        ValidateRequiredPositiveInteger(
            errors,
            request.DepotId,
            nameof(request.DepotId),
            "Validation.DepotId.Required",
            "Validation.DepotId.NumericOnly");
        
        ValidateRequiredPositiveInteger(
            errors,
            request.ManifestId,
            nameof(request.ManifestId),
            "Validation.ManifestId.Required",
            "Validation.ManifestId.NumericOnly");

        // The writability check only runs when a path was given, so a blank path yields a single
        // Required error rather than also NotWritable.
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            AddError(errors, nameof(request.OutputDirectory), "Validation.OutputDirectory.Required");
        }
        else if (!_fileSystemService.CanWriteToDirectory(request.OutputDirectory))
        {
            AddError(errors, nameof(request.OutputDirectory), "Validation.OutputDirectory.NotWritable");
        }

        // A username is only required for Steam login without QR login; QR login makes it
        // optional.
        if (request.UseSteamLogin &&
            !request.UseQrLogin &&
            string.IsNullOrWhiteSpace(request.Username))
        {
            AddError(errors, nameof(request.Username), "Validation.Username.Required");
        }
        
        if (request.MaxDownloads is < 1 or > 32)
        {
            AddError(errors, nameof(request.MaxDownloads), "Validation.MaxDownloads.Range");
        }

        return new ValidationResult
        {
            Errors = errors
        };
    }
    
    private static void ValidateRequiredPositiveInteger(
        ICollection<ValidationError> errors,
        string? value,
        string fieldName,
        string requiredMessageKey,
        string numericOnlyMessageKey)
    {
        // The early return keeps a blank field from also getting the NumericOnly error, so each
        // field gets at most one error here.
        if (string.IsNullOrWhiteSpace(value))
        {
            AddError(errors, fieldName, requiredMessageKey);
            return;
        }

        // "0" parses but fails the minimum of 1, while "12a" or a value above ulong.MaxValue fails
        // parsing; both cases report the NumericOnly key.
        if (!ulong.TryParse(value, out var numericValue) || numericValue < 1)
        {
            AddError(errors, fieldName, numericOnlyMessageKey);
        }
    }
    
    private static void AddError(ICollection<ValidationError> errors, string fieldName, string messageKey)
    {
        errors.Add(new ValidationError
        {
            FieldName = fieldName,
            MessageKey = messageKey
        });
    }
}
