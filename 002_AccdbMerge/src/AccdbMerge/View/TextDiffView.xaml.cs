/*
 * Shows a TextDiffTab's diff in two editors, each with a line-number column. When the data context
 * changes, the view unhooks the old tab. It gives the new tab callbacks to redraw, scroll and
 * focus, listens for SelectedLineNo changes, and then builds the diff or shows the existing one.
 * ShowDiff loads each side's document, background renderers and line numbers. ScrollToLine moves
 * both panes to the same row once layout has run.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DiffPlex.DiffBuilder.Model;
using AccdbMerge.ViewModel;

namespace AccdbMerge.View
{
	public partial class TextDiffView : UserControl
	{
		/// <summary>
		/// Per-pane state from the last ShowDiff, null until the first one; the background renderer
		/// holds the same object, and ScrollToLine updates its selected row.
		/// </summary>
		DiffViewState leftState;
		DiffViewState rightState;

		public TextDiffView()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
			// The line numbers follow the editors' scrolling.
			LeftEditor.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((sender, e) =>
				LeftLineNumbersScroll.ScrollToVerticalOffset(e.VerticalOffset)));
			RightEditor.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((sender, e) =>
				RightLineNumbersScroll.ScrollToVerticalOffset(e.VerticalOffset)));
		}

		TextDiffTab Tab => DataContext as TextDiffTab;

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Clearing the old tab's callbacks and handler stops a tab that is no longer bound
			// from driving this view.
			if (e.OldValue is TextDiffTab oldTab)
			{
				oldTab.refreshDiffAction = null;
				oldTab.scrollToLineAction = null;
				oldTab.focusLeftAction = null;
				oldTab.focusRightAction = null;
				oldTab.PropertyChanged -= OnTabPropertyChanged;
			}
			var tab = Tab;
			if (tab == null)
				return;
			// Callbacks are set before the diff is built, so any call the tab makes through them
			// during CreateDiff reaches this view.
			tab.refreshDiffAction = ShowDiff;
			tab.scrollToLineAction = ScrollToLine;
			tab.focusLeftAction = () => LeftEditor.Focus();
			tab.focusRightAction = () => RightEditor.Focus();
			tab.PropertyChanged += OnTabPropertyChanged;
			// A tab shown before its diff was built gets it now.
			if (tab.Diff == null)
				tab.CreateDiff();
			else
				ShowDiff();
		}

		void OnTabPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only SelectedLineNo is acted on; changes to other tab properties are ignored.
			if (e.PropertyName == nameof(TextDiffTab.SelectedLineNo))
				ScrollToLine(Tab.SelectedLineNo);
		}

		void ShowDiff()
		{
			var diff = Tab?.Diff;
			if (diff == null)
				return;
			leftState = Show(LeftEditor, LeftLineNumbers, new DiffDocumentModel(diff, false));
			rightState = Show(RightEditor, RightLineNumbers, new DiffDocumentModel(diff, true));
			if (Tab.SelectedLineNo > 0)
				ScrollToLine(Tab.SelectedLineNo);
		}

		DiffViewState Show(BindableAvalonEditor editor, TextBlock lineNumbers, DiffDocumentModel model)
		{
			var state = new DiffViewState(model) { SelectedLineNo = Tab.SelectedLineNo };
			editor.Text = model.Document.Text;
			editor.Options.ShowTabs = editor.Options.ShowSpaces = Tab.ButtonStateShowTabsAndWhitespaces;
			var renderers = editor.TextArea.TextView.BackgroundRenderers;
			// Renderers are cleared first, so repeated ShowDiff calls do not stack old ones.
			renderers.Clear();
			renderers.Add(new DiffLineRenderer(model));
			renderers.Add(new EditorBackgroundRenderer(editor, state));
			// One number line per piece, left blank for Imaginary padding, so numbers stay level
			// with the editor rows: a number, a padding row and a number give "1", "", "2".
			lineNumbers.Text = string.Join("\n",
				model.Pieces.Select(p => p.Type == ChangeType.Imaginary ? string.Empty : p.Position.ToString()));
			editor.TextArea.TextView.InvalidateVisual();
			return state;
		}

		/// <summary>lineNo is a row of both panes, padding rows included.</summary>
		void ScrollToLine(int lineNo)
		{
			// Both panes take the same row, since the padding keeps the two sides aligned row for
			// row.
			foreach (var (editor, state) in new[] { (LeftEditor, leftState), (RightEditor, rightState) })
			{
				if (state != null)
					state.SelectedLineNo = lineNo;
				// The editor scrolls once it has its layout: a text just set has none yet.
				Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => editor.ScrollToLine(lineNo)));
				// Redraws at once, so the renderers holding this state show the new selected row.
				editor.TextArea.TextView.InvalidateVisual();
			}
		}
	}
}
