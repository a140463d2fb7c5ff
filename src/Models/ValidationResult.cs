/*
 * Collects validation errors. The result is valid exactly when the list is empty.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class ValidationResult
{
    public IReadOnlyList<ValidationError> Errors { get; init; } = Array.Empty<ValidationError>();

    public bool IsValid => Errors.Count == 0;
}
