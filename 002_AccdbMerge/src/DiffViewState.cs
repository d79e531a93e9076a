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
}
