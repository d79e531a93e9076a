class WelremexScriptBaseVisitor<T> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<T>
{
}
