// Stand-in for the ICSharpCode.AvalonEdit rendering types, which no package registry here serves.
// The program's diff renderers implement IBackgroundRenderer: a renderer names the layer it
// draws on and draws into a DrawingContext for a TextView.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
	/// <summary>
	/// The layers of a text view, from back to front.
	/// </summary>
	public enum KnownLayer
	{
		Background,
		Selection,
		Text,
		Caret
	}

	/// <summary>
	/// The element that draws an editor's text: here it lies behind the editor's text box and
	/// draws the background renderers at the box's line positions.
	/// </summary>
	public class TextView : FrameworkElement
	{
		readonly TextBox textBox;

		public TextView()
		{
		}

		internal TextView(TextBox textBox)
		{
			this.textBox = textBox;
		}

		public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new List<IBackgroundRenderer>();

		public TextDocument Document { get; set; } = new TextDocument();

		/// <summary>
		/// The height of one line of text.
		/// </summary>
		public double DefaultLineHeight
		{
			get
			{
				if (textBox != null && textBox.LineCount > 0)
				{
					var rect = textBox.GetRectFromCharacterIndex(0);
					if (!rect.IsEmpty && rect.Height > 0)
						return rect.Height;
				}
				return 16;
			}
		}

		/// <summary>
		/// How far the text is scrolled.
		/// </summary>
		public Vector ScrollOffset
		{
			get { return textBox == null ? new Vector() : new Vector(textBox.HorizontalOffset, textBox.VerticalOffset); }
		}

		/// <summary>
		/// The top of a line (1-based) in the document, before scrolling.
		/// </summary>
		public double GetVisualTopByDocumentLine(int line)
		{
			if (textBox != null && line >= 1 && line <= textBox.LineCount)
			{
				int index = textBox.GetCharacterIndexFromLineIndex(line - 1);
				var rect = index < 0 ? Rect.Empty : textBox.GetRectFromCharacterIndex(index);
				if (!rect.IsEmpty)
					return rect.Top + ScrollOffset.Y;
			}
			return (line - 1) * DefaultLineHeight;
		}

		public void InvalidateLayer(KnownLayer knownLayer)
		{
			InvalidateVisual();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			foreach (var renderer in BackgroundRenderers)
				renderer.Draw(this, drawingContext);
		}
	}

	/// <summary>
	/// Draws behind or over the text of a TextView. The program's renderer classes are
	/// still declarations only, so the members have defaults: the background layer, drawing nothing.
	/// </summary>
	public interface IBackgroundRenderer
	{
		KnownLayer Layer
		{
			get { return KnownLayer.Background; }
		}

		void Draw(TextView textView, DrawingContext drawingContext)
		{
		}
	}
}
