/// <summary>
/// A generic ANTLR parse-tree visitor that adds nothing to the runtime's abstract base visitor.
/// </summary>
class ScriptBaseVisitor<T> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<T>
{
}
