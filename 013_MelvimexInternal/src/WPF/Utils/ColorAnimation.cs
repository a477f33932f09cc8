/*
 * Provides attached properties that animate a SolidColorBrush. Setting ReferenceColor on an
 * element moves the brush in its AnimatedBrush from the brush's current color to the reference
 * color over AnimationDuration, 333 ms by default. Each animation is a ColorAnimator that updates
 * the brush once per rendered frame through CompositionTarget.Rendering. A static list under a
 * lock holds the running animators, and finished ones are pruned whenever ReferenceColor changes.
 * A new change on the same element replaces its animator, while a brush already animated for
 * another element is left alone with a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.WPF.Utils
{
    public static class ColorAnimation
    {
        public static readonly DependencyProperty AnimatedBrushProperty = DependencyProperty.RegisterAttached(
            "AnimatedBrush",
            typeof(Brush),
            typeof(ColorAnimation),
            new PropertyMetadata());

        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.RegisterAttached(
            "AnimationDuration",
            typeof(TimeSpan),
            typeof(ColorAnimation),
            new PropertyMetadata(TimeSpan.FromMilliseconds(333)));

        public static readonly DependencyProperty ReferenceColorProperty = DependencyProperty.RegisterAttached(
            "ReferenceColor",
            typeof(Color),
            typeof(ColorAnimation),
            new PropertyMetadata(OnReferenceColorPropertyChanged));

        private static readonly List<ColorAnimator> _data = [];

        public static Brush GetAnimatedBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(AnimatedBrushProperty);
        }

        public static TimeSpan GetAnimationDuration(DependencyObject obj)
        {
            return (TimeSpan)obj.GetValue(AnimationDurationProperty);
        }

        public static Color GetReferenceColor(DependencyObject obj)
        {
            return (Color)obj.GetValue(ReferenceColorProperty);
        }

        public static void SetAnimatedBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(AnimatedBrushProperty, value);
        }

        public static void SetAnimationDuration(DependencyObject obj, TimeSpan value)
        {
            obj.SetValue(AnimationDurationProperty, value);
        }

        public static void SetReferenceColor(DependencyObject obj, Color value)
        {
            obj.SetValue(ReferenceColorProperty, value);
        }

        /// <summary>
        /// The order matters: prune first, then remove this element's own animator, then check the
        /// brush. This way the element's previous animation does not count as a conflict with its
        /// new one.
        /// </summary>
        private static void OnReferenceColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            lock (_data)
            {
                var invalids = _data.Where(c => !c.IsActive).ToList();
                foreach (var invalid in invalids)
                {
                    _ = _data.Remove(invalid);
                }

                var animator = _data.Find(c => c.HasReference(d));
                if (animator != null)
                {
                    animator.Dispose();
                    _ = _data.Remove(animator);
                }

                if (!_data.Any(c => c.HasBrushReference(d)))
                {
                    // An animator that did not start, because the colors match or the duration is
                    // not positive, is dropped rather than stored.
                    var instance = new ColorAnimator(d);
                    if (instance.IsActive)
                    {
                        _data.Add(instance);
                    }
                }
                else
                {
                    MelvimexCore.Get<ILogger>()?.LogMessage(@"Only a single brush animation", ELogLevel.Warning, filename: nameof(OnReferenceColorPropertyChanged), lineNumber: 183);
                }
            }
        }

        /// <summary>
        /// Holds the element and the brush only weakly, so a running animation keeps neither alive.
        /// Losing the element ends the animation on the next frame.
        /// </summary>
        private class ColorAnimator : IDisposable
        {
            private readonly WeakReference<SolidColorBrush> _brush;
            private readonly DateTime _end;
            private readonly DateTime _start;
            private readonly WeakReference<DependencyObject> _target;
            private Color _from;
            private Color _to;
            /// <summary>
            /// Starts as true, so an animator whose constructor never subscribes reports IsActive
            /// false and Dispose does nothing.
            /// </summary>
            private bool _disposed = true;

            public ColorAnimator(DependencyObject target)
            {
                _target = new WeakReference<DependencyObject>(target);

                var brush = ColorAnimation.GetAnimatedBrush(target) as SolidColorBrush;
                _brush = new WeakReference<SolidColorBrush>(brush);

                // With no SolidColorBrush the start color is black; the first frame then finds no
                // brush and disposes.
                _from = brush == null ? Color.FromRgb(0, 0, 0) : brush.Color;
                _to = ColorAnimation.GetReferenceColor(target);

                var duration = ColorAnimation.GetAnimationDuration(target);
                if (_from != _to && duration.TotalMilliseconds > 0)
                {
                    _start = DateTime.Now;
                    _end = _start + duration;
                    _disposed = false;
                    CompositionTarget.Rendering += CompositionTarget_Rendering;
                }
            }

            public bool IsActive => !_disposed;

            public void Dispose()
            {
                if (!_disposed)
                {
                    CompositionTarget.Rendering -= CompositionTarget_Rendering;
                    _disposed = true;
                }
            }

            public bool HasBrushReference(DependencyObject target)
            {
                var tgt = ColorAnimation.GetAnimatedBrush(target) as SolidColorBrush;
                return _brush.TryGetTarget(out SolidColorBrush brushReference) && tgt == brushReference;
            }

            public bool HasReference(DependencyObject target)
            {
                return _target.TryGetTarget(out DependencyObject targetReference) && targetReference == target;
            }

            /// <summary>
            /// Ease-in curve: 0 at phase 0, 1 at phase 1, and 1 - sin(π/4) ≈ 0.29 at phase 0.5, so
            /// the color starts slowly and speeds up.
            /// </summary>
            private static double Easing(double phase)
            {
                return 1 - Math.Sin(Math.PI / 2 * (1 - phase));
            }

            private void CompositionTarget_Rendering(object sender, EventArgs e)
            {
                if (_target.TryGetTarget(out DependencyObject targetReference))
                {
                    var totalAnimationTime = _end - _start;
                    var currentTickTime = DateTime.Now - _start;
                    // Frames with no positive elapsed time are skipped without any change.
                    if (currentTickTime.TotalMilliseconds > 0)
                    {
                        // Once past the end, the brush gets exactly the target color, so
                        // interpolation rounding never leaves it short, and the animator
                        // unsubscribes.
                        if (currentTickTime > totalAnimationTime || totalAnimationTime.TotalMilliseconds <= 0)
                        {
                            if (ColorAnimation.GetAnimatedBrush(targetReference) is SolidColorBrush solidColorBrush)
                            {
                                try
                                {
                                    solidColorBrush.Color = _to;
                                }
                                catch (Exception ex)
                                {
                                    MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Warning, filename: nameof(CompositionTarget_Rendering), lineNumber: 99);
                                }
                            }

                            Dispose();
                        }
                        else
                        {
                            if (ColorAnimation.GetAnimatedBrush(targetReference) is SolidColorBrush solidColorBrush)
                            {
                                // Example with 333 ms: at 100 ms progress ≈ 0.30 and Easing gives
                                // 1 - sin(π/2 × 0.70) ≈ 0.11. The color is then about 11% of the
                                // way from _from to _to, computed channel by channel.
                                var progress = currentTickTime.TotalMilliseconds / totalAnimationTime.TotalMilliseconds;
                                var newColor = _from + ((_to - _from) * (float)Easing(progress));

                                // Setting the color can fail, for example on a frozen brush. The
                                // failure is logged as a warning and the next frame tries again.
                                try
                                {
                                    solidColorBrush.Color = newColor;
                                }
                                catch (Exception ex)
                                {
                                    MelvimexCore.Get<ILogger>()?.LogException(ex, ELogLevel.Warning, filename: nameof(CompositionTarget_Rendering), lineNumber: 116);
                                }
                            }
                            else
                            {
                                // The element no longer has a SolidColorBrush, so the animation
                                // stops.
                                Dispose();
                            }
                        }
                    }
                }
                else
                {
                    Dispose();
                }
            }
        }
    }
}
