/*
 * Describes the language to the editor host: the keyword list feeds completion, regex rules colour
 * keywords, decimal literals and line comments, and GenerateC parses source into a syntax tree
 * before emitting C from it. Lexer and parser failures are both rewrapped as
 * LanguageSyntaxException with message, line and column, so the host handles one error type.
 */
using System.Reflection;
using BcplCore.CodeGen;
using BcplCore.Lexing;
using BcplCore.Parsing;
using BcplCore.Syntax;
using LanguageCore;

namespace BcplCore;

public sealed class BcplLanguageCore : ILanguageCore
{
    private static readonly string[] Keywords =
    {
        "LET", "PRINT", "IF", "THEN", "WHILE", "DO", "BEGIN", "END"
    };

    /// <summary>
    /// The keyword pattern repeats the Keywords array by hand, so a new keyword must be added to
    /// both for completion and colouring to agree.
    /// </summary>
    private static readonly SyntaxHighlightingRule[] Rules =
    {
        new(@"\b(LET|PRINT|IF|THEN|WHILE|DO|BEGIN|END)\b", SyntaxTokenCategory.Keyword),
        new(@"\b[0-9]+\b", SyntaxTokenCategory.Number),
        new(@"//.*$", SyntaxTokenCategory.Comment)
    };

    public string Id => "small-bcpl-block";

    public string Name => "Small Classic Block";

    public IReadOnlyList<string> SourceExtensions => [".bcpl"];

    public IReadOnlyList<string> CompletionWords => Keywords;

    public IReadOnlyList<SyntaxHighlightingRule> HighlightingRules => Rules;

    public string GenerateC(string source)
    {
        ArgumentNullException.ThrowIfNull(source);
        // Emission runs only after a full parse succeeds, so an error never yields partial C;
        // other exception types pass through unwrapped.
        try
        {
            var program = new Parser().Parse(source);
            return new CEmitter().Emit(program);
        }
        catch (BcplLexException exception)
        {
            throw new LanguageSyntaxException(new LanguageDiagnostic(exception.Message, exception.Line, exception.Column, "Error"));
        }
        catch (BcplSyntaxException exception)
        {
            throw new LanguageSyntaxException(new LanguageDiagnostic(exception.Message, exception.Line, exception.Column, "Error"));
        }
    }

    /// <summary>
    /// Reads the embedded resource as UTF-8 and throws InvalidOperationException when it is not
    /// found.
    /// </summary>
    public string GetManualMarkdown()
    {
        using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BcplCore.Manual.md")
            ?? throw new InvalidOperationException("BcplCore manual missing.");
        using StreamReader reader = new(stream, System.Text.Encoding.UTF8);
        return reader.ReadToEnd();
    }
}
