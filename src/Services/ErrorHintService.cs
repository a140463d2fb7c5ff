using System.Text.RegularExpressions;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

/// <summary>
/// Finds the signs of known failures in the tool's output. Keys come back in priority order, so
/// the first one is the likeliest cause.
/// </summary>
public sealed class ErrorHintService : IErrorHintService
{
    /// <summary>
    /// The exit code the .NET host returns when the framework the tool needs is missing.
    /// </summary>
    private const int FrameworkMissingExitCode = unchecked((int)0x80008096);

    private static readonly (string Key, Regex Signs)[] Rules =
    [
        ("ErrorHint.DepotDownloaderNotFound", CreateRegex(
            @"error occurred trying to start process|cannot find the file specified|is not recognized as an internal or external command")),
        ("ErrorHint.RuntimeMissing", CreateRegex(
            @"you must install or update \.net|install the \.net|framework '?microsoft\.netcore\.app'?.*was not found|no frameworks were found|hostfxr")),
        ("ErrorHint.LoginRequired", CreateRegex(
            @"not available from this account|invalid ?password|login (failed|denied)|failed to log ?in|logon denied|access denied|requires? (a )?(steam )?login")),
        ("ErrorHint.ManifestUnavailable", CreateRegex(
            @"manifest\b[^\r\n]*\b(not (be )?(found|available)|unavailable)|(unable to|failed to|error) download(ing)? (depot )?manifest|manifest request code")),
        ("ErrorHint.NetworkIssue", CreateRegex(
            @"timed? ?out|unable to connect|could not connect|connection (refused|reset|lost|failed)|network is unreachable|no such host|name resolution|socketexception"))
    ];

    public IReadOnlyList<string> GetHintKeys(int? exitCode, string logText)
    {
        var text = logText ?? string.Empty;
        return Rules
            .Where(rule => rule.Signs.IsMatch(text)
                || (exitCode == FrameworkMissingExitCode && rule.Key == "ErrorHint.RuntimeMissing"))
            .Select(rule => rule.Key)
            .ToArray();
    }

    private static Regex CreateRegex(string pattern)
    {
        return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }
}
