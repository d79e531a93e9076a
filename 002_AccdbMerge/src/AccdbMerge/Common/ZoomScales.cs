using System;

namespace AccdbMerge.Common
{
    /// <summary>
    /// The zoom steps that Settings.Appearance.ZoomScaleIndex points into; index 0 is 100%.
    /// </summary>
    public static class ZoomScales
    {
        public static readonly double[] Scales = { 1.0, 1.1, 1.25, 1.5, 1.75, 2.0, 2.5, 3.0 };

        /// <summary>
        /// The scale of an index; an index outside the steps takes the nearest step.
        /// </summary>
        public static double ScaleOf(int index) => Scales[Math.Clamp(index, 0, Scales.Length - 1)];

        /// <summary>
        /// The index after a zoom step: a positive step zooms in, a negative one out, 0 goes back
        /// to 100%. The index stays within the steps.
        /// </summary>
        public static int Step(int index, int step) => step == 0 ? 0 : Math.Clamp(index + step, 0, Scales.Length - 1);
    }
}
