namespace AccdbMerge.Scripting
{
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
