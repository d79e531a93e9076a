/*
 * An AvalonEdit background renderer that draws a 1-pixel dim gray rectangle around the hunk
 * holding the selected line. When that line lies outside every hunk, it outlines the line alone.
 */
using DiffPlex.DiffBuilder.Model;
using System.Data.Common;
using System.Windows.Media;

partial class EditorBackgroundRenderer : ICSharpCode.AvalonEdit.Rendering.IBackgroundRenderer
{
	ICSharpCode.AvalonEdit.TextEditor editor;
	Pen pen;

	readonly DiffViewState state;

	internal EditorBackgroundRenderer(ICSharpCode.AvalonEdit.TextEditor editor, DiffViewState state)
	{
		this.editor = editor;
		this.state = state;
		pen = new Pen(System.Windows.Media.Brushes.DimGray, 1);
		pen.Freeze();
	}

	public void Draw(ICSharpCode.AvalonEdit.Rendering.TextView textView, DrawingContext drawingContext)
	{
		// Hunk lines count from 0, so the 1-based selected line is shifted down by one before the
		// search.
		int line = state.SelectedLineNo - 1;
		var hunk = state.Hunks.Find(h => h.StartLine <= line && line <= h.EndLine);
		double height = textView.DefaultLineHeight;
		double offset = textView.ScrollOffset.Y;
		if (hunk == null)
		{
			// A selected line number below 1 leaves nothing to outline.
			if (line < 0)
				return;
			// Outside a change, the selected line alone.
			hunk = new AccdbMerge.ViewModel.TextDiffTab.TdDiff.DiffHunk { StartLine = line, EndLine = line };
		}
		// Adding 1 turns the 0-based hunk lines back into document lines; bottom adds one line
		// height so the last line is covered.
		double top = textView.GetVisualTopByDocumentLine(hunk.StartLine + 1) - offset;
		double bottom = textView.GetVisualTopByDocumentLine(hunk.EndLine + 1) - offset + height;
		// The half-pixel offset puts the 1-pixel pen on pixel boundaries; Max keeps the width and
		// height from going negative on a very small view.
		drawingContext.DrawRectangle(null, pen, new System.Windows.Rect(0.5, top + 0.5,
			System.Math.Max(0, editor.ActualWidth - 1), System.Math.Max(0, bottom - top - 1)));
	}
}
