using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace LanviRo.Desktop
{
    /// <summary>
    /// Animates a GridLength, such as a row height, from From to To. The value moves in the unit
    /// of To; both ends are read as plain numbers.
    /// </summary>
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

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue,
                                               AnimationClock animationClock)
        {
            double progress = animationClock.CurrentProgress.GetValueOrDefault();
            double from = From.Value;
            double to = To.Value;

            return new GridLength(from + (to - from) * progress, To.GridUnitType);
        }
    }
}
