/*
 * Attached properties that animate the color of a SolidColorBrush toward a target color. Setting
 * ReferenceColor on an element creates a ColorAnimator. Each rendered frame it moves the brush in
 * AnimatedBrush from its color at that moment toward the reference color over AnimationDuration,
 * 333 ms by default. A static list, guarded by a lock, keeps the running animators: one per
 * element, and no two driving the same brush. Animators hold the element and brush through weak
 * references and unsubscribe from CompositionTarget.Rendering when they finish, lose their target
 * or brush, or are replaced.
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
		public static readonly DependencyProperty AnimatedBrushProperty
			= DependencyProperty.RegisterAttached("AnimatedBrush", typeof(Brush), typeof(ColorAnimation),
				new PropertyMetadata());

		public static readonly DependencyProperty AnimationDurationProperty
			= DependencyProperty.RegisterAttached("AnimationDuration", typeof(TimeSpan),
				typeof(ColorAnimation), new PropertyMetadata(TimeSpan.FromMilliseconds(333.0)));

		public static readonly DependencyProperty ReferenceColorProperty
			= DependencyProperty.RegisterAttached("ReferenceColor",
				typeof(System.Windows.Media.Color), typeof(ColorAnimation),
				new PropertyMetadata(OnReferenceColorPropertyChanged));

		private static readonly List<ColorAnimator> _data = new List<ColorAnimator>();

		public static Brush GetAnimatedBrush(DependencyObject obj)
		{
			return (Brush)obj.GetValue(AnimatedBrushProperty);
		}

		public static TimeSpan GetAnimationDuration(DependencyObject obj)
		{
			return (TimeSpan)obj.GetValue(AnimationDurationProperty);
		}

		public static System.Windows.Media.Color GetReferenceColor(DependencyObject obj)
		{
			return (System.Windows.Media.Color)obj.GetValue(ReferenceColorProperty);
		}

		public static void SetAnimatedBrush(DependencyObject obj, Brush value)
		{
			obj.SetValue(AnimatedBrushProperty, value);
		}

		public static void SetAnimationDuration(DependencyObject obj, TimeSpan value)
		{
			obj.SetValue(AnimationDurationProperty, value);
		}

		public static void SetReferenceColor(DependencyObject obj, System.Windows.Media.Color value)
		{
			obj.SetValue(ReferenceColorProperty, value);
		}

		private static void OnReferenceColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			lock (_data)
			{
				// Drops animators that have finished or stopped, so the list holds only running
				// ones.
				var cToRemove = _data.Where(c => !c.IsActive).ToList();
				foreach (var aToRemove in cToRemove)
				{
					_data.Remove(aToRemove);
				}

				// A new reference color on the same element stops its running animation. The new
				// one then starts from whatever color the brush has reached.
				var item = _data.Find(c => c.HasReference(d));
				if (item !=(object)null)
				{
					item.Dispose();
					_data.Remove(item);
				}

				// If another element's animator already drives this brush, no second animation
				// starts and only a debug message is logged.
				if (!_data.Any(c => c.HasBrushReference(d)))
				{
					var c = new ColorAnimator(d);
					// Animators that did not start, because the colors already match or the
					// duration is not positive, are not kept.
					if (c.IsActive)
					{
						_data.Add(c);
					}
				}
				else
				{
					MelvimexCore.Get<ILogger>()
						?.LogMessage("Only a single brush animation", ELogLevel.Debug);
				}
			}
		}

		private class ColorAnimator : IDisposable
		{
			private readonly WeakReference<SolidColorBrush> _brush;
			private readonly DateTime _end;
			private readonly DateTime _start;
			private readonly WeakReference<DependencyObject> _target;

			private System.Windows.Media.Color _from;
			private System.Windows.Media.Color _to;

			public bool IsActive { get => !_disposed; }
			/// <summary>
			/// Starts as true, so an animator counts as active only if the constructor subscribed
			/// to Rendering.
			/// </summary>
			private bool _disposed = true;
			public ColorAnimator(DependencyObject target)
			{
				_target = new WeakReference<DependencyObject>(target);
				var brush = ColorAnimation.GetAnimatedBrush(target) as SolidColorBrush;
				_brush = new WeakReference<SolidColorBrush>(brush);
				// A missing or non-solid brush animates from black. Such an animator ends on its
				// first frame because it finds no brush.
				_from = brush == (object)null ? System.Windows.Media.Color.FromRgb(0, 0, 0) : brush.Color;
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
				var brush = ColorAnimation.GetAnimatedBrush(target) as SolidColorBrush;
				SolidColorBrush member;
				return _brush.TryGetTarget(out member) && brush == (object)member;
			}

			public bool HasReference(DependencyObject target)
			{
				DependencyObject member;
				return _target.TryGetTarget(out member) && member == (object)target;
			}

			private static double Easing(double phase)
			{
				// Maps elapsed fraction to progress: 0 gives 0, 0.5 gives 1 − sin(π/4) ≈ 0.293,
				// and 1 gives 1. Progress therefore starts slowly and speeds up toward the end.
				return 1.0 - Math.Sin(Math.PI / 2.0 * (1.0 - phase));
			}

			private void CompositionTarget_Rendering(object sender, EventArgs e)
			{
				DependencyObject member;
				if (_target.TryGetTarget(out member))
				{
					var total = _end - _start;
					var current = DateTime.Now - _start;
					if (current.TotalMilliseconds > 0.0)
					{
						SolidColorBrush brush;
						// Once time is past the end, the brush gets the exact target color before
						// the animator stops, so the last frame never leaves a partly blended
						// value.
						if (current > total || total.TotalMilliseconds <= 0.0)
						{
							brush = ColorAnimation.GetAnimatedBrush(member) as SolidColorBrush;
							if (brush != (object)null)
							{
								try
								{
									brush.Color = _to;
								}
								catch (Exception e1)
								{
									MelvimexCore.Get<ILogger>()?.LogException(e1, ELogLevel.Debug);
								}
							}

							Dispose();
						}
						else
						{
							brush = ColorAnimation.GetAnimatedBrush(member) as SolidColorBrush;
							if (brush != (object)null)
							{
								var phase = current.TotalMilliseconds / total.TotalMilliseconds;
								// Color operators blend per channel. Example: from black to white
								// at phase 0.5, each channel moves about 29.3% of the way.
								var color = _from + (_to - _from) * (float)Easing(phase);
								try
								{
									brush.Color = color;
								}
								catch (Exception e1)
								{
									MelvimexCore.Get<ILogger>()?.LogException(e1, ELogLevel.Debug);
								}
							}
							else
							{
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
