using System.Collections.Generic;
using DiffPlex.DiffBuilder.Model;
using ICSharpCode.AvalonEdit.Document;

/// <summary>
/// Keeps the diff hunks and the selected line for one diff view.
/// </summary>
internal class DiffViewState
{
    private List<AccdbMerge.ViewModel.TextDiffTab.TdDiff.DiffHunk> hunks;
    private List<DiffPiece> pieces;
    private TextDocument document;

    internal DiffViewState(DiffDocumentModel model)
    {
        hunks = model.Diffs;
    }

    internal List<AccdbMerge.ViewModel.TextDiffTab.TdDiff.DiffHunk> Hunks => hunks;

    /// <summary>
    /// The selected line, 1-based; 0 for none.
    /// </summary>
    internal int SelectedLineNo { get; set; }
}
