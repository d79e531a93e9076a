/*
 * Provides a filter text box whose height, width, orientation and margin are dependency properties
 * for XAML to set or bind. When the box becomes visible it remembers which element held keyboard
 * focus and moves focus into itself. When it is hidden again, focus goes back to that element.
 * previousFocus is the only state carried from the showing half of that handler to the hiding
 * half.
 */
namespace AccdbMerge.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public partial class QuickFilter : UserControl
    {
        private IInputElement previousFocus;
        /// <summary>
        /// These properties are registered without metadata, so their defaults are the type
        /// defaults: 0 for the int properties and Orientation.Horizontal for ControlOrientation.
        /// </summary>
        public static readonly DependencyProperty TextBoxHeightProperty = System.Windows.DependencyProperty.Register("TextBoxHeight", typeof(int), typeof(QuickFilter));
        public static readonly DependencyProperty TextBoxWidthProperty = System.Windows.DependencyProperty.Register("TextBoxWidth", typeof(int), typeof(QuickFilter));
        public static readonly DependencyProperty ControlOrientationProperty = System.Windows.DependencyProperty.Register("ControlOrientation", typeof(Orientation), typeof(QuickFilter));
        public static readonly DependencyProperty FilterMarginProperty = System.Windows.DependencyProperty.Register("FilterMargin", typeof(int), typeof(QuickFilter));

        public QuickFilter()
        {
            InitializeComponent();
        }

        public int TextBoxHeight { get => (int)GetValue(TextBoxHeightProperty); set => SetValue(TextBoxHeightProperty, value); }

        public int TextBoxWidth { get => (int)GetValue(TextBoxWidthProperty); set => SetValue(TextBoxWidthProperty, value); }

        public Orientation ControlOrientation { get => (Orientation)GetValue(ControlOrientationProperty);
            set => SetValue(ControlOrientationProperty, value); }

        public int FilterMargin { get => (int)GetValue(FilterMarginProperty); set => SetValue(FilterMarginProperty, value); }

        private void FilterTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                previousFocus = Keyboard.FocusedElement;
                // Focus is queued on the Dispatcher rather than called at once, because while
                // IsVisibleChanged is running the box may not yet be able to take focus.
                Dispatcher.BeginInvoke(new System.Action(() => filterTextBox.Focus()));
            }
            else if (previousFocus != null)
            {
                previousFocus.Focus();
                // Clearing the field means a later hide cannot send focus back to an element
                // remembered earlier.
                previousFocus = null;
            }
        }
    }
}
