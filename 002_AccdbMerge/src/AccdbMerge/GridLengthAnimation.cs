/*
 * Animates a GridLength between From and To, so grid rows and columns can be animated by
 * storyboards. From and To are dependency properties. On each frame the clock's progress blends
 * their numeric values linearly, and the result always takes To's unit, so From's unit is ignored.
 * CreateInstanceCore gives WPF a new instance when it clones the timeline, as every Freezable
 * requires.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace AccdbMerge
{
    /// <summary>Star and Auto lengths are animated by their value in their own unit.</summary>
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public override Type TargetPropertyType => typeof(GridLength);

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue,
            AnimationClock animationClock)
        {
            // A clock with no current progress counts as finished, which gives To.
            var progress = animationClock.CurrentProgress ?? 1.0;
            var from = From.Value;
            var to = To.Value;
            // From 100 to 300 pixels at progress 0.25 gives 100 + 200 × 0.25 = 150 pixels.
            return new GridLength(from + (to - from) * progress, To.GridUnitType);
        }

        public static GridLength GetCurrentValue(GridLength target)
        {
            // Returns a copy of the given length unchanged; no clock is involved.
            return new GridLength(target.Value, target.GridUnitType);
        }
    }
}
