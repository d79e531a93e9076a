// Stand-in for the ICSharpCode.AvalonEdit rendering types, which no package registry here serves.
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Rendering
{
	/// <summary>
	/// Lies behind the editor's text box and draws the background renderers at its line positions.
	/// </summary>
	public class TextView : FrameworkElement
	{
		readonly TextBox textBox;

		internal TextView(TextBox textBox)
		{
			this.textBox = textBox;
		}

		public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new List<IBackgroundRenderer>();

		internal TextEditorOptions Options { get; set; }

		public double DefaultLineHeight
		{
			get
			{
				if (textBox.LineCount > 0)
				{
					var rect = textBox.GetRectFromCharacterIndex(0);
					if (!rect.IsEmpty && rect.Height > 0)
						return rect.Height;
				}
				return 16;
			}
		}

		public Vector ScrollOffset
		{
			get { return new Vector(textBox.HorizontalOffset, textBox.VerticalOffset); }
		}

		/// <summary>
		/// The top of a line (1-based), before scrolling.
		/// </summary>
		public double GetVisualTopByDocumentLine(int line)
		{
			if (line >= 1 && line <= textBox.LineCount)
			{
				int index = textBox.GetCharacterIndexFromLineIndex(line - 1);
				var rect = index < 0 ? Rect.Empty : textBox.GetRectFromCharacterIndex(index);
				if (!rect.IsEmpty)
					return rect.Top + ScrollOffset.Y;
			}
			return (line - 1) * DefaultLineHeight;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			foreach (var renderer in BackgroundRenderers)
				renderer.Draw(this, drawingContext);
			if (Options == null || !(Options.ShowTabs || Options.ShowSpaces))
				return;
			// Tabs and spaces of the lines in view are marked where the text box lays them out.
			int first = textBox.GetFirstVisibleLineIndex(), last = textBox.GetLastVisibleLineIndex();
			if (first < 0 || last < first)
				return;
			var typeface = new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch);
			int end = textBox.GetCharacterIndexFromLineIndex(last) + textBox.GetLineLength(last);
			string text = textBox.Text;
			for (int i = textBox.GetCharacterIndexFromLineIndex(first); i < end; i++)
			{
				char c = text[i];
				string mark = c == '\t' && Options.ShowTabs ? "\u2192" : c == ' ' && Options.ShowSpaces ? "\u00B7" : null;
				var rect = mark == null ? Rect.Empty : textBox.GetRectFromCharacterIndex(i);
				if (!rect.IsEmpty)
					drawingContext.DrawText(new FormattedText(mark, CultureInfo.CurrentUICulture,
						FlowDirection.LeftToRight, typeface, textBox.FontSize, Brushes.Gray,
						VisualTreeHelper.GetDpi(this).PixelsPerDip), rect.TopLeft);
			}
		}
	}

	public interface IBackgroundRenderer
	{
		void Draw(TextView textView, DrawingContext drawingContext);
	}
}
