/*
 * Receives ANTLR syntax errors from lexers, whose offending symbol is an int, and from parsers,
 * whose offending symbol is a token. It also accepts errors by line and column through
 * ISyntaxErrorSink. SyntaxErrors is the list of ScriptError it exposes.
 */
using System.Collections.Generic;
using Antlr4.Runtime;
using GarmeZo.Data;
using GarmeZo.Updates;
using Newtonsoft.Json;

/// <summary>
/// Lets code outside ANTLR report a syntax error by line and column.
/// </summary>
interface ISyntaxErrorSink
{
	void ReportSyntaxError(int line, int column, string message);
}

namespace AccdbMerge.Scripting
{
	public partial class ErrorListener : IAntlrErrorListener<int>, IAntlrErrorListener<IToken>, ISyntaxErrorSink
	{
		internal List<ScriptError> SyntaxErrors;

		public void SyntaxError(System.IO.TextWriter output, IRecognizer recognizer, int offendingSymbol, int line,
			int charPositionInLine, string msg, RecognitionException e) { }
		public void SyntaxError(System.IO.TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line,
			int charPositionInLine, string msg, RecognitionException e) { }
		public void ReportSyntaxError(int line, int column, string message) { }
	}
}
