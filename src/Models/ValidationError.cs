/*
 * One failed field check, holding the field name and a message key.
 */
namespace DepotDownloaderGuiHelper.Models;

public sealed class ValidationError
{
    public string FieldName { get; init; } = "";

    public string MessageKey { get; init; } = "";
}
