/*
 * A visitor over the parsed script tree. It keeps the parse contexts and has fields for select,
 * insert, update, delete, where and join clauses, for expression, column, value list, item,
 * operator and option nodes, a handler for context arguments and a sink for syntax errors.
 */
using Antlr4.Runtime;
using AccdbMerge.Common;
using GarmeZo.Data;
using MssqlMerge;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using GarmeZo.Updates;
using System;
using System.Data.Common;

class ScriptSyntaxVisitor : ScriptBaseVisitor<object>
{
	internal ScriptParseContexts Context;
	ScriptParseContexts.SelectClause selectClause;
	ScriptParseContexts.InsertClause insertClause;
	ScriptParseContexts.UpdateClause updateClause;
	ScriptParseContexts.DeleteClause deleteClause;
	ScriptParseContexts.WhereClause whereClause;
	ScriptParseContexts.JoinClause joinClause;
	ScriptParseContexts.ExpressionNode expressionNode;
	ScriptParseContexts.ColumnReference columnReference;
	ScriptParseContexts.ValueList valueList;
	ScriptParseContexts.ListItem listItem;
	ScriptParseContexts.OperatorToken operatorToken;
	ScriptParseContexts.OptionToken optionToken;
	Action<ScriptParseContexts.ContextArgument> argumentHandler;
	ISyntaxErrorSink errorSink;
	static string pendingText;
}
