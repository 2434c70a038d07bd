/*
 * Stand-in for the editor host's contract assembly, which is not part of this repository: only the
 * members that BcplLanguageCore implements or creates, so that the core builds and a host can load it.
 */
namespace LanguageCore;

public enum SyntaxTokenCategory
{
    Keyword,
    Number,
    Comment
}

public sealed record SyntaxHighlightingRule(string Pattern, SyntaxTokenCategory Category);

public sealed record LanguageDiagnostic(string Message, int Line, int Column, string Severity);

public sealed class LanguageSyntaxException(LanguageDiagnostic diagnostic) : Exception(diagnostic.Message)
{
    public LanguageDiagnostic Diagnostic { get; } = diagnostic;
}

public interface ILanguageCore
{
    string Id { get; }

    string Name { get; }

    IReadOnlyList<string> SourceExtensions { get; }

    IReadOnlyList<string> CompletionWords { get; }

    IReadOnlyList<SyntaxHighlightingRule> HighlightingRules { get; }

    string GenerateC(string source);

    string GetManualMarkdown();
}
