namespace AccdbMerge.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class QuickFilter : UserControl
    {
        /// <summary>
        /// Keeps the element that had focus before the filter opened, so focus can go back to it.
        /// </summary>
        private IInputElement previousFocus;
        /// <summary>
        /// These four registrations let XAML set the filter box's height, width, orientation and
        /// margin on each instance.
        /// </summary>
        public static readonly DependencyProperty TextBoxHeightProperty = System.Windows.DependencyProperty.Register("TextBoxHeight", typeof(int), typeof(QuickFilter));
        public static readonly DependencyProperty TextBoxWidthProperty = System.Windows.DependencyProperty.Register("TextBoxWidth", typeof(int), typeof(QuickFilter));
        /// <summary>
        /// Orientation picks whether the toggle and the text box sit next to each other or one
        /// above the other.
        /// </summary>
        public static readonly DependencyProperty ControlOrientationProperty = System.Windows.DependencyProperty.Register("ControlOrientation", typeof(Orientation), typeof(QuickFilter));
        public static readonly DependencyProperty FilterMarginProperty = System.Windows.DependencyProperty.Register("FilterMargin", typeof(int), typeof(QuickFilter));

        internal StackPanel filterPanel;
        internal ToggleButton toggleButton;
        internal StackPanel orientationPanel;
        internal TextBox filterTextBox;

        public int TextBoxHeight { get; set; }

        public int TextBoxWidth { get; set; }

        public Orientation ControlOrientation { get; set; }

        public int FilterMargin { get; set; }
    }
}
