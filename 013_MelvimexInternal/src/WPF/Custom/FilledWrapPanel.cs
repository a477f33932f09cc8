using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// A <see cref="WrapPanel"/> which creates nice shapes with a lot of children without empty spaces.
    /// The last child of every line is stretched over the space remaining in that line.
    /// </summary>
    public class FilledWrapPanel : WrapPanel
    {
        /// <summary>
        /// Draw layout.
        /// </summary>
        /// <param name="finalSize">Size expected to match.</param>
        /// <returns>The size that was used by children.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // U runs along a line (width when horizontal, height when vertical) and V runs across
            // lines. v is where the current line starts on V.
            int start = 0;
            var itemWidth = ItemWidth;
            var itemHeight = ItemHeight;
            var v = 0d;

            // This is the fixed item extent along a line, applied to every child except the last
            // one of each line.
            double lineSize = Orientation == Orientation.Horizontal ? itemWidth : itemHeight;
            var uvLineSize = new UVSize(Orientation);
            var uvFinalSize = new UVSize(Orientation, finalSize.Width, finalSize.Height);

            // A NaN ItemWidth or ItemHeight means each child's desired size is used instead.
            var useItemU = !double.IsNaN(itemWidth);
            var useItemV = !double.IsNaN(itemHeight);

            var useItem =
              Orientation == Orientation.Horizontal
              ? useItemU
              : useItemV;

            var children = InternalChildren;
            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];
                if (child == null)
                {
                    continue;
                }

                var sz = new UVSize(
                  Orientation,
                  useItemU ? itemWidth : child.DesiredSize.Width,
                  useItemV ? itemHeight : child.DesiredSize.Height
                );

                // A child that does not fit closes the current line and starts the next one. For
                // the first child the current line is still empty, so nothing is arranged and v
                // stays 0.
                if (uvLineSize.U + sz.U > uvFinalSize.U)
                {
                    arrangeLine(v, uvLineSize.V, start, i, useItem, lineSize, uvFinalSize);

                    v += uvLineSize.V;
                    uvLineSize = sz;

                    // A child wider than the whole panel gets a line of its own. The ++i also
                    // skips it in this loop, so the next line starts after it.
                    if (sz.U > uvFinalSize.U)
                    {
                        arrangeLine(v, sz.V, i, ++i, useItem, lineSize, uvFinalSize);

                        v += sz.V;
                        uvLineSize = new UVSize(Orientation);
                    }

                    start = i;
                }
                else
                {
                    uvLineSize.U += sz.U;
                    uvLineSize.V = System.Math.Max(sz.V, uvLineSize.V);
                }
            }

            // This lays out the open last line. An oversized last child was already arranged and
            // left start equal to Count.
            if (start < children.Count)
            {
                arrangeLine(v, uvLineSize.V, start, children.Count, useItem, lineSize, uvFinalSize);
            }

            // The whole final size is reported as used, since the last child of each line fills
            // the rest of it.
            return finalSize;
        }

        /// <summary>
        /// Layout function for calculating every control's size in the line.
        /// </summary>
        /// <param name="v">Virtual position on the V-axis.</param>
        /// <param name="lineV">Line height.</param>
        /// <param name="start">Start index of the element in the line.</param>
        /// <param name="end">End index of the element in the line.</param>
        /// <param name="useItemU">Size should use the item's width size.</param>
        /// <param name="itemU">Width to use on item.</param>
        /// <param name="uvFinalSize">The UV size to use for the element.</param>
        private void arrangeLine(double v, double lineV, int start, int end, bool useItemU, double itemU, UVSize uvFinalSize)
        {
            var u = 0d;
            bool isHorizontal = Orientation == Orientation.Horizontal;

            var children = InternalChildren;
            for (int i = start; i < end; i++)
            {
                UIElement child = children[i];
                var isLastElement = i == end - 1;
                if (child != null)
                {
                    var sz = new UVSize(Orientation, child.DesiredSize.Width, child.DesiredSize.Height);

                    // The last child of a line takes whatever is left. With 300 available and
                    // children of 100 and 80, they get 100 and 200. A child wider than the panel,
                    // alone on its line, is shrunk to the panel's width.
                    double width = isLastElement ? uvFinalSize.U - u : (useItemU ? itemU : sz.U);

                    // for a vertical stack the x/y positions and the width/height are exchanged
                    child.Arrange(new Rect(
                        isHorizontal ? u : v,
                        isHorizontal ? v : u,
                        isHorizontal ? width : lineV,
                        isHorizontal ? lineV : width
                    ));

                    u += width;
                }
            }
        }

        /// <summary>
        /// Structure to measure a control.
        /// </summary>
        private struct UVSize
        {
            private readonly Orientation _orientation;

            internal double U, V;

            internal double Height
            {
                get => _orientation == Orientation.Horizontal ? V : U;
                set
                {
                    if (_orientation == Orientation.Horizontal)
                    {
                        V = value;
                    }
                    else
                    {
                        U = value;
                    }
                }
            }

            internal double Width
            {
                get => _orientation == Orientation.Horizontal ? U : V;
                set
                {
                    if (_orientation == Orientation.Horizontal)
                    {
                        U = value;
                    }
                    else
                    {
                        V = value;
                    }
                }
            }

            internal UVSize(Orientation orientation, double width, double height)
            {
                // Both fields must be assigned before the Width and Height setters can run on this
                // struct.
                U = V = 0d;
                _orientation = orientation;
                Width = width;
                Height = height;
            }

            internal UVSize(Orientation orientation)
            {
                U = V = 0d;
                _orientation = orientation;
            }
        }
    }
}
