/*
 * Shared colours for marking diff states, in two parallel sets. WPF brushes for rows are created
 * on first read and then cached in static fields. System.Drawing colours and brushes for GDI+
 * painting are built at type initialization. Matching states use the same RGB values in both sets;
 * for example, Changed is 255,187,187 both as a WPF brush and as DrwChanged. Gradient brushes
 * blend two state colours for the combined states their names give, and the grayscale members hold
 * step sizes and colour tables for grayscale.
 */
using System.Collections.Generic;
using GarmeZo.Dal;
using GarmeZo.LocalCache;

namespace GarmeZo.Common
{
    public static partial class DiffColors
    {
        /// <summary>
        /// Backing fields for the lazily built WPF brushes; each stays null until its property is
        /// first read.
        /// </summary>
        private static System.Windows.Media.SolidColorBrush changed;
        private static System.Windows.Media.SolidColorBrush changedSource;
        private static System.Windows.Media.SolidColorBrush inactive;
        private static System.Windows.Media.SolidColorBrush @new;
        private static System.Windows.Media.SolidColorBrush moved;
        private static System.Windows.Media.SolidColorBrush rowDefault;
        private static System.Windows.Media.LinearGradientBrush movedToChanged;
        private static System.Windows.Media.LinearGradientBrush movedToChangedGrayscale;
        private static System.Windows.Media.LinearGradientBrush newToChanged;

        /// <summary>
        /// Same RGB values as the WPF Default, Changed, ChangedSource, New and Inactive brushes;
        /// keep each pair in step when changing a colour.
        /// </summary>
        public static System.Drawing.Color DrwDefault = System.Drawing.Color.FromArgb(255, 255, 255);
        public static System.Drawing.Color DrwChanged = System.Drawing.Color.FromArgb(255, 187, 187);
        public static System.Drawing.Color DrwChangedSource = System.Drawing.Color.FromArgb(255, 221, 221);
        public static System.Drawing.Color DrwNew = System.Drawing.Color.FromArgb(221, 255, 221);
        public static System.Drawing.Color DrwInactive = System.Drawing.Color.FromArgb(238, 238, 238);
        public static System.Drawing.SolidBrush ScrollDefault = new System.Drawing.SolidBrush(System.Drawing.Color.White);
        /// <summary>
        /// Static fields initialize in textual order, so these brushes must stay below the Drw
        /// colours they read; placed above them, they would get an empty colour.
        /// </summary>
        public static System.Drawing.SolidBrush ScrollNew = new System.Drawing.SolidBrush(DrwNew);
        public static System.Drawing.SolidBrush ScrollInactive = new System.Drawing.SolidBrush(DrwInactive);
        public static System.Drawing.SolidBrush ScrollChanged = new System.Drawing.SolidBrush(DrwChanged);
        /// <summary>
        /// The mixed and expand marks have their own colours, with no row colour counterpart.
        /// </summary>
        public static System.Drawing.SolidBrush ScrollNewAndChanged = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(204, 121, 230));
        public static System.Drawing.SolidBrush ScrollExpand = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(192, 55, 55));

        public static System.Windows.Media.SolidColorBrush Default
        {
            get
            {
                // Created once, on first read; later reads return the same brush object, so a
                // change made to it through one reader shows everywhere.
                if (rowDefault == null)
                    rowDefault = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                return rowDefault;
            }
        }
        public static System.Windows.Media.SolidColorBrush Changed
        {
            get
            {
                if (changed == null)
                    changed = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 187, 187));
                return changed;
            }
        }
        public static System.Windows.Media.SolidColorBrush ChangedSource
        {
            get
            {
                if (changedSource == null)
                    changedSource = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 221, 221));
                return changedSource;
            }
        }
        public static System.Windows.Media.SolidColorBrush New
        {
            get
            {
                if (@new == null)
                    @new = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(221, 255, 221));
                return @new;
            }
        }
        public static System.Windows.Media.SolidColorBrush Inactive
        {
            get
            {
                if (inactive == null)
                    inactive = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(238, 238, 238));
                return inactive;
            }
        }
        public static System.Windows.Media.SolidColorBrush Moved
        {
            get
            {
                // Moved has no System.Drawing counterpart.
                if (moved == null)
                    moved = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(200, 200, 255));
                return moved;
            }
        }
        public static System.Windows.Media.LinearGradientBrush NewToChanged
        {
            get
            {
                if (newToChanged == null)
                {
                    // Runs from the New colour to the Changed colour.
                    newToChanged = CreateBrush(System.Windows.Media.Color.FromRgb(221, 255, 221),
                        System.Windows.Media.Color.FromRgb(255, 187, 187));
                }
                return newToChanged;
            }
        }
        public static System.Windows.Media.LinearGradientBrush MovedToChanged
        {
            get
            {
                if (movedToChanged == null)
                {
                    movedToChanged = CreateBrush(System.Windows.Media.Color.FromRgb(200, 200, 255),
                        System.Windows.Media.Color.FromRgb(255, 187, 187));
                }
                return movedToChanged;
            }
        }
        public static System.Windows.Media.LinearGradientBrush MovedToChangedGrayscale
        {
            get
            {
                if (movedToChangedGrayscale == null)
                {
                    // Two light greys take the place of the moved and changed colours.
                    movedToChangedGrayscale = CreateBrush(System.Windows.Media.Color.FromRgb(242, 242, 242),
                        System.Windows.Media.Color.FromRgb(222, 222, 222));
                }
                return movedToChangedGrayscale;
            }
        }

        private static System.Windows.Media.LinearGradientBrush CreateBrush(System.Windows.Media.Color from,
            System.Windows.Media.Color to)
        {
            // An angle of 0 makes the gradient run horizontally, from the first colour at the left
            // to the second at the right.
            return new System.Windows.Media.LinearGradientBrush(from, to, 0.0);
        }

        // グレースケール用の色リスト
        public const int GrayScaleDelta = 15;
        /// <summary>
        /// Multiples of the 15 step: 30 and 45.
        /// </summary>
        public const int GrayScaleDeltaX2 = GrayScaleDelta * 2;
        public const int GrayScaleDeltaX3 = GrayScaleDelta * 3;
        /// <summary>
        /// Tables keyed by a WPF colour to a brush, and by a GDI+ colour to a colour, one table per
        /// step; they are declared here without a value.
        /// </summary>
        public static Dictionary<System.Windows.Media.Color, System.Windows.Media.SolidColorBrush> GrayScaleColors;
        public static Dictionary<System.Drawing.Color, System.Drawing.Color> DrwGrayScaleColors;
        public static Dictionary<System.Drawing.Color, System.Drawing.Color> DrwGrayScaleColorsX2;
        public static Dictionary<System.Drawing.Color, System.Drawing.Color> DrwGrayScaleColorsX3;
    }
}
