/*
 * Each job of the core as the host calls it through ILanguageCore; generated C is built with cc and
 * the host runtime's stand-in header, then run.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using BcplCore;
using LanguageCore;

namespace BcplCore.Tests;

public sealed class BcplLanguageCoreTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own core.
    /// </summary>
    private readonly ILanguageCore core = new BcplLanguageCore();

    [Fact]
    public void HostFindsTheCoreByExtension()
    {
        Assert.Equal("small-bcpl-block", core.Id);
        Assert.Equal("Small Classic Block", core.Name);
        Assert.Contains(Path.GetExtension("sum.bcpl"), core.SourceExtensions);
    }

    [Fact]
    public void CompletionWordsAgreeWithTheKeywordRule()
    {
        var rule = core.HighlightingRules.Single(r => r.Category == SyntaxTokenCategory.Keyword);
        // Takes the alternatives from the outermost parenthesised group, which works only if the
        // keyword rule is one alternation; sorting both sides makes order irrelevant, but
        // duplicates still count.
        var coloured = Regex.Match(rule.Pattern, @"\((.*)\)").Groups[1].Value.Split('|');
        Assert.Equal(coloured.Order(), core.CompletionWords.Order());
        Assert.Contains("WHILE", core.CompletionWords);
    }

    [Fact]
    public void RulesColourKeywordsNumbersAndComments()
    {
        var line = "LET x1 = 42 // note";
        var found = core.HighlightingRules
            .SelectMany(r => Regex.Matches(line, r.Pattern).Select(m => (m.Index, r.Category, m.Value)))
            .OrderBy(f => f.Index);
        // The 1 inside x1 must not be reported, so the number rule has to skip digits that belong
        // to a name.
        Assert.Equal(
            [(0, SyntaxTokenCategory.Keyword, "LET"), (9, SyntaxTokenCategory.Number, "42"), (12, SyntaxTokenCategory.Comment, "// note")],
            found);
    }

    [Fact]
    public void GeneratedCPrintsTheRightNumbers()
    {
        // The loop adds 2n-1 for n from 5 down to 1, giving 9+7+5+3+1 = 25; 7 / 2 % 3 groups left
        // to right as 3 % 3 = 0, so the second line is 20; the false IF prints nothing.
        var source = """
            // names are case-insensitive; semicolons are optional
            LET n = 5; let Total = 0
            WHILE n > 0 DO BEGIN total := TOTAL + n * 2 - 1; n := n - 1 END
            PRINT total
            PRINT (2 + 3) * 4 - 7 / 2 % 3
            IF 1 < 2 & !(3 = 4) | 0 THEN PRINT -9
            IF 0 THEN PRINT 1
            """;
        var (exitCode, output, _) = CompileAndRun(source);
        Assert.Equal(0, exitCode);
        Assert.Equal("25\n20\n-9\n", output);
    }

    [Fact]
    public void ComparisonsUseTheWholeOperator()
    {
        // i stops at 4 only if <= is read as one operator, and the last IF checks that ~= is false
        // for equal values.
        var source = """
            LET i = 0
            WHILE i <= 3 DO i := i + 1
            PRINT i
            IF 2 >= 2 THEN PRINT 1
            IF 2 ~= 3 THEN PRINT 2
            IF 2 ~= 2 THEN PRINT 3
            """;
        Assert.Equal("4\n1\n2\n", CompileAndRun(source).Output);
    }

    [Theory]
    [InlineData("PRINT 7 / (1 - 1)", "BCPL division by zero")]
    [InlineData("PRINT 7 % 0", "BCPL modulo by zero")]
    public void DivisionByZeroStopsTheProgram(string source, string message)
    {
        // The PRINT before the bad line shows and the one after does not, so the error stops the
        // program at run time, with its message on standard error.
        var (exitCode, output, error) = CompileAndRun("PRINT 1\n" + source + "\nPRINT 2");
        Assert.NotEqual(0, exitCode);
        Assert.Equal("1\n", output);
        Assert.Equal(message, error.Trim());
    }

    /// <summary>
    /// Columns are 1-based and point at the offending token, or one past the last character when
    /// input ends early, as in the BEGIN case; names are reported upper-cased.
    /// </summary>
    [Theory]
    [InlineData("LET x = 1\nPRINT x # 2", 2, 9, "Unexpected character '#'")]
    [InlineData("LET x = 1\nIF x PRINT x", 2, 6, "IF requires THEN")]
    [InlineData("LET x = 1\nBEGIN PRINT x", 2, 14, "BEGIN requires END")]
    [InlineData("LET x = 1\n  PRINT x + y", 2, 13, "Use of undeclared name 'Y'")]
    public void ErrorsReachTheHostWithTheirPosition(string source, int line, int column, string message)
    {
        var exception = Assert.Throws<LanguageSyntaxException>(() => core.GenerateC(source));
        Assert.Equal(new LanguageDiagnostic(message, line, column, "Error"), exception.Diagnostic);
    }

    [Fact]
    public void ManualDescribesTheLanguage()
    {
        var manual = core.GetManualMarkdown();
        Assert.StartsWith("# ", manual);
        Assert.Contains("BCPL division by zero", manual);
    }

    private (int ExitCode, string Output, string Error) CompileAndRun(string source)
    {
        // Each run gets its own temporary directory, which the finally block removes even when an
        // assertion fails.
        var directory = Directory.CreateTempSubdirectory("bcpl").FullName;
        try
        {
            var c = Path.Combine(directory, "prog.c");
            var program = Path.Combine(directory, "prog");
            File.WriteAllText(c, core.GenerateC(source));
            var header = Path.Combine(AppContext.BaseDirectory, "rb_console.h");
            // -include makes cc read the runtime header, copied beside the test assembly, before
            // the generated file; a failed build shows its error text as the assertion message.
            var build = Run("cc", "-std=c11", "-include", header, c, "-o", program);
            Assert.True(build.ExitCode == 0, build.Error);
            return Run(program);
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    private static (int ExitCode, string Output, string Error) Run(string file, params string[] arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true })!;
        // Standard error is drained asynchronously while standard output is read to the end, so a
        // child that fills one pipe cannot block waiting on the other.
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output, error.Result);
    }
}
