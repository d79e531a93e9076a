using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Windows;

/// <summary>
/// Holds the diff ranges, their pieces and the editor document side by side for one pane.
/// </summary>
class DiffDocumentModel
{
	List<AccdbMerge.ViewModel.TextDiffTab.TdDiff.DiffHunk> diffs;
	List<DiffPiece> pieces;
	TextDocument document;

	/// <summary>
	/// Padding lines are empty, so that both panes show the same line at the same height.
	/// </summary>
	internal DiffDocumentModel(AccdbMerge.ViewModel.TextDiffTab.TdDiff diff, bool right)
	{
		pieces = right ? diff.Model.NewText.Lines : diff.Model.OldText.Lines;
		diffs = diff.Hunks.ToList();
		document = new TextDocument(string.Join("\n",
			pieces.Select(p => p.Type == ChangeType.Imaginary ? string.Empty : p.Text)));
	}

	internal List<AccdbMerge.ViewModel.TextDiffTab.TdDiff.DiffHunk> Diffs => diffs;
	internal List<DiffPiece> Pieces => pieces;
	internal TextDocument Document => document;
}
