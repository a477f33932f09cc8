/*
 * Panel that places its children in one row or column, spreads the leftover space evenly between
 * them and draws a line across each gap. ArrangeOverride gives every child its desired size along
 * the main axis and the full size across it, and stores each placed rectangle in _childRects.
 * OnRender reads that list to draw the lines, so it reflects the most recent arrange pass.
 * Changing the brush or width only redraws, while changing Orientation re-arranges, which rebuilds
 * the rectangles and then redraws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using W = System.Windows;

namespace Melvimex.Internal.WPF.Custom
{
    [ExcludeFromCodeCoverage]
    public class WithLines : Panel
    {
        /// <summary>
        /// Rectangles of the arranged non-null children in child order; written by ArrangeOverride
        /// and read by OnRender.
        /// </summary>
        private readonly List<Rect> _childRects = new List<Rect>();

        public WithLines()
        {
        }

        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.Register("LineBrush", typeof(Brush), typeof(WithLines),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 0)), OnLinePropertyChanged));

        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(WithLines),
                new FrameworkPropertyMetadata(1d, OnLinePropertyChanged));

        /// <summary>
        /// Registered under the name "Orientation" and backs the Orientation property, not a
        /// duration.
        /// </summary>
        public static readonly DependencyProperty TransitionDurationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(WithLines),
                new FrameworkPropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        /// <summary>
        /// Brush and width affect only the drawn lines, not where children go, so a redraw is
        /// enough.
        /// </summary>
        private static void OnLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WithLines)?.InvalidateVisual();
        }

        /// <summary>
        /// Orientation changes child positions, so arrange must run again; ArrangeOverride then
        /// requests the redraw itself.
        /// </summary>
        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WithLines)?.InvalidateArrange();
        }

        public Brush LineBrush {
            get => (Brush)GetValue(LineBrushProperty);
            set => SetValue(LineBrushProperty, value);
        }
        
        public double LineWidth {
            get => (double)GetValue(LineWidthProperty);
            set => SetValue(LineWidthProperty, value);
        }

        public Orientation Orientation {
            get => (Orientation)GetValue(TransitionDurationProperty);
            set => SetValue(TransitionDurationProperty, value);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Cleared on every pass so the list never holds rectangles from an earlier layout.
            _childRects.Clear();

            var children = InternalChildren;
            var count = children.Count;
            double totalChildSize = 0;
            var orientation = Orientation;
            int childCnt = 0;
            
            for (int i = 0; i < count; i++)
            {
                var child = children[i];
                if (child != null)
                {
                    Size childSize = child.DesiredSize;
                    if (orientation == Orientation.Horizontal)
                    {
                        totalChildSize += childSize.Width;
                    }
                    else
                    {
                        totalChildSize += childSize.Height;
                    }

                    childCnt++;
                }
            }

            // Gaps lie only between children, so n children have n - 1 of them.
            int seps = childCnt - 1;
            // Example: width 300 with children 50, 60 and 70 wide leaves 120 over two gaps, so
            // each gap is 60 and the children start at 0, 110 and 230. With one child the gap is
            // 0; if the children are wider than the panel the gap becomes negative and they
            // overlap.
            double separatorSize = seps > 0 ? ((orientation == Orientation.Horizontal ? finalSize.Width : finalSize.Height) - totalChildSize) / seps : 0;
            
            double offset = 0;
            
            for (int i = 0; i < count; i++)
            {
                var child = children[i];
                if (child != null)
                {
                    Size childSize = child.DesiredSize;

                    if (orientation == Orientation.Horizontal)
                    {
                        // Horizontal: desired width, but stretched to the panel's full height.
                        var rect = new Rect(offset, 0, childSize.Width, finalSize.Height);
                        child.Arrange(rect);
                        offset += childSize.Width + separatorSize;
                        _childRects.Add(rect);
                    }
                    else
                    {
                        // Vertical: desired height, but stretched to the panel's full width.
                        var rect = new Rect(0, offset, finalSize.Width, childSize.Height);
                        child.Arrange(rect);
                        offset += childSize.Height + separatorSize;
                        _childRects.Add(rect);
                    }
                }
            }
            
            // OnRender draws from _childRects, which was just rebuilt, so the lines would
            // otherwise stay at their old positions.
            InvalidateVisual(); // Force redraw of lines
            
            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var children = InternalChildren;
            var count = children.Count;
            for (int i = 0; i < count; i++)
            {
                UIElement child = children[i];
                // Each child may use the whole available space; the gaps are worked out later in
                // ArrangeOverride.
                child?.Measure(new Size(availableSize.Width, availableSize.Height));
            }
            
            return base.MeasureOverride(availableSize);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Lines need at least two children; with zero or one only the base rendering runs.
            if (_childRects?.Count > 1)
            {
                var orientation = Orientation;
                var pen = new Pen(LineBrush, LineWidth);

                // Horizontal lines run from the right edge of a to the left edge of b at their
                // vertical centres; vertical lines run from a's bottom to b's top at their
                // horizontal centres. Rounding and adding 0.5 puts the points on pixel centres, so
                // thin lines render sharply.
                _childRects.Pairwise((a, b) =>
                    orientation == Orientation.Horizontal
                        ? Tuple.Create(
                            new W.Point(System.Math.Round(a.Right) + 0.5, System.Math.Round(a.Height / 2 + a.Top) + 0.5),
                            new W.Point(System.Math.Round(b.Left) + 0.5, System.Math.Round(b.Height / 2 + b.Top) + 0.5))
                        : Tuple.Create(
                            new W.Point(System.Math.Round(a.Left + a.Width / 2) + 0.5, System.Math.Round(a.Bottom) + 0.5),
                            new W.Point(System.Math.Round(b.Left + b.Width / 2) + 0.5, System.Math.Round(b.Top) + 0.5)))
                    .Map(t => dc.DrawLine(pen, t.Item1, t.Item2));
            }

            base.OnRender(dc);
        }
    }
}
