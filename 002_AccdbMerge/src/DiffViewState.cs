using System.Collections.Generic;
using DiffPlex.DiffBuilder.Model;
using ICSharpCode.AvalonEdit.Document;

/// <summary>
/// Keeps the diff hunks, the DiffPlex pieces and the AvalonEdit document for one diff view.
/// </summary>
internal class DiffViewState
{
    private List<AccdbMerge.ViewModel.TextDiffTab.TdDiff.DiffHunk> hunks;
    private List<DiffPiece> pieces;
    private TextDocument document;

    internal DiffViewState(DiffDocumentModel model)
    {
        hunks = model.Diffs;
        pieces = model.Pieces;
        document = model.Document;
    }

    internal List<AccdbMerge.ViewModel.TextDiffTab.TdDiff.DiffHunk> Hunks => hunks;
    internal List<DiffPiece> Pieces => pieces;
    internal TextDocument Document => document;

    /// <summary>
    /// The selected line, 1-based; 0 for none.
    /// </summary>
    internal int SelectedLineNo { get; set; }
}
