/*
 * AvalonEdit text editor whose text is exposed as a bindable dependency property. Typing pushes
 * the editor's text into the property, and a new property value is written into the editor. A flag
 * and equality checks keep the two directions from feeding each other.
 */
using System.ComponentModel;
using System.Windows;
using ICSharpCode.AvalonEdit;

namespace AccdbMerge.View
{
    public class BindableAvalonEditor : TextEditor, INotifyPropertyChanged
    {
        /// <summary>
        /// Two-way by default and empty at the start, so a binding in markup needs no Mode.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BindableAvalonEditor),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnTextPropertyChanged));

        /// <summary>Set while the editor's own text is handed to the bound property, so it is not written back.</summary>
        bool isUpdatingFromEditor;

        public BindableAvalonEditor()
        {
            // What the user types goes to the bound property.
            base.TextChanged += (sender, e) =>
            {
                // Right after the property has set the editor text, the two already match, so
                // nothing is written back.
                if (base.Text == (string)GetValue(TextProperty))
                    return;
                isUpdatingFromEditor = true;
                try
                {
                    // SetCurrentValue keeps any binding on the property in place, whereas SetValue
                    // would replace it with a local value.
                    SetCurrentValue(TextProperty, base.Text);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
                }
                finally
                {
                    isUpdatingFromEditor = false;
                }
            };
        }

        static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (BindableAvalonEditor)d;
            // Skips values that came from the editor itself and values equal to the current text,
            // so a round trip does not reassign the editor's text.
            if (!editor.isUpdatingFromEditor && ((TextEditor)editor).Text != (string)e.NewValue)
                ((TextEditor)editor).Text = (string)e.NewValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public new string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
            }
        }
    }
}
