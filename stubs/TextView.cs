// Stand-in for the ICSharpCode.AvalonEdit rendering types, which no package registry here serves.
// The program's diff renderers implement IBackgroundRenderer: a renderer names the layer it
// draws on and draws into a DrawingContext for a TextView.
using System.Windows;
using System.Windows.Media;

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
	/// The element that draws an editor's text.
	/// </summary>
	public class TextView : FrameworkElement
	{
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
