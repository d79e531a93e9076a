// Stand-in for the ICSharpCode.AvalonEdit document model, which no package registry here serves.
namespace ICSharpCode.AvalonEdit.Document
{
	public sealed class TextDocument
	{
		string text = string.Empty;

		public TextDocument()
		{
		}

		public TextDocument(string text)
		{
			Text = text;
		}

		public string Text
		{
			get { return text; }
			set { text = value ?? string.Empty; }
		}

		/// <summary>
		/// An empty document has one line.
		/// </summary>
		public int LineCount
		{
			get { return text.Split('\n').Length; }
		}
	}
}
