/*
 * A user control that shows a path string in its label and keeps the same string in a dependency
 * property.
 */
namespace AccdbMerge.GarmeZo.View
{
    public partial class PathBlock : System.Windows.Controls.UserControl
    {
        public PathBlock()
        {
            InitializeComponent();
        }

        public static readonly System.Windows.DependencyProperty PathProperty = System.Windows.DependencyProperty.Register("Path", typeof(string), typeof(PathBlock), null);
        /// <summary>
        /// Allows to set path as string
        /// </summary>
        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set
            {
                SetValue(PathProperty, value);
                // Mirrors the new value into the label, so after this setter Path and the label
                // text hold the same string.
                _lblContainer.Text = value;
            }
        }
    }
}
