using DiffPlex.DiffBuilder.Model;
using System.Data.Common;
using System.Windows.Media;

partial class EditorBackgroundRenderer : ICSharpCode.AvalonEdit.Rendering.IBackgroundRenderer
{
	ICSharpCode.AvalonEdit.TextEditor editor;
	/// <summary>
	/// Pen used by this renderer when it draws the background.
	/// </summary>
	Pen pen;
}
