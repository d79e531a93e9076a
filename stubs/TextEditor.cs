// Stand-in for the ICSharpCode.AvalonEdit text editor, which no package registry here serves:
// a plain multi-line text box.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Utils;

namespace ICSharpCode.AvalonEdit
{
	public class TextEditor : Control
	{
		readonly TextBox textBox;
		readonly Grid host;

		static TextEditor()
		{
			// As in the real editor, focus given to the editor goes on to its text (the inner text box).
			FocusableProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(true));
			IsTabStopProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(false));
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);
			if (e.NewFocus == this)
			{
				Keyboard.Focus(textBox);
				e.Handled = true;
			}
		}

		public TextEditor()
		{
			textBox = EditorTextBox.Create();
			// The text view draws the background renderers behind the (transparent) text box.
			TextArea = new Editing.TextArea(textBox);
			TextArea.TextView.Options = Options;
			Options.PropertyChanged += (sender, e) => TextArea.TextView.InvalidateVisual();
			textBox.Background = Brushes.Transparent;
			host = new Grid();
			host.Children.Add(TextArea.TextView);
			host.Children.Add(textBox);
			AddLogicalChild(host);
			AddVisualChild(host);
			SetCurrentValue(FontFamilyProperty, EditorTextBox.MonospaceFont);
			textBox.TextChanged += (sender, e) =>
			{
				TextArea.TextView.InvalidateVisual();
				TextChanged?.Invoke(this, EventArgs.Empty);
			};
			textBox.AddHandler(ScrollViewer.ScrollChangedEvent,
				new ScrollChangedEventHandler((sender, e) => TextArea.TextView.InvalidateVisual()));
		}

		public Editing.TextArea TextArea { get; }

		public TextEditorOptions Options { get; } = new TextEditorOptions();

		public event EventHandler TextChanged;

		/// <summary>
		/// line is 1-based.
		/// </summary>
		public void ScrollToLine(int line)
		{
			if (line >= 1 && line <= textBox.LineCount)
				textBox.ScrollToLine(line - 1);
		}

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
			return host;
		}

		protected override IEnumerator LogicalChildren
		{
			get { return new object[] { host }.GetEnumerator(); }
		}

		protected override Size MeasureOverride(Size constraint)
		{
			host.Measure(constraint);
			return host.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			host.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}
	}
}

namespace ICSharpCode.AvalonEdit
{
	/// <summary>
	/// The options the program sets; the text view marks tabs and spaces while they are on.
	/// </summary>
	public class TextEditorOptions : INotifyPropertyChanged
	{
		bool showTabs;
		bool showSpaces;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool ShowTabs
		{
			get { return showTabs; }
			set { showTabs = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowTabs))); }
		}

		public bool ShowSpaces
		{
			get { return showSpaces; }
			set { showSpaces = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowSpaces))); }
		}
	}
}

namespace ICSharpCode.AvalonEdit.Editing
{
	public class TextArea
	{
		internal TextArea(TextBox textBox)
		{
			TextView = new Rendering.TextView(textBox);
		}

		public Rendering.TextView TextView { get; }
	}
}

namespace ICSharpCode.AvalonEdit.Utils
{
	/// <summary>
	/// The program imports this namespace.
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
