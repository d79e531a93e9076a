// Stand-in for the ICSharpCode.AvalonEdit document model, which no package registry here serves.
namespace ICSharpCode.AvalonEdit.Document
{
	public sealed class TextDocument
	{
		public TextDocument(string text)
		{
			Text = text ?? string.Empty;
		}

		public string Text { get; }
	}
}
