/// <summary>
/// Groups thirteen empty nested classes named for clauses, expressions, references, lists and
/// tokens; none has members, so each serves only as a distinct type.
/// </summary>
class ScriptParseContexts
{
	internal class SelectClause { }
	internal class InsertClause { }
	internal class UpdateClause { }
	internal class DeleteClause { }
	internal class WhereClause { }
	internal class JoinClause { }
	internal class ExpressionNode { }
	internal class ColumnReference { }
	internal class ValueList { }
	internal class ListItem { }
	internal class OperatorToken { }
	internal class OptionToken { }
	internal class ContextArgument { }
}
