using System;
using System.Collections.Generic;
using System.Globalization;
using BcplCore.Lexing;
using BcplCore.Syntax;
namespace BcplCore.Parsing {
/// <summary>
/// Builds statement and expression trees by recursive descent over the token list, with one method
/// per precedence level.
/// </summary>
public sealed class Parser {
    private IReadOnlyList<BcplToken> tokens = Array.Empty<BcplToken>();
    /// <summary>
    /// Index of the next unread token; Parse resets it, and only Take advances it.
    /// </summary>
    private int i;
    /// <summary>
    /// Statements are read until the End token, and at most one semicolon after each is consumed,
    /// so separators are optional.
    /// </summary>
    public BcplProgram Parse(string s){tokens=Lexer.Tokenize(s); i=0; var statements = new List<BcplStatement>(); while(Peek().Kind != BcplTokenKind.End){ statements.Add(ParseStatement()); if(Peek().Kind==BcplTokenKind.Semicolon)Take(); } return new BcplProgram(statements);}
    private BcplToken Peek()=>tokens[i]; private BcplToken Take()=>tokens[i++];
    /// <summary>
    /// Statement keywords and variable names both arrive as Keyword tokens, so anything else is
    /// rejected here.
    /// </summary>
    private BcplStatement ParseStatement(){ BcplToken t = Peek(); if(t.Kind!=BcplTokenKind.Keyword)throw new BcplSyntaxException($"Unsupported statement starting with '{t.Text}'",t.Line,t.Column);
        switch(t.Text){
            // Because comparison also uses Equal, "LET x = a = b" binds x to the comparison a = b.
            case "LET": Take(); var name=Take(); if(name.Kind!=BcplTokenKind.Keyword)throw new BcplSyntaxException("LET requires a name",name.Line,name.Column); Expect(BcplTokenKind.Equal); return new LetStatement(name.Text,ParseExpression(),t.Line,t.Column);
            case "PRINT": Take(); return new PrintStatement(ParseExpression(),t.Line,t.Column);
            // The body of IF is a single statement parsed recursively, so several statements need
            // a BEGIN block.
            case "IF": Take(); var cond=ParseExpression(); if(Peek().Text!="THEN")throw new BcplSyntaxException("IF requires THEN",Peek().Line,Peek().Column); Take(); return new IfStatement(cond,ParseStatement(),t.Line,t.Column);
            case "WHILE": Take(); var wc=ParseExpression(); if(Peek().Text!="DO")throw new BcplSyntaxException("WHILE requires DO",Peek().Line,Peek().Column); Take(); return new WhileStatement(wc,ParseStatement(),t.Line,t.Column);
            // The loop also stops at End, so an unclosed block reaches the END check and fails
            // there instead of reading past the input.
            case "BEGIN": Take(); var body=new List<BcplStatement>(); while(Peek().Kind!=BcplTokenKind.End && Peek().Text!="END"){body.Add(ParseStatement());if(Peek().Kind==BcplTokenKind.Semicolon)Take();}if(Peek().Text!="END")throw new BcplSyntaxException("BEGIN requires END",Peek().Line,Peek().Column); Take(); return new BeginStatement(body,t.Line,t.Column);
            default:
                var id=Take();
                // Any other keyword counts as an assignment target when ":=" follows it.
                if(Peek().Kind==BcplTokenKind.ColonEqual){Take(); return new AssignStatement(id.Text,ParseExpression(),t.Line,t.Column);} 
                throw new BcplSyntaxException($"Unsupported statement '{id.Text}'",id.Line,id.Column);}
    }
    /// <summary>
    /// Consumes the token only when its kind matches; otherwise it reports the found text and
    /// position.
    /// </summary>
    private void Expect(BcplTokenKind k){ if(Peek().Kind!=k)throw new BcplSyntaxException($"Expected '{k}' but found '{Peek().Text}'",Peek().Line,Peek().Column); Take(); }
    private BcplExpression ParseExpression()=>ParseOr();
    /// <summary>
    /// Or binds loosest, then And, comparison, additive, multiplicative and unary; each loop folds
    /// leftwards, so "1-2-3" becomes ((1-2)-3).
    /// </summary>
    private BcplExpression ParseOr(){ var e=ParseAnd(); while(Peek().Kind==BcplTokenKind.Pipe){var o=Take();e=new BcplBinary("|",e,ParseAnd(),o.Line,o.Column);} return e;}
    private BcplExpression ParseAnd(){ var e=ParseComparison(); while(Peek().Kind==BcplTokenKind.Ampersand){var o=Take();e=new BcplBinary("&",e,ParseComparison(),o.Line,o.Column);} return e;}
    /// <summary>
    /// Comparisons chain left too: "a&lt;b&lt;c" becomes ((a&lt;b)&lt;c).
    /// </summary>
    private BcplExpression ParseComparison(){ var e=ParseAdd(); while(Peek().Kind is BcplTokenKind.Equal or BcplTokenKind.TildeEqual or BcplTokenKind.Less or BcplTokenKind.LessEqual or BcplTokenKind.Greater or BcplTokenKind.GreaterEqual){var o=Take();e=new BcplBinary(o.Text,e,ParseAdd(),o.Line,o.Column);} return e;}
    private BcplExpression ParseAdd(){ var e=ParseMul(); while(Peek().Kind is BcplTokenKind.Plus or BcplTokenKind.Minus){var o=Take();e=new BcplBinary(o.Text,e,ParseMul(),o.Line,o.Column);} return e;}
    private BcplExpression ParseMul(){ var e=ParseUnary(); while(Peek().Kind is BcplTokenKind.Star or BcplTokenKind.Slash or BcplTokenKind.Percent){var o=Take();e=new BcplBinary(o.Text,e,ParseUnary(),o.Line,o.Column);} return e;}
    /// <summary>
    /// Prefix operators recurse, so "--5" nests two unary nodes around 5.
    /// </summary>
    private BcplExpression ParseUnary(){ var t=Peek(); if(t.Kind is BcplTokenKind.Plus or BcplTokenKind.Minus or BcplTokenKind.Bang){Take();return new BcplUnary(t.Text,ParseUnary(),t.Line,t.Column);} return ParsePrimary();}
    /// <summary>
    /// Literals are read without their sign, so 9223372036854775808 is rejected even after a minus;
    /// parentheses return the inner node unwrapped.
    /// </summary>
    private BcplExpression ParsePrimary(){ var t=Take(); if(t.Kind==BcplTokenKind.Number)return long.TryParse(t.Text,CultureInfo.InvariantCulture,out var n)?new BcplNumber(n,t.Line,t.Column):throw new BcplSyntaxException($"Number '{t.Text}' is not a 64-bit integer",t.Line,t.Column); if(t.Kind==BcplTokenKind.Keyword)return new BcplName(t.Text,t.Line,t.Column); if(t.Kind==BcplTokenKind.LeftParen){var e=ParseExpression(); Expect(BcplTokenKind.RightParen); return e;} throw new BcplSyntaxException($"Expected expression but found '{t.Text}'",t.Line,t.Column);}
}
}
