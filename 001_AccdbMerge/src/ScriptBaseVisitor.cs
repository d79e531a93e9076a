/// <summary>
/// Base visitor of the script grammar's parse tree; each Visit returns a value of type T.
/// </summary>
class WelremexScriptBaseVisitor<T> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<T>
{
}
