/*
 * Turns BCPL-style source text into a flat token list that ends in one End token, recording a
 * 1-based line and column for each token. Tokenize does it in a single forward scan, and any
 * character it cannot map raises BcplLexException with that position.
 */
namespace BcplCore.Lexing;

public enum BcplTokenKind { Number, Identifier, Keyword, Plus, Minus, Star, Slash, Percent, Equal, ColonEqual, TildeEqual, Ampersand, Pipe, Bang, Less, LessEqual, Greater, GreaterEqual, LeftParen, RightParen, Semicolon, End }
public readonly record struct BcplToken(BcplTokenKind Kind, string Text, int Line, int Column);
public sealed class BcplLexException(string message, int line, int column) : Exception(message) { public int Line { get; } = line; public int Column { get; } = column; }
public static class Lexer
{
    public static IReadOnlyList<BcplToken> Tokenize(string s)
    {
        // i indexes the string, while l and c are the 1-based line and column of s[i].
        var t = new List<BcplToken>(); int i=0,l=1,c=1;
        while(i<s.Length){
            char ch=s[i];
            // A CRLF pair counts as one line break, so "\r\n" advances l only once.
            if(ch=='\r'||ch=='\n') { if(ch=='\r'&&i+1<s.Length&&s[i+1]=='\n') i++; i++;l++;c=1; }
            else if(char.IsWhiteSpace(ch)) {i++;c++;}
            else if(ch=='/'&&i+1<s.Length&&s[i+1]=='/') while(i<s.Length&&s[i]!='\r'&&s[i]!='\n') {i++;c++;}
            else {
                int tc=c,tl=l; BcplTokenKind k;
                if(char.IsDigit(ch)) {int st=i;while(i<s.Length&&char.IsDigit(s[i])){i++;c++;}t.Add(new(BcplTokenKind.Number,s[st..i],tl,tc));continue;}
                // Every word, reserved or not, is emitted as Keyword with upper-cased text, so
                // "let" and "LET" match.
                if(char.IsLetter(ch)||ch=='_') { int st=i; while(i<s.Length&&(char.IsLetterOrDigit(s[i])||s[i]=='_')) {i++;c++;} t.Add(new(BcplTokenKind.Keyword,s[st..i].ToUpperInvariant(),tl,tc)); continue; }
                i++;c++; k = ch switch {'+'=>BcplTokenKind.Plus,'-'=>BcplTokenKind.Minus,'*'=>BcplTokenKind.Star,'/'=>BcplTokenKind.Slash,'%'=>BcplTokenKind.Percent,'='=>BcplTokenKind.Equal,'&'=>BcplTokenKind.Ampersand,'|'=>BcplTokenKind.Pipe,'!'=>BcplTokenKind.Bang,'<'=>BcplTokenKind.Less,'>'=>BcplTokenKind.Greater,'('=>BcplTokenKind.LeftParen,')'=>BcplTokenKind.RightParen,';'=>BcplTokenKind.Semicolon,_=>BcplTokenKind.End};
                // ':' and '~' map to End above and change kind only when '=' follows, so a lone
                // ':' throws.
                if(ch==':'&&i<s.Length&&s[i]=='=') {i++;c++;k=BcplTokenKind.ColonEqual;} else if(ch=='~'&&i<s.Length&&s[i]=='='){i++;c++;k=BcplTokenKind.TildeEqual;} else if(ch=='<'&&i<s.Length&&s[i]=='='){i++;c++;k=BcplTokenKind.LessEqual;} else if(ch=='>'&&i<s.Length&&s[i]=='='){i++;c++;k=BcplTokenKind.GreaterEqual;}
                // c - tc is the count of characters consumed, so "<=" starting at column 5 ends
                // with c = 7 and slices two characters.
                if(k==BcplTokenKind.End) throw new BcplLexException($"Unexpected character '{ch}'",tl,tc); t.Add(new(k,s[(i-(c-tc))..i],tl,tc));
            }
        }
        // The End token has empty text and takes the position just past the last character.
        t.Add(new(BcplTokenKind.End,string.Empty,l,c)); return t;
    }
}
