using System;
using System.Collections.Generic;
namespace BcplCore.Syntax { public sealed record BeginStatement(IReadOnlyList<BcplStatement> Body,int Line,int Column):BcplStatement(Line,Column);
public abstract record BcplExpression(int Line,int Column); public sealed record BcplNumber(long Value,int Line,int Column):BcplExpression(Line,Column); public sealed record BcplName(string Name,int Line,int Column):BcplExpression(Line,Column); public sealed record BcplUnary(string Op,BcplExpression Operand,int Line,int Column):BcplExpression(Line,Column); public sealed record BcplBinary(string Op,BcplExpression Left,BcplExpression Right,int Line,int Column):BcplExpression(Line,Column); public sealed class BcplSyntaxException:Exception{public int Line{get;}public int Column{get;}}}
