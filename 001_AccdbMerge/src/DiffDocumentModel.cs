using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;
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
}
