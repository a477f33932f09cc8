/*
 * Lays out children one after another in a row or a column. A child stretches when it has the
 * attached Stretch flag or when its alignment along the layout direction is Stretch, and
 * stretching children share the length left after the other children take their desired size.
 * MeasureOverride measures every child against the full available size. ArrangeOverride then uses
 * those desired sizes in two passes: the first sums the fixed children and counts the stretching
 * ones, the second places each child at its length and at the panel's full cross size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melvimex.Internal.WPF.Custom
{
    public class StretchStackPanel : Panel
    {
        /// <summary>
        /// Backed by TransitionDurationProperty, which is registered under the name "Orientation"
        /// and defaults to Horizontal.
        /// </summary>
        public Orientation Orientation
        {
            get => (Orientation)GetValue(TransitionDurationProperty);
            set => SetValue(TransitionDurationProperty, value);
        }

        /// <summary>
        /// Defaults to false. When true, the child stretches whatever its alignment.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.RegisterAttached("Stretch", typeof(bool), typeof(StretchStackPanel), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty TransitionDurationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StretchStackPanel), new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Throws ArgumentNullException for a null element. Otherwise it returns the attached flag,
        /// which is false when it was never set.
        /// </summary>
        [AttachedPropertyBrowsableForChildren()]
        public static Boolean GetStretch(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Boolean)element.GetValue(StretchProperty);
        }

        public static void SetStretch(UIElement element, Boolean stretch)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(StretchProperty, stretch);
        }
        /// <summary>
        /// Children are placed in collection order with no spacing. Null entries are skipped and
        /// take no space, and the panel always reports finalSize as its arranged size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection items = InternalChildren;
            int itemsCount = items.Count;

            //размер элементов без учёта stretch, подсчёт количества stretch
            Double sizeW = 0;
            Orientation orientation = Orientation;
            int stretchCount = 0;
            for (int i = 0; i < itemsCount; i++)
            {
                UIElement uiElement = items[i];
                if (uiElement != null)
                {
                    Size desiredSize = uiElement.DesiredSize;
                    if (!IsStretch(uiElement, orientation))
                    {
                        if (orientation == Orientation.Horizontal)
                        {
                            sizeW += desiredSize.Width;
                        }
                        else
                        {
                            sizeW += desiredSize.Height;
                        }
                    }
                    else
                    {
                        stretchCount++;
                    }
                }
            }

            // Each stretching child gets an equal share of the leftover length. Example: width 300
            // with fixed children of 100 and 50 and two stretching children gives 75 each. If the
            // fixed children exceed the length, the share is 0. With no stretching
            // children, the share is 0.
            Double stretchSize = stretchCount > 0 ? Math.Max(0, ((orientation == Orientation.Horizontal ? finalSize.Width : finalSize.Height) - sizeW) / stretchCount) : 0;

            // Running offset along the layout axis, where each child starts right after the
            // previous one.
            Double rectStart = 0;
            for (int i = 0; i < itemsCount; i++)
            {
                UIElement uiElement = items[i];
                if (uiElement != null)
                {
                    Size desiredSize = uiElement.DesiredSize;
                    Boolean stretch = IsStretch(uiElement, orientation);

                    if (orientation == Orientation.Horizontal)
                    {
                        // The cross size is the panel's full height, not the child's desired
                        // height.
                        Double width = stretch ? stretchSize : desiredSize.Width;
                        uiElement.Arrange(new Rect(rectStart, 0, width, finalSize.Height));
                        rectStart += width;
                    }
                    else
                    {
                        // The cross size is the panel's full width, not the child's desired width.
                        Double height = stretch ? stretchSize : desiredSize.Height;
                        uiElement.Arrange(new Rect(0, rectStart, finalSize.Width, height));
                        rectStart += height;
                    }
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Each child is measured with the full available size in both directions, so its
        /// DesiredSize does not depend on its siblings. The panel's own desired size is whatever
        /// the base implementation returns, and the children's sizes are not summed here.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            UIElementCollection items = InternalChildren;
            int itemsCount = items.Count;
            Orientation orientation = Orientation;

            for (int i = 0; i < itemsCount; i++)
            {
                UIElement uiElement = items[i];
                if (uiElement != null)
                {
                    uiElement.Measure(new Size(availableSize.Width, availableSize.Height));
                }
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// The attached Stretch flag wins. Otherwise a FrameworkElement stretches when its
        /// alignment on the layout axis is Stretch, and Stretch is the FrameworkElement default, so
        /// unaligned children share the leftover space. A UIElement that is not a FrameworkElement
        /// stretches only when flagged.
        /// </summary>
        private Boolean IsStretch(UIElement child, Orientation orientation)
        {
            if (GetStretch(child))
            {
                return true;
            }
            if (child is FrameworkElement)
            {
                FrameworkElement frameworkElement = child as FrameworkElement;
                if (orientation == Orientation.Horizontal)
                {
                    return frameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch;
                }
                return frameworkElement.VerticalAlignment == VerticalAlignment.Stretch;
            }
            return false;
        }
    }
}
