/*
 * Turns a DownloadRequest and an executable path into a CommandPreview that holds the raw argument
 * list and one display string, without launching anything. Build always emits the -app, -depot,
 * -manifest and -dir pairs, then adds login, validation, remember and max-downloads flags based on
 * the request. BuildDisplayText joins the path and every argument with single spaces, passing each
 * token through QuoteIfNeeded. Only the display text is quoted; the Arguments list keeps the
 * values exactly as given.
 */
using System.Text;

using DepotDownloaderGuiHelper.Models;
using DepotDownloaderGuiHelper.Services.Interfaces;

namespace DepotDownloaderGuiHelper.Services;

/// <summary>
/// DepotDownloader の起動コマンドを表示用プレビューへ変換するサービスです。
/// 実際の起動は行わず、入力内容のプレビュー生成だけを担当します。
/// </summary>
public sealed class DepotCommandBuilder : IDepotCommandBuilder
{
    /// <summary>
    /// DownloadRequest と実行ファイルパスから起動コマンドプレビューを生成します。
    /// </summary>
    /// <param name="request">ダウンロード要求です。null は指定できません。</param>
    /// <param name="executablePath">DepotDownloader 実行ファイルパスです。null は指定できません。</param>
    /// <returns>生成したコマンドプレビューです。</returns>
    public CommandPreview Build(DownloadRequest request, string executablePath)
    {
        // Both checks run before any argument is built, so a null request or path throws
        // ArgumentNullException instead of producing a partial preview.
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(executablePath);

        List<string> arguments =
        [
            "-app",
            request.AppId,
            "-depot",
            request.DepotId,
            "-manifest",
            request.ManifestId,
            "-dir",
            request.OutputDirectory,
        ];

        // QR login takes precedence: with both flags set, only -qr is added and any Username is
        // ignored.
        if (request.UseSteamLogin && request.UseQrLogin)
        {
            arguments.Add("-qr");
        }
        else if (request.UseSteamLogin && !request.UseQrLogin && !string.IsNullOrWhiteSpace(request.Username))
        {
            // Without QR, a blank or whitespace Username adds no -username pair at all.
            arguments.Add("-username");
            arguments.Add(request.Username);
        }

        if (request.ValidateAfterDownload)
        {
            arguments.Add("-validate");
        }

        // This is independent of the QR branch, so it can sit alongside either -qr or -username.
        if (request.UseSteamLogin && request.RememberLoginSession)
        {
            // DepotDownloader では資格情報の保持を有効化する専用フラグとして -remember-password を利用する。
            arguments.Add("-remember-password");
        }

        // 0 は未指定として扱い、DepotDownloader の既定値に任せる。
        if (request.MaxDownloads >= 1)
        {
            // Negative values fail the check above as well, so only 1 or more ever reach the
            // argument list.
            arguments.Add("-max-downloads");
            arguments.Add(request.MaxDownloads.ToString());
        }

        string displayText = BuildDisplayText(executablePath, arguments);

        return new CommandPreview
        {
            ExecutablePath = executablePath,
            Arguments = arguments,
            DisplayText = displayText,
        };
    }

    private static string BuildDisplayText(
        string executablePath,
        IReadOnlyList<string> arguments
    )
    {
        // The capacity is the argument count plus one slot for the executable path, which always
        // comes first.
        List<string> displayTokens = new(arguments.Count + 1)
        {
            QuoteIfNeeded(executablePath),
        };

        displayTokens.AddRange(arguments.Select(QuoteIfNeeded));
        return string.Join(" ", displayTokens);
    }

    private static string QuoteIfNeeded(string value)
    {
        // An empty or null token is shown as two quote characters so it stays visible as a
        // separate argument.
        if (string.IsNullOrEmpty(value))
        {
            return "\"\"";
        }

        // Example: C:\My Games becomes "C:\My Games", and 1234 is returned unchanged.
        bool needsQuote = value.Any(char.IsWhiteSpace) || value.Contains('"');
        if (!needsQuote)
        {
            return value;
        }

        StringBuilder builder = new(value.Length);
        foreach (char character in value)
        {
            // Each double quote becomes a backslash followed by a quote, and every other character
            // is copied as is. For example, a"b is shown as "a\"b".
            builder.Append(character == '"' ? "\\\"" : character);
        }

        return $"\"{builder}\"";
    }
}
