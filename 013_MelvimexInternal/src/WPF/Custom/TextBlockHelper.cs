/*
 * Attached property that rebuilds a TextBlock's inlines from a string with square-bracket markup
 * whenever the value changes. OnParsedTextChanged clears the inlines, splits the string at every
 * '[' and appends one or two inlines per piece, in order: plain, bold, italic or bold-italic runs,
 * a resource shown through a ContentControl, or a Material Design icon. An opening tag styles only
 * the text up to the next '[', so a closing tag starting with '/' just lets the text after it
 * return to plain.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MaterialDesignThemes.Wpf;

namespace Melvimex.Internal.WPF.Custom;

[ExcludeFromCodeCoverage]
public static class TextBlockHelper
{
    /// <summary>
    /// Used from XAML as TextBlockHelper.ParsedText; the default is empty, and every change
    /// triggers a full rebuild through OnParsedTextChanged.
    /// </summary>
    public static readonly DependencyProperty ParsedTextProperty =
        DependencyProperty.RegisterAttached("ParsedText",
            typeof(string),
            typeof(TextBlockHelper),
            new PropertyMetadata(string.Empty, OnParsedTextChanged));

    public static string GetParsedText(DependencyObject dp) => (string) dp.GetValue(ParsedTextProperty);

    public static void SetParsedText(DependencyObject dp, string value) => dp.SetValue(ParsedTextProperty, value);

    private static void OnParsedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Targets that are not TextBlocks, and null values, are ignored, so the existing inlines
        // are left as they are.
        if (d is TextBlock textBlock && e.NewValue is string parsedText)
        {
            textBlock.Inlines.Clear();
            // Example: "Hi [b]there[/b] now" splits into "Hi ", "b]there" and "/b] now", which
            // become plain "Hi ", bold "there" and plain " now".
            parsedText.Split('[').Map(s =>
            {
                // Closing tag: only the text after its first ']' is kept, as plain text; a '/'
                // piece with no ']' adds nothing.
                if (s.StartsWith("/"))
                {
                    int index = s.IndexOf("]");
                    if (index > 0)
                    {
                        textBlock.Inlines.Add(s.Substring(index + 1));
                    }
                }
                else if (s.StartsWith("b]"))
                {
                    textBlock.Inlines.Add(new Bold(new Run(s.Substring(2))));
                }
                else if (s.StartsWith("i]"))
                {
                    textBlock.Inlines.Add(new Italic(new Run(s.Substring(2))));
                }
                else if (s.StartsWith("ib]") || s.StartsWith("bi]"))
                {
                    textBlock.Inlines.Add(new Bold(new Italic(new Run(s.Substring(3)))));
                }
                else if (s.StartsWith("img:"))
                {
                    int index = s.IndexOf("]");
                    // For "img:Key]rest" the key is the text between the prefix and the first ']',
                    // looked up from the TextBlock's resource scope; any "rest" follows as a plain
                    // run.
                    string resourceKey = s.Substring(4, index - 4);
                    
                    var unicodeChar = new ContentControl {Content = textBlock.TryFindResource(resourceKey)};

                    var image = new InlineUIContainer(unicodeChar)
                    {
                        BaselineAlignment = BaselineAlignment.Center
                    };
                    
                    textBlock.Inlines.Add(image);
                    if (s.Length > index + 1) {
                        textBlock.Inlines.Add(s.Substring(index + 1));
                    }
                }
                else if (s.StartsWith("imgmd:"))
                {
                    int index = s.IndexOf("]");
                    string iconTypeString = s.Substring(6, index - 6);
                    
                    var icon = new PackIcon();
                    // An unrecognised icon name leaves the icon at its default Kind instead of
                    // failing.
                    if (Enum.TryParse(iconTypeString, out PackIconKind iconType)) {
                        icon.Kind = iconType;
                    }
                    double fontSize = textBlock.FontSize;
                    // The icon is scaled to the text, e.g. a font size of 12 gives an 18 by 18
                    // icon.
                    icon.Height = 1.5 * fontSize;
                    icon.Width = 1.5 * fontSize;
                    
                    var image = new InlineUIContainer(icon)
                    {
                        BaselineAlignment = BaselineAlignment.Center
                    };
                    
                    textBlock.Inlines.Add(image);
                    if (s.Length > index + 1) {
                        textBlock.Inlines.Add(s.Substring(index + 1));
                    }
                }
                else
                {
                    textBlock.Inlines.Add(s);
                }
            });
        }
    }
}
