/*
 * Code-behind for a control that shows an HTML message body in an HtmlRenderer panel and decides
 * whether that body should be shown unwrapped. When the panel loads, its rendered width is
 * compared with the width parsed from the first img tag; the larger becomes MaxWidthHTMLRenderer,
 * and if that exceeds the control's own width the wrapper's BodyNotWrapped flag is set. The
 * size-change handlers mark the message's HTML as loaded, and the unwrapped variant also pins the
 * panel's MaxWidth to that stored width.
 */
using System;
using System.Windows;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class ScrollableHTMLWrapperControl
    {
        private const int MESSAGE_CARD_MAX_WIDTH = 700;
        private double _maxWidthHTMLImage = 0;

        public static readonly DependencyProperty WrapperProperty = DependencyProperty.Register(
            nameof(Wrapper)
            , typeof(ScrollableWrapper)
            , typeof(ScrollableHTMLWrapperControl)
            , new PropertyMetadata());

        public ScrollableWrapper Wrapper
        {
            get => (ScrollableWrapper)GetValue(WrapperProperty);
            set => SetValue(WrapperProperty, value);
        }

        protected double MaxWidthHTMLImage
        {
            get
            {
                // Computed lazily on first read and cached; a result of 0, meaning no width was
                // found, is recomputed on every read. Wrapper must be non-null here.
                if (_maxWidthHTMLImage <= 0)
                {
                    _maxWidthHTMLImage = GetHTMLImageWidth(Wrapper.Body, MESSAGE_CARD_MAX_WIDTH);
                }

                return _maxWidthHTMLImage;
            }
        }

        protected double MaxWidthHTMLRenderer { get; set; }

        public ScrollableHTMLWrapperControl()
        {
            InitializeComponent();
        }

        private static double GetHTMLImageWidth(string html, int maxWidth)
        {
            // The prepended style holds no "<img", so the search below still lands on the body's
            // first img tag, and the 700px cap in the style does not limit the parsed number.
            html = $"<style>img {{ max-width: {maxWidth}px; height: auto;}}</style>" + html;
            int width = 0;
            try
            {
                int startIndex = html.IndexOf("<img", 0);
                if (startIndex > -1)
                {
                    int endIndex = html.IndexOf(">", startIndex) - 1;
                    if (endIndex > -1)
                    {
                        // Example: for <img width="800" src=x>, imgTag is <img width="800" src=
                        // and the value between "width=" and the next space is "800", which
                        // becomes 800.
                        string imgTag = html.Substring(startIndex, endIndex - startIndex);
                        int widthIndex = imgTag.IndexOf("width=");
                        if (widthIndex > -1)
                        {
                            int widthStartIndex = widthIndex + "width=".Length;
                            // If no space follows the value, the value runs to the end of the tag.
                            int widthEndIndex = imgTag.IndexOf(" ", widthStartIndex + 1);
                            if (widthEndIndex < 0)
                            {
                                widthEndIndex = imgTag.Length;
                            }
                            string newWidth = imgTag.Substring(widthStartIndex, (widthEndIndex - widthStartIndex));
                            // Values such as 100% make Convert.ToInt32 throw; the catch logs it
                            // and the width stays 0.
                            width = Convert.ToInt32(newWidth.Trim().Replace("\"", "").Replace("px", ""));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }

            return width;
        }

        private void HtmlPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TheArtOfDev.HtmlRenderer.WPF.HtmlPanel panel
                && Wrapper != null)
            {
                bool isOverflowing = panel.ActualWidth > MaxWidthHTMLImage;
                // Example: a panel 650 wide and an img width of 800 give 800; in a control 600
                // wide, 800 > 600 sets BodyNotWrapped.
                MaxWidthHTMLRenderer = isOverflowing ? panel.ActualWidth : MaxWidthHTMLImage;

                if (MaxWidthHTMLRenderer > ActualWidth)
                {
                    Wrapper.BodyNotWrapped = true;
                }
            }
        }

        // This method is to keep the vertical height correct when resizing the panel from undersized to oversized
        private void HtmlPanel_SizeChanged_BodyNotWrapped(object sender, SizeChangedEventArgs e)
        {
            if (sender is TheArtOfDev.HtmlRenderer.WPF.HtmlPanel panel
                && Wrapper != null)
            {
                // Zero means no width was recorded on load, so MaxWidth is left as it is.
                if (MaxWidthHTMLRenderer != 0 && panel.MaxWidth != MaxWidthHTMLRenderer)
                {
                    panel.MaxWidth = MaxWidthHTMLRenderer;
                }

                if (panel.DataContext is MessageWrapper messageWrapper)
                {
                    messageWrapper.ZivMessage.HTMLLoaded = true;
                }
            }
        }

        /// <summary>
        /// Handler for the wrapped layout: it only flags the HTML as loaded and leaves MaxWidth
        /// alone.
        /// </summary>
        private void HtmlPanel_SizeChanged_BodyWrapped(object sender, SizeChangedEventArgs e)
        {
            if (sender is TheArtOfDev.HtmlRenderer.WPF.HtmlPanel panel)
            {
                if (panel.DataContext is MessageWrapper messageWrapper)
                {
                    messageWrapper.ZivMessage.HTMLLoaded = true;
                }
            }
        }
    }
}
