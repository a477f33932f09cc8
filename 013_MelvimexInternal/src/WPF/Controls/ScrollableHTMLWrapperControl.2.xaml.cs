/*
 * Code-behind that sizes an HtmlPanel showing a message body. It compares the panel's loaded width
 * with a width read from the body's first img tag, and keeps the larger as the renderer's maximum
 * width. When that maximum is wider than the control, it sets BodyNotWrapped on the wrapper. The
 * size-change handlers then apply that maximum to the panel and mark the bound message's HTML as
 * loaded. The image width is computed lazily from Wrapper.Body on first need, so Wrapper must be
 * set before it is read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TheArtOfDev.HtmlRenderer.WPF;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls
{
  public partial class ScrollableHTMLWrapperControl : UserControl
  {
    #region -- Public Fields             ---------------------------------------

    public static readonly DependencyProperty WrapperProperty
      = DependencyProperty.Register(nameof(Wrapper), typeof(ScrollableWrapper), typeof(ScrollableHTMLWrapperControl), new PropertyMetadata());

    #endregion -- Public Fields --

    #region -- Private Fields            ---------------------------------------

    /// <summary>
    /// Used as the CSS max-width prepended to the body before parsing; it is not a cap on the value
    /// the parser returns.
    /// </summary>
    private const int MESSAGE_CARD_MAX_WIDTH = 700;

    private double _maxWidthHTMLImage;

    #endregion -- Private Fields --

    #region -- Public Properties         ---------------------------------------

    public ScrollableWrapper Wrapper
    {
      get => (ScrollableWrapper)GetValue(WrapperProperty);
      set => SetValue(WrapperProperty, value);
    }

    #endregion -- Public Properties --

    #region -- Protected Properties      ---------------------------------------

    /// <summary>
    /// A result of 0 (no img tag, no parsable width, or a parse error) is not cached, so every
    /// later read parses the body again.
    /// </summary>
    protected double MaxWidthHTMLImage
    {
      get
      {
        if (_maxWidthHTMLImage <= 0)
        {
          _maxWidthHTMLImage = GetHTMLImageWidth(Wrapper.Body, MESSAGE_CARD_MAX_WIDTH);
        }
        return _maxWidthHTMLImage;
      }
    }

    /// <summary>
    /// Stays 0 until HtmlPanel_Loaded runs with a wrapper; the BodyNotWrapped size handler skips
    /// applying it while it is 0.
    /// </summary>
    protected double MaxWidthHTMLRenderer { get; set; }

    #endregion -- Protected Properties --

    #region -- Constructors              ---------------------------------------

    public ScrollableHTMLWrapperControl()
    {
      InitializeComponent();
    }

    #endregion -- Constructors --

    #region -- Private Eventhandlers     ---------------------------------------

    /// <summary>
    /// Example: panel width 500 and image width 320 give 500; if the control itself is only 450
    /// wide, BodyNotWrapped is set. The flag is never cleared here.
    /// </summary>
    private void HtmlPanel_Loaded(object sender, RoutedEventArgs e)
    {
      if (sender is HtmlPanel panel &&
          Wrapper != null)
      {
        var htmlBodyExceedsMaxWidth = panel.ActualWidth > MaxWidthHTMLImage;

        MaxWidthHTMLRenderer = htmlBodyExceedsMaxWidth ? panel.ActualWidth : MaxWidthHTMLImage;

        if (MaxWidthHTMLRenderer > ActualWidth)
        {
          Wrapper.BodyNotWrapped = true;
        }
      }
    }

    /// <summary>
    /// Applies the computed maximum width only when it differs, then flags the message's HTML as
    /// loaded whenever the DataContext is a MessageWrapper.
    /// </summary>
    private void HtmlPanel_SizeChanged_BodyNotWrapped(object sender, SizeChangedEventArgs e)
    {
      if (sender is HtmlPanel panel &&
          Wrapper != null)
      {
        if (MaxWidthHTMLRenderer != 0 &&
            panel.MaxWidth != MaxWidthHTMLRenderer)
        {
          panel.MaxWidth = MaxWidthHTMLRenderer;
        }
        if (panel.DataContext as MessageWrapper is MessageWrapper msg)
        {
          msg.ZivMessage.HTMLLoaded = true;
        }
      }
    }

    /// <summary>
    /// Unlike the BodyNotWrapped handler, this one changes no width and only sets the loaded flag.
    /// </summary>
    private void HtmlPanel_SizeChanged_BodyWrapped(object sender, SizeChangedEventArgs e)
    {
      if (sender is HtmlPanel panel &&
        panel.DataContext as MessageWrapper is MessageWrapper msg)
      {
        msg.ZivMessage.HTMLLoaded = true;
      }
    }

    #endregion -- Private Eventhandlers --

    #region -- Private Methods           ---------------------------------------

    /// <summary>
    /// Example: for an img tag whose width attribute is written as "320" in quotes, followed by a
    /// space, the text between "width=" and the next space is the quoted 320; quotes and "px" are
    /// stripped, giving 320. A value that does not convert makes Convert.ToInt32 throw, and the
    /// method logs the error and returns 0. A body without any img tag also returns 0.
    /// </summary>
    private static double GetHTMLImageWidth(string html, int maxWidth)
    {
      html = $"<style>img {{ max-width: {maxWidth}px; height: auto;}}</style>" + html;
      var maxWidthHTML = 0;
      try
      {
        var openingImageTag = "<img";
        var closingTag = ">";
        var startIndex = 0;
        var widthString = "width=";
        var indexImageTag = html.IndexOf(openingImageTag, startIndex);

        if (indexImageTag > -1)
        {
          // The end is taken from the first ">" after the tag start, so only the first img tag is
          // examined.
          var length = html.IndexOf(closingTag, indexImageTag) - 1;

          if (length > -1)
          {
            var imgTag = html.Substring(indexImageTag, (length - indexImageTag));
            var indexWidthstring = imgTag.IndexOf(widthString) + widthString.Length;

            if (indexWidthstring > -1)
            {
              // The value runs up to the next space, or to the end of the tag when the width is
              // written last.
              var indexWidthEnd = imgTag.IndexOf(" ", indexWidthstring + 1);
              if (indexWidthEnd < 0)
              {
                indexWidthEnd = imgTag.Length;
              }
              var widthText = imgTag.Substring(indexWidthstring, indexWidthEnd - indexWidthstring);
              maxWidthHTML = Convert.ToInt32(widthText.Trim().Replace("\"", "").Replace("px", ""));
            }
          }
        }
      }
      catch (Exception ex)
      {
        MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Info, null);
      }
      return maxWidthHTML;
    }

    #endregion -- Private Methods --
  }
}
