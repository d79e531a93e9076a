/*
 * Builds a line-by-line, side-by-side comparison of two texts with DiffPlex and indexes its
 * changes for navigation. Create prepares each text into lines, with normalizers run, some lines
 * skipped and a compared form kept for each line. It diffs the compared forms, then puts the shown
 * text and the source line numbers back into the model. The private constructor scans the aligned
 * rows once: it marks changed rows, groups adjacent ones into hunks and records the last hunk
 * reached at each row for NextChange. It also counts line kinds for the totals and sizes the
 * line-number column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AccdbMerge.Common;
using DiffPlex;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;

namespace AccdbMerge.Model
{
	/// <summary>Hunks are runs of changed lines, 0-based and inclusive.</summary>
	public class SideBySideTextDiff
	{
		private readonly SideBySideDiffModel _sxsModel;
		private readonly int lineCount;
		/// <summary>
		/// One flag per aligned row, set when either side's piece there is anything but Unchanged.
		/// </summary>
		private readonly bool[] changedFlags;
		/// <summary>
		/// -1 for rows before the first hunk; lets NextChange find the following hunk with one
		/// lookup.
		/// </summary>
		private readonly int[] lastHunkIndex;
		private readonly List<Hunk> groups;

		public class Hunk
		{
			public int StartLine { get; set; }
			public int EndLine { get; set; }
		}

		private SideBySideTextDiff(SideBySideDiffModel sxsModel)
		{
			_sxsModel = sxsModel;
			var oldLines = sxsModel.OldText.Lines;
			var newLines = sxsModel.NewText.Lines;
			// IsChanged treats rows past the end of a shorter side as unchanged.
			lineCount = Math.Max(oldLines.Count, newLines.Count);
			changedFlags = new bool[lineCount];
			lastHunkIndex = new int[lineCount];
			groups = new List<Hunk>();
			for (int i = 0; i < lineCount; i++)
			{
				// Rows changed at 2, 3 and 5 out of 0–5 give hunks 2–3 and 5–5, and lastHunkIndex
				// becomes -1, -1, 0, 0, 0, 1.
				changedFlags[i] = IsChanged(oldLines, i) || IsChanged(newLines, i);
				if (changedFlags[i])
				{
					if (i > 0 && changedFlags[i - 1])
						groups[groups.Count - 1].EndLine = i;
					else
						groups.Add(new Hunk { StartLine = i, EndLine = i });
				}
				// The last hunk that starts at or before this line.
				lastHunkIndex[i] = groups.Count - 1;
			}

			// Totals skip Imaginary padding. Deleted lines count as left-only and Inserted lines
			// as right-only, while Modified and Unchanged are counted on the left side.
			LeftTotalCount = oldLines.Count(l => l.Type != ChangeType.Imaginary);
			RightTotalCount = newLines.Count(l => l.Type != ChangeType.Imaginary);
			LeftNewCount = oldLines.Count(l => l.Type == ChangeType.Deleted);
			RightNewCount = newLines.Count(l => l.Type == ChangeType.Inserted);
			ChangedCount = oldLines.Count(l => l.Type == ChangeType.Modified);
			UnchangedCount = oldLines.Count(l => l.Type == ChangeType.Unchanged);
			// Padding lines that stand opposite a line of the other side.
			AdditionalLinesCount = oldLines.Count(l => l.Type == ChangeType.Imaginary)
				+ newLines.Count(l => l.Type == ChangeType.Imaginary);
			// Room for the digits of the largest line number.
			int maxLineNo = oldLines.Concat(newLines).Select(l => l.Position ?? 0).DefaultIfEmpty(0).Max();
			// Eight units per digit plus eight: up to 999 lines gives 3 × 8 + 8 = 32, and Max(1,
			// …) keeps an empty diff at one digit, 16.
			LineNoWidth = Math.Max(1, maxLineNo).ToString().Length * 8 + 8;
		}

		private static bool IsChanged(List<DiffPiece> lines, int i)
		{
			// Any type but Unchanged counts, including Imaginary padding placed opposite an
			// inserted or deleted line.
			return i < lines.Count && lines[i].Type != ChangeType.Unchanged;
		}

		public SideBySideDiffModel Model => _sxsModel;
		public int LineCount => lineCount;
		public IReadOnlyList<bool> ChangedFlags => changedFlags;
		public IReadOnlyList<Hunk> Hunks => groups;
		public bool HasChanges => groups.Count > 0;
		public int LeftTotalCount { get; private set; }
		public int RightTotalCount { get; private set; }
		public int LeftNewCount { get; private set; }
		public int RightNewCount { get; private set; }
		public int ChangedCount { get; private set; }
		public int UnchangedCount { get; private set; }
		public int AdditionalLinesCount { get; private set; }
		public double LineNoWidth { get; private set; }

		/// <summary>The 1-based row that shows a line of one side's text, or the next line shown; 0 for none.</summary>
		public int RowOfLine(int lineNo, bool right)
		{
			// FindIndex returns -1 when no line has that position or a later one, so the result is
			// 0. Padding rows have a null Position and never match. With left positions 1, 2,
			// null, 3, lineNo 3 is found at index 3, so the row is 4.
			return lineNo <= 0 ? 0
				: (right ? _sxsModel.NewText : _sxsModel.OldText).Lines.FindIndex(p => p.Position >= lineNo) + 1;
		}

		public int FirstChange()
		{
			// -1 when there are no changes.
			return groups.Count > 0 ? groups[0].StartLine : -1;
		}

		public int LastChange()
		{
			// Returns the start of the last hunk, not its end line.
			return groups.Count > 0 ? groups[groups.Count - 1].StartLine : -1;
		}

		public int NextChange(int line)
		{
			if (line < 0)
				return FirstChange();
			if (line >= lineCount)
				return -1;
			// A row inside or after hunk h leads to hunk h+1. With hunks 2–3 and 5, rows 2 and 3
			// both give 5, and row 5 gives -1.
			int next = lastHunkIndex[line] + 1;
			return next < groups.Count ? groups[next].StartLine : -1;
		}

		public int PrevChange(int line)
		{
			if (line > lineCount)
				line = lineCount;
			// Scans the hunks from the end for the nearest start strictly before line: with hunks
			// starting at 2 and 5, row 5 gives 2 and row 2 gives -1.
			for (int h = groups.Count - 1; h >= 0; h--)
			{
				if (groups[h].StartLine < line)
					return groups[h].StartLine;
			}
			return -1;
		}

		private static readonly Regex LineBreak = new Regex("\r\n|\r|\n");
		private static readonly Regex Whitespace = new Regex(@"\s+");
		/// <summary>
		/// A line holding a single hex literal with optional spaces and one trailing comma, such as
		/// "  0x1F,".
		/// </summary>
		private static readonly Regex BinaryLine = new Regex(@"^\s*0x[0-9A-Fa-f]+\s*,?\s*$");
		/// <summary>
		/// A line whose first word is Version in any case; "VERSION 5" matches, "Versioned" does
		/// not.
		/// </summary>
		private static readonly Regex VersionLine = new Regex(@"^\s*Version\b", RegexOptions.IgnoreCase);
		/// <summary>
		/// Empties the argument list after a word character: "Foo (a, b)" becomes "Foo()". Inner
		/// text may not contain parentheses, so "f(g(x))" becomes "f(g())".
		/// </summary>
		private static readonly Regex FuncParams = new Regex(@"(\w)\s*\([^()]*\)");

		/// <summary>
		/// Case and leading/trailing whitespace go to DiffPlex; the other ignore options edit the compared lines only.
		/// </summary>
		public static SideBySideTextDiff Create(string left, string right, Settings.TextDiffSettings options,
			IEnumerable<Func<string, string>> customNormalizers = null, bool ignoreFuncParams = false,
			bool layoutNoBinary = false, bool layoutNoVersion = false)
		{
			options = options ?? new Settings.TextDiffSettings();
			var leftLines = Prepare(left, options, customNormalizers, ignoreFuncParams, layoutNoBinary, layoutNoVersion);
			var rightLines = Prepare(right, options, customNormalizers, ignoreFuncParams, layoutNoBinary, layoutNoVersion);
			var builder = new SideBySideDiffBuilder(new Differ());
			// The joined compared lines are diffed, so Position values in the model are indexes
			// into the prepared lists, not source line numbers.
			var model = builder.BuildDiffModel(
				string.Join("\n", leftLines.Select(l => l.Compared)),
				string.Join("\n", rightLines.Select(l => l.Compared)),
				options.WhitespaceInsensitive, options.CaseInsensitive);
			// Must run after the diff: each piece gets its shown text back, and its Position
			// becomes the source line number.
			Restore(model.OldText.Lines, leftLines);
			Restore(model.NewText.Lines, rightLines);
			return new SideBySideTextDiff(model);
		}

		private class PreparedLine
		{
			internal string Shown;
			internal string Compared;
			internal int LineNo;
		}

		private static List<PreparedLine> Prepare(string text, Settings.TextDiffSettings options,
			IEnumerable<Func<string, string>> customNormalizers, bool ignoreFuncParams, bool layoutNoBinary, bool layoutNoVersion)
		{
			// Normalizers run on the whole text in order, before splitting; one that returns null
			// empties the text.
			text = text ?? string.Empty;
			if (customNormalizers != null)
			{
				foreach (var normalizer in customNormalizers)
					text = normalizer(text) ?? string.Empty;
			}
			var result = new List<PreparedLine>();
			// An empty text yields no lines at all, rather than the single empty line Split would
			// give.
			if (text.Length == 0)
				return result;
			var lines = LineBreak.Split(text);
			for (int i = 0; i < lines.Length; i++)
			{
				var shown = lines[i];
				if (options.EmptyLineInsensitive && string.IsNullOrWhiteSpace(shown))
					continue;
				if (layoutNoBinary && BinaryLine.IsMatch(shown))
					continue;
				if (layoutNoVersion && VersionLine.IsMatch(shown))
					continue;
				var compared = shown;
				if (ignoreFuncParams)
					compared = FuncParams.Replace(compared, "$1()");
				// Removing all whitespace takes precedence over collapsing it: "a  b " compares as
				// "ab" with the first option and as "a b" with the second.
				if (options.AllWhitespaceInsensitive)
					compared = new string(compared.Where(c => !char.IsWhiteSpace(c)).ToArray());
				else if (options.WhitespaceInsensitive)
					compared = Whitespace.Replace(compared.Trim(), " ");
				result.Add(new PreparedLine { Shown = shown, Compared = compared, LineNo = i + 1 });
			}
			// Only the last line with non-blank compared text loses its trailing semicolons, after
			// its end is trimmed: "END;; " compares as "END".
			if (options.TrimTrailingSemicolon)
			{
				var last = result.LastOrDefault(l => !string.IsNullOrWhiteSpace(l.Compared));
				if (last != null)
					last.Compared = last.Compared.TrimEnd().TrimEnd(';');
			}
			return result;
		}

		private static void Restore(List<DiffPiece> pieces, List<PreparedLine> lines)
		{
			foreach (var piece in pieces)
			{
				// Padding pieces carry no Position and are left alone; a piece whose text already
				// equals the shown line keeps its sub-pieces.
				if (piece.Position is int pos && pos >= 1 && pos <= lines.Count)
				{
					var line = lines[pos - 1];
					// When the shown text differs from what was compared, the word-level
					// sub-pieces no longer match it, so they are cleared.
					if (piece.Text != line.Shown)
					{
						piece.Text = line.Shown;
						piece.SubPieces.Clear();
					}
					piece.Position = line.LineNo;
				}
			}
		}
	}
}
