/*
 * Does the editor host's part for the example: loads the core as an ILanguageCore, then compiles a
 * source file to C, lists completion words, shows the colouring of a file or prints the manual.
 */
using System.Text.RegularExpressions;
using BcplCore;
using LanguageCore;

namespace BcplHost;

public static class Program
{
    /// <summary>
    /// Returns 0 after an informational command or a successful compile, 2 when the file's
    /// extension is not one the core lists, and 1 when the core reports a syntax error; the flags
    /// are tried before any file name.
    /// </summary>
    public static int Main(string[] args)
    {
        ILanguageCore core = new BcplLanguageCore();
        if (args.Length == 0)
        {
            Console.WriteLine($"{core.Name} ({core.Id}), files: {string.Join(", ", core.SourceExtensions)}");
            Console.WriteLine("usage: BcplHost FILE | --complete PREFIX | --colour FILE | --manual");
            return 0;
        }

        switch (args[0])
        {
            // A flag given without its argument fails this guard and falls through to the code
            // below, where it is checked as a file name.
            case "--complete" when args.Length > 1:
                // Prefix matching ignores case, so wh and WH give the same list.
                foreach (var word in core.CompletionWords.Where(w => w.StartsWith(args[1], StringComparison.OrdinalIgnoreCase)))
                {
                    Console.WriteLine(word);
                }
                return 0;
            case "--colour" when args.Length > 1:
                var lines = File.ReadAllLines(args[1]);
                for (var i = 0; i < lines.Length; i++)
                {
                    // Each rule is matched over the whole line on its own, and the results are
                    // merged by start position; overlapping matches from different rules are all
                    // printed, and ties keep rule order because OrderBy is stable.
                    var matches = core.HighlightingRules
                        .SelectMany(rule => Regex.Matches(lines[i], rule.Pattern).Select(match => (match, rule.Category)))
                        .OrderBy(found => found.match.Index);
                    foreach (var (match, category) in matches)
                    {
                        // Both numbers are 1-based, so a match at index 0 of the first line prints
                        // as 1:1.
                        Console.WriteLine($"{i + 1}:{match.Index + 1} {category} {match.Value}");
                    }
                }
                return 0;
            case "--manual":
                Console.Write(core.GetManualMarkdown());
                return 0;
        }

        var file = args[0];
        // Path.GetExtension keeps the leading dot, and this lookup compares strings
        // case-sensitively.
        if (!core.SourceExtensions.Contains(Path.GetExtension(file)))
        {
            Console.Error.WriteLine($"{file}: not a {core.Name} file ({string.Join(", ", core.SourceExtensions)})");
            return 2;
        }

        try
        {
            Console.Write(core.GenerateC(File.ReadAllText(file)));
            return 0;
        }
        catch (LanguageSyntaxException exception)
        {
            var diagnostic = exception.Diagnostic;
            Console.Error.WriteLine($"{file}:{diagnostic.Line}:{diagnostic.Column}: {diagnostic.Severity}: {diagnostic.Message}");
            return 1;
        }
    }
}
