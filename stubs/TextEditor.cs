// Stand-in for the ICSharpCode.AvalonEdit text editor, which no package registry here serves.
// The program derives its bindable editor from TextEditor and reads and writes its Text; this
// editor shows that text in a plain multi-line text box that the user can edit.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Utils;

namespace ICSharpCode.AvalonEdit
{
	/// <summary>
	/// A control that shows its text in a monospaced, editable, scrolling text box.
	/// </summary>
	public class TextEditor : Control
	{
		readonly TextBox textBox;

		static TextEditor()
		{
			// Focus goes straight to the inner text box.
			FocusableProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(false));
		}

		public TextEditor()
		{
			textBox = EditorTextBox.Create();
			AddLogicalChild(textBox);
			AddVisualChild(textBox);
			SetCurrentValue(FontFamilyProperty, EditorTextBox.MonospaceFont);
		}

		/// <summary>
		/// The text shown in the editor, including the user's edits.
		/// </summary>
		public string Text
		{
			get { return textBox.Text; }
			set { textBox.Text = value ?? string.Empty; }
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index != 0)
				throw new ArgumentOutOfRangeException(nameof(index));
			return textBox;
		}

		protected override IEnumerator LogicalChildren
		{
			get { return new object[] { textBox }.GetEnumerator(); }
		}

		protected override Size MeasureOverride(Size constraint)
		{
			textBox.Measure(constraint);
			return textBox.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			textBox.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}
	}
}

namespace ICSharpCode.AvalonEdit.Utils
{
	/// <summary>
	/// Builds the text box inside TextEditor. (The program imports this namespace.)
	/// </summary>
	internal static class EditorTextBox
	{
		internal static readonly FontFamily MonospaceFont = new FontFamily("Global Monospace");

		internal static TextBox Create()
		{
			return new TextBox
			{
				AcceptsReturn = true,
				AcceptsTab = true,
				TextWrapping = TextWrapping.NoWrap,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto
			};
		}
	}
}
