namespace AccdbMerge.Scripting
{
	/// <summary>
	/// One syntax error found in a script: where it is (line, column) and what it says.
	/// </summary>
	public class ScriptError
	{
		internal ScriptError(int line, int column, string message)
		{
			Line = line;
			Column = column;
			Message = message;
		}

		internal int Line { get; private set; }
		internal int Column { get; private set; }
		internal string Message { get; private set; }
	}
}
