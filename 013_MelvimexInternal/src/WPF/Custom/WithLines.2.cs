/*
 * Lays out its children in a single row or column, pinning the first to the start and the last to
 * the end and spreading equal gaps between them. It then draws a connecting line across each gap.
 * ArrangeOverride places the children and records their slots in _childRects, which OnRender then
 * reads to draw the lines. Arrangement therefore has to run before the lines are right, and it
 * requests a redraw itself. Changing the line brush or width only triggers a redraw, while
 * changing the orientation triggers a new arrangement.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melvimex.Internal.WPF.Custom
{
    public class WithLines : Panel
    {
        public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register(
            "LineBrush", typeof(Brush), typeof(WithLines),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 0)), OnLinePropertyChanged));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(WithLines),
            new FrameworkPropertyMetadata((double)1, OnLinePropertyChanged));

        /// <summary>
        /// Registered under the name "Orientation" and backs the Orientation property; a change
        /// re-runs arrangement because the layout axis changes.
        /// </summary>
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(WithLines),
            new FrameworkPropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        public Brush LineBrush
        {
            get
            {
                return (Brush)GetValue(LineBrushProperty);
            }
            set
            {
                SetValue(LineBrushProperty, value);
            }
        }

        public double LineWidth
        {
            get
            {
                return (double)GetValue(LineWidthProperty);
            }
            set
            {
                SetValue(LineWidthProperty, value);
            }
        }

        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(TransitionDurationProperty);
            }
            set
            {
                SetValue(TransitionDurationProperty, value);
            }
        }

        /// <summary>
        /// Slots from the latest arrange pass in child order, skipping null children; OnRender
        /// draws one line between each neighbouring pair.
        /// </summary>
        readonly List<Rect> _childRects = new List<Rect>();

        /// <summary>
        /// Each child gets its desired size along the axis and the full panel size across it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _childRects.Clear();

            var children = InternalChildren;
            var childrenCount = children.Count;

            var childrenTotalSize = 0.0;
            var orientation = Orientation;
            var childrenNotNull = 0;
            for (var idx = 0; idx < childrenCount; idx++)
            {
                var child = children[idx];

                if (child == null)
                {
                    continue;
                }

                var desiredSize = child.DesiredSize;

                if (orientation == Orientation.Horizontal)
                {
                    childrenTotalSize += desiredSize.Width;
                }
                else
                {
                    childrenTotalSize += desiredSize.Height;
                }

                childrenNotNull++;
            }

            // The gap is the leftover length divided by the number of gaps. For example, a width
            // of 300 with three children 50 wide leaves 150 over two gaps, so the gaps are 75 and
            // the offsets are 0, 125 and 250. With zero or one child the gap is 0.
            var lastNotNullIndex = childrenNotNull - 1;

            var space = lastNotNullIndex > 0
                ? ((orientation == Orientation.Horizontal ? finalSize.Width : finalSize.Height) - childrenTotalSize) / lastNotNullIndex
                : 0.0;

            var offset = 0.0;
            for (var idx = 0; idx < childrenCount; idx++)
            {
                var child = children[idx];

                if (child == null)
                {
                    continue;
                }

                var desiredSize = child.DesiredSize;

                if (orientation == Orientation.Horizontal)
                {
                    var childRect = new Rect(offset, 0, desiredSize.Width, finalSize.Height);
                    child.Arrange(childRect);

                    offset += desiredSize.Width + space;

                    _childRects.Add(childRect);
                }
                else
                {
                    var childRect = new Rect(0, offset, finalSize.Width, desiredSize.Height);
                    child.Arrange(childRect);

                    offset += desiredSize.Height + space;

                    _childRects.Add(childRect);
                }
            }

            // The recorded slots have changed, so the lines must be redrawn from them.
            InvalidateVisual();

            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var children = InternalChildren;
            var childrenCount = children.Count;

            var orientation = Orientation;
            for (var idx = 0; idx < childrenCount; idx++)
            {
                var child = children[idx];

                if (child == null)
                {
                    continue;
                }

                // Every child is offered the panel's whole available size, not a share of it.
                child.Measure(new Size(availableSize.Width, availableSize.Height));
            }

            return base.MeasureOverride(availableSize);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // At least two slots are needed to draw a line.
            if (_childRects != null && _childRects.Count > 1)
            {
                var orientation = Orientation;
                var linePen = new Pen(LineBrush, LineWidth);

                // Horizontal lines run from the middle of one child's right edge to the middle of
                // the next child's left edge. Vertical lines run from the bottom centre of one
                // child to the top centre of the next. Coordinates are rounded and then shifted by
                // half a pixel so that thin lines fall on pixel centres and stay sharp.
                _childRects.Pairwise((a, b) =>
                    orientation != Orientation.Horizontal
                        ? Tuple.Create(
                            new Point(Math.Round(a.Left + a.Width / 2) + 0.5, Math.Round(a.Bottom) + 0.5),
                            new Point(Math.Round(b.Left + b.Width / 2) + 0.5, Math.Round(b.Top) + 0.5)
                        )
                        : Tuple.Create(
                            new Point(Math.Round(a.Right) + 0.5, Math.Round(a.Height / 2 + a.Top) + 0.5),
                            new Point(Math.Round(b.Left) + 0.5, Math.Round(b.Height / 2 + b.Top) + 0.5)
                        )
                    ).Map(t =>
                    {
                        dc.DrawLine(linePen, t.Item1, t.Item2);
                    });
            }

            base.OnRender(dc);
        }

        /// <summary>
        /// Brush and width affect only how the lines are drawn, so a redraw is enough and the
        /// layout is kept.
        /// </summary>
        static void OnLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var withLines = d as WithLines;

            withLines?.InvalidateVisual();
        }

        static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var withLines = d as WithLines;

            withLines?.InvalidateArrange();
        }
    }
}
