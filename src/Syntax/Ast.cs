/*
 * Immutable statement records that the parser builds and the C emitter walks, each carrying a line
 * and column for reporting positions.
 */
namespace BcplCore.Syntax;

public sealed record BcplProgram(IReadOnlyList<BcplStatement> Statements);

public abstract record BcplStatement(int Line, int Column);

/// <summary>
/// LetStatement and AssignStatement have identical fields, so only the record type tells a
/// declaration from a plain assignment.
/// </summary>
public sealed record LetStatement(string Name, BcplExpression Value, int Line, int Column) : BcplStatement(Line, Column);

public sealed record AssignStatement(string Name, BcplExpression Value, int Line, int Column) : BcplStatement(Line, Column);

public sealed record PrintStatement(BcplExpression Value, int Line, int Column) : BcplStatement(Line, Column);

public sealed record IfStatement(BcplExpression Condition, BcplStatement Body, int Line, int Column) : BcplStatement(Line, Column);

public sealed record WhileStatement(BcplExpression Condition, BcplStatement Body, int Line, int Column) : BcplStatement(Line, Column);
