// Stand-in for the ICSharpCode.AvalonEdit document model, which no package registry here serves.
// The program keeps a TextDocument per diff pane; the document holds the pane's text.
namespace ICSharpCode.AvalonEdit.Document
{
	/// <summary>
	/// The text of one editor pane.
	/// </summary>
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
		/// The number of lines; an empty document has one.
		/// </summary>
		public int LineCount
		{
			get { return text.Split('\n').Length; }
		}
	}
}
