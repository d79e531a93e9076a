/*
 * An AvalonEdit background renderer that fills each line across the full width of the text view.
 * The colour comes from the change type of the matching piece in the DiffDocumentModel.
 */
using AccdbMerge.Common;
using AccdbMerge.Model;
using AccdbMerge.View;
using GarmeZo.Resources;
using GarmeZo.Data;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Rendering;
using DiffPlex.DiffBuilder.Model;
using System.Windows;
using System.Data.Common;
using GarmeZo.Updates;

/// <summary>ビューに行背景色を効かせるため。</summary>
partial class DiffLineRenderer : ICSharpCode.AvalonEdit.Rendering.IBackgroundRenderer
{
	DiffPiece piece;
	internal static readonly Pen HighlightPenStatic;

	readonly DiffDocumentModel model;

	static DiffLineRenderer()
	{
		// A transparent pen of zero width draws the fill without an outline; it is frozen so the
		// one static pen can be shared.
		HighlightPenStatic = new Pen(System.Windows.Media.Brushes.Transparent, 0);
		HighlightPenStatic.Freeze();
	}

	internal DiffLineRenderer(DiffDocumentModel model)
	{
		this.model = model;
	}

	public void Draw(TextView textView, DrawingContext drawingContext)
	{
		double height = textView.DefaultLineHeight;
		double offset = textView.ScrollOffset.Y;
		for (int i = 0; i < model.Pieces.Count; i++)
		{
			piece = model.Pieces[i];
			var brush = BrushOf(piece.Type);
			if (brush == null)
				continue;
			// Pieces count from 0 and document lines from 1, so piece i is on line i+1;
			// subtracting the scroll offset turns the document position into a view position.
			double top = textView.GetVisualTopByDocumentLine(i + 1) - offset;
			if (top + height < 0)
				continue;
			// Lines are laid out top to bottom, so once one starts below the view, every later
			// line does too.
			if (top > textView.ActualHeight)
				break;
			drawingContext.DrawRectangle(brush, HighlightPenStatic, new Rect(0, top, textView.ActualWidth, height));
		}
	}

	internal static Brush BrushOf(ChangeType type)
	{
		switch (type)
		{
			// Inserted and Deleted share the New colour; Unchanged and any other type are left
			// unpainted.
			case ChangeType.Inserted:
			case ChangeType.Deleted:
				return GarmeZo.Common.DiffColors.New;
			case ChangeType.Modified:
				return GarmeZo.Common.DiffColors.Changed;
			case ChangeType.Imaginary:
				return GarmeZo.Common.DiffColors.Inactive;
			default:
				return null;
		}
	}
}
