/*
 * Panel that shows its children one at a time in an endless cycle. Each child stays in full view
 * for WaitDuration, then slides out along TransitionDirection while the next child slides in over
 * TransitionDuration. ArrangeOverride works out the positions from the time elapsed since
 * construction, and a per-frame CompositionTarget.Rendering handler triggers those re-arranges
 * while the panel is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// Een panel waarin de UI-elementen steeds ronddraaien.
    /// </summary>
    public class RotatingItemPanel : Panel
    {
        public RotatingItemPanel()
        {
            Initialized += RotatingItemPanel_Initialized;
        }

        /// <summary>
        /// De index van het element dat momenteel in beeld is.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return (int)GetValue(CurrentIndexProperty);
            }
            set
            {
                SetValue(CurrentIndexProperty, value);
            }
        }

        /// <summary>
        /// De richting van de animatie waarmee de elementen volgen of voorafgaan.
        /// </summary>
        public EDirection TransitionDirection
        {
            get
            {
                return (EDirection)GetValue(TransitionDirectionProperty);
            }
            set
            {
                SetValue(TransitionDirectionProperty, value);
            }
        }

        /// <summary>
        /// De tijdsduur van de animaties tussen twee elementen.
        /// </summary>
        public TimeSpan TransitionDuration
        {
            get
            {
                return (TimeSpan)GetValue(TransitionDurationProperty);
            }
            set
            {
                SetValue(TransitionDurationProperty, value);
            }
        }

        /// <summary>
        /// De tijdsduur in welke een element in beeld is voordat de animatie begint.
        /// </summary>
        public TimeSpan WaitDuration
        {
            get
            {
                return (TimeSpan)GetValue(WaitDurationProperty);
            }
            set
            {
                SetValue(WaitDurationProperty, value);
            }
        }

        /// <summary>
        /// No registration uses AffectsArrange, so changes show up through the per-frame
        /// re-arrange; CurrentIndex is only written by the panel, and setting it from outside moves
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty
            .Register(nameof(CurrentIndex), typeof(int), typeof(RotatingItemPanel), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty TransitionDirectionProperty = DependencyProperty
            .Register(nameof(TransitionDirection), typeof(EDirection), typeof(RotatingItemPanel), new FrameworkPropertyMetadata(EDirection.BottomToTop));
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty
            .Register(nameof(TransitionDuration), typeof(TimeSpan), typeof(RotatingItemPanel), new FrameworkPropertyMetadata(TimeSpan.FromMilliseconds(500)));
        public static readonly DependencyProperty WaitDurationProperty = DependencyProperty
            .Register(nameof(WaitDuration), typeof(TimeSpan), typeof(RotatingItemPanel), new FrameworkPropertyMetadata(TimeSpan.FromMilliseconds(1500)));

        private readonly DateTime _startTime = DateTime.Now;

        /// <summary>
        /// Writes CurrentIndex only when the centred index changes, so per-frame arranges do not
        /// call SetValue every time.
        /// </summary>
        private int InternalCurrentIndex
        {
            get
            {
                return _currentIndex;
            }
            set
            {
                if (_currentIndex != value)
                {
                    _currentIndex = value;
                    CurrentIndex = _currentIndex;
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var milliseconds = (int)((DateTime.Now - _startTime).TotalMilliseconds);

            var intTransitionDuration = (int)TransitionDuration.TotalMilliseconds;
            var intWaitDuration = (int)WaitDuration.TotalMilliseconds;
            // One cycle is the wait followed by the transition, 2000 ms with the defaults; the sum
            // must be at least 1 ms, or the modulo divides by zero.
            var intTotalDuration = intTransitionDuration + intWaitDuration;

            var intSlot = milliseconds % intTotalDuration;

            var intCount = InternalChildren.Count;

            var initialChildLocation = new Rect(0, 0, 0, 0);
            var runningLocation = new Rect(0, 0, finalSize.Width, finalSize.Height);
            var finishingLocation = runningLocation;
            var waitingLocation = initialChildLocation;

            var nextIndex = 0;
            var runningIndex = 0;
            var centerIndex = 0;

            // With fewer than two children all indices stay 0, and a single child just fills the
            // panel.
            if (intCount > 1)
            {
                // Each finished cycle moves on one child: at 3750 ms with the defaults and 3
                // children, runningIndex is 1, nextIndex is 2 and the slot is 1750.
                runningIndex = (milliseconds / intTotalDuration) % intCount;

                // Adding half the transition makes the centred index switch in mid-slide: (3750 +
                // 250) / 2000 = 2, so CurrentIndex already names the incoming child.
                centerIndex = ((milliseconds + (intTransitionDuration / 2)) / intTotalDuration) % intCount;

                nextIndex = (runningIndex + 1) % intCount;

                if (intSlot <= intWaitDuration)
                {
                    waitingLocation = initialChildLocation;
                    finishingLocation = runningLocation;
                }
                else
                {
                    // At slot 1750, progress is 250 / 500 = 0.5, so the running child moves half
                    // the vector out and the next child sits half the vector short of its place.
                    var progress = (double)(intSlot - intWaitDuration) / intTransitionDuration;
                    waitingLocation = runningLocation;
                    finishingLocation = runningLocation;

                    var animationVector = GetAnimationVector(finalSize);

                    waitingLocation.Offset((progress - 1) * animationVector);
                    finishingLocation.Offset(progress * animationVector);
                }
            }

            InternalCurrentIndex = centerIndex;

            for (var i = 0; i < InternalChildren.Count; i++)
            {
                var element = InternalChildren[i];

                if (i == runningIndex)
                {
                    element.Arrange(finishingLocation);
                }
                else if (i == nextIndex)
                {
                    element.Arrange(waitingLocation);
                }
                else
                {
                    // Every other child gets an empty rectangle at the origin.
                    element.Arrange(initialChildLocation);
                }
            }

            return base.ArrangeOverride(finalSize);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The base implementation reports a zero desired size, so the panel's size comes from
            // the space its parent gives it.
            foreach (UIElement element in InternalChildren)
            {
                element.Measure(availableSize);
            }

            return base.MeasureOverride(availableSize);
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            var milliseconds = (int)((DateTime.Now - _startTime).TotalMilliseconds);

            var intTransitionDuration = (int)TransitionDuration.TotalMilliseconds;
            var intWaitDuration = (int)WaitDuration.TotalMilliseconds;
            var intTotalDuration = intTransitionDuration + intWaitDuration;

            var intSlot = milliseconds % intTotalDuration;

            var threshold = 100;

            // A frame is skipped only if the slot is at most 100 ms and also within 100 ms of
            // WaitDuration; with the default 1500 ms wait no slot meets both.
            if (intSlot > threshold || intSlot < intWaitDuration - threshold)
            {

                InvalidateArrange();
            }
        }

        private int _currentIndex;

        private Vector GetAnimationVector(Size finalSize)
        {
            // Positive Y moves elements down in WPF coordinates; any direction not listed gets an
            // upward vector.
            switch (TransitionDirection)
            {
                case EDirection.LeftToRight:
                    return new Vector(finalSize.Width, 0);
                case EDirection.RightToLeft:
                    return new Vector(-finalSize.Width, 0);
                case EDirection.BottomToTop:
                    return new Vector(0, finalSize.Height);
                default:
                    return new Vector(0, -finalSize.Height);
            }
        }

        private void RotatingItemPanel_Initialized(object sender, EventArgs e)
        {
            // The handler removes itself, so this wiring happens once per instance.
            Initialized -= RotatingItemPanel_Initialized;
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            Loaded += (s, args) =>
            {
                // Removing before adding leaves a single subscription when Loaded follows
                // initialization or fires again after an unload.
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            };
            // CompositionTarget.Rendering is static, so detaching here stops the per-frame work
            // while the panel is out of the tree.
            Unloaded += (s, args) => CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }
    }
}
