/*
 * Brushes for new and changed items, read as static properties.
 */
namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Common;
    using System.Windows.Media;

    public static class PresenterTable
    {
        private static SolidColorBrush newColorBright;
        private static SolidColorBrush changedColorBright;

        /// <summary>
        /// New and changed brushes come from DiffColors on each read.
        /// </summary>
        public static SolidColorBrush NewColor => DiffColors.New;

        public static SolidColorBrush ChangedColor => DiffColors.Changed;

        /// <summary>Created on first read, on the UI thread.</summary>
        public static SolidColorBrush NewColorBright
        {
            get
            {
                // Each bright brush is made on first read and kept in its static field, so later
                // reads return the same instance.
                if (newColorBright == null)
                    newColorBright = new SolidColorBrush(Color.FromRgb(170, 255, 170));
                return newColorBright;
            }
        }

        public static SolidColorBrush ChangedColorBright
        {
            get
            {
                if (changedColorBright == null)
                    changedColorBright = new SolidColorBrush(Color.FromRgb(255, 136, 136));
                return changedColorBright;
            }
        }
    }
}
