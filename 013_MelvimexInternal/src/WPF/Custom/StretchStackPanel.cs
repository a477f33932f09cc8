/*
 * Lays its children out in a single line, like a StackPanel, but gives the space left over after
 * the fixed-size children to the stretching children and divides it evenly between them. A child
 * stretches when its attached Stretch property is true or when its alignment along the panel's
 * orientation is Stretch. Measuring hands every child the full available size, and arranging walks
 * the children twice: once to total the fixed sizes and count the stretching children, then once
 * more to place all of them one after another.
 */
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom
{
    public class StretchStackPanel : Panel

    {
        /// <summary>
        /// Define a StretchProperty to indicate if a FrameworkElement should occupie the remaining space.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.RegisterAttached("Stretch", typeof(bool), typeof(StretchStackPanel), new FrameworkPropertyMetadata());

        /// <summary>
        /// Define a TransitionDurationProperty to define the orientation of the StackPanel.
        /// </summary>
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StretchStackPanel), new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// You can define an orientation, same as a regular StackPanel.
        /// </summary>
        public Orientation Orientation
        {
            // Orientation is stored in TransitionDurationProperty, which is registered under the
            // name Orientation with Horizontal as its default.
            get => (Orientation)GetValue(TransitionDurationProperty);
            set => SetValue(TransitionDurationProperty, value);
        }

        /// <summary>
        /// Returns whether a specific UIElement needs to stretch or not.
        /// </summary>
        [AttachedPropertyBrowsableForChildren()]
        public static bool GetStretch(UIElement element)
        {
            if (element != null)
            {
                return (bool)element.GetValue(StretchProperty);
            }
            else
            {
                // A null element is rejected here; ArrangeOverride checks each child for null
                // before IsStretch calls this method.
                throw new System.ArgumentNullException("element");
            }
        }

        /// <summary>
        /// Defines whether a specific UIElement needs to stretch or not.
        /// </summary>
        public static void SetStretch(UIElement element, bool stretch)
        {
            if (element == null)
            {
                throw new System.ArgumentNullException("element");
            }

            element.SetValue(StretchProperty, stretch);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection children = this.InternalChildren;

            int childrenCount = children.Count;
            double allChildrenTakeUp = 0;
            Orientation orientation = this.Orientation;

            int stretchedItems = 0;
            for (int i = 0; i < childrenCount; i++)
            {
                UIElement child = children[i];
                if (child != null)
                {
                    Size childDesiredSize = child.DesiredSize;

                    var stretchChild = IsStretch(child, orientation);

                    if (!stretchChild)
                    {
                        allChildrenTakeUp += orientation == Orientation.Horizontal ? childDesiredSize.Width : childDesiredSize.Height;
                        continue;
                    }

                    stretchedItems++;
                }
            }

            // The leftover space along the main axis is split evenly and clamped at zero. For a
            // 500-wide horizontal panel with fixed children of 100 and 150 and two stretching
            // children, each stretching child gets (500 - 250) / 2 = 125. With no stretching
            // children the value is 0 and unused.
            double stretchSize = stretchedItems > 0 ? System.Math.Max(0, ((orientation == Orientation.Horizontal ? finalSize.Width : finalSize.Height) - allChildrenTakeUp) / stretchedItems) : 0;

            double offset = 0;
            for (int i = 0; i < childrenCount; i++)
            {
                UIElement child = children[i];
                if (child != null)
                {
                    Size childDesiredSize = child.DesiredSize;
                    var stretchChild = IsStretch(child, orientation);

                    if (orientation == Orientation.Horizontal)
                    {
                        var childSize = stretchChild ? stretchSize : childDesiredSize.Width;
                        // Each child gets the panel's full height across the main axis, and its
                        // width is either its desired width or the shared stretch size.
                        child.Arrange(new Rect(offset, 0, childSize, finalSize.Height));
                        offset += childSize;
                        continue;
                    }

                    var childHeight = stretchChild ? stretchSize : childDesiredSize.Height;
                    // The vertical layout mirrors the horizontal one, with width and height
                    // swapped.
                    child.Arrange(new Rect(0, offset, finalSize.Width, childHeight));
                    offset += childHeight;
                }
            }

            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            UIElementCollection children = this.InternalChildren;

            int childrenCount = children.Count;

            for (int i = 0; i < childrenCount; i++)
            {
                UIElement el = children[i];
                if (el != null)
                {
                    // Every child is measured against the whole available size rather than the
                    // remainder, so its DesiredSize reflects what it wants on its own.
                    el.Measure(new Size(availableSize.Width, availableSize.Height));
                }
            }

            // The panel reports the base implementation's result rather than a total of its
            // children's sizes.
            return base.MeasureOverride(availableSize);
        }

        private bool IsStretch(UIElement child, Orientation orientation)
        {
            // An explicit Stretch of true wins regardless of alignment.
            if (GetStretch(child)) return true;

            if (child is FrameworkElement)
            {
                var element = child as FrameworkElement;
                // Only the alignment on the main axis counts, and because FrameworkElement
                // alignments default to Stretch, children without an explicit alignment stretch
                // too.
                if (orientation != Orientation.Horizontal)
                {
                    return element.VerticalAlignment == VerticalAlignment.Stretch;
                }

                return element.HorizontalAlignment == HorizontalAlignment.Stretch;
            }

            return false;
        }
    }
}
