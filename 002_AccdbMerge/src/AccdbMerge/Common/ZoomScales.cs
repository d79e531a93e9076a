/*
 * Maps zoom steps to scale factors; indexes out of range clamp to the ends, so 1.0 is the lowest
 * scale and 3.0 the highest.
 */
using System;

namespace AccdbMerge.Common
{
    /// <summary>Index 0 is 100%.</summary>
    public static class ZoomScales
    {
        public static readonly double[] Scales = { 1.0, 1.1, 1.25, 1.5, 1.75, 2.0, 2.5, 3.0 };

        public static double ScaleOf(int index) => Scales[Math.Clamp(index, 0, Scales.Length - 1)];

        /// <summary>
        /// A zero step returns index 0 (100%), not the current index; from index 6, a step of 5
        /// clamps to 7.
        /// </summary>
        public static int Step(int index, int step) => step == 0 ? 0 : Math.Clamp(index + step, 0, Scales.Length - 1);
    }
}
