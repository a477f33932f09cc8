/*
 * Turns a lightweight bracket markup string into the inlines of a TextBlock through an attached
 * property, so XAML can set formatted text as one string. Setting the property clears the
 * TextBlock's inlines and rebuilds them from scratch. The string is split on '[' and each piece is
 * classified by its prefix: a closing tag, bold, italic, bold italic, a resource image or a
 * Material Design icon, or plain text. Each recognised piece adds one formatted inline, then any
 * text after the tag's ']'.
 */
using MaterialDesignThemes.Wpf;
using MaterialDesignThemes.Wpf.Converters;
using System;
using System.Windows;
using System.Windows.Documents;

namespace Melvimex.Internal.WPF.Custom
{
    public static class TextBlockHelper
    {
        /* Usage:
        * <TextBlock helpers:TextBlockHelper.ParsedText="text to parsed" />
        * */

        public static readonly DependencyProperty ParsedTextProperty =
            DependencyProperty.RegisterAttached
            ("ParsedText", 
             typeof(string), 
             typeof(TextBlockHelper), 
             new PropertyMetadata(string.Empty, OnParsedTextChanged));

        public static string GetParsedText(DependencyObject dp)
        {
            return (string)dp.GetValue(ParsedTextProperty);
        }

        public static void SetParsedText(DependencyObject dp, string value)
        {
            dp.SetValue(ParsedTextProperty, value);
        }

        /// <summary>
        /// Acts only when the target is a TextBlock and the new value is a string; otherwise the
        /// existing inlines are left alone.
        /// </summary>
        private static void OnParsedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textblock = d as System.Windows.Controls.TextBlock;
            var val = e.NewValue as string;
            if (textblock != null && val != null)
            {
                textblock.Inlines.Clear();
                // Each '[' starts a piece, so the tag name sits at the front of every piece after
                // the first. For example, "Hi [b]there[/b]!" gives "Hi ", "b]there" and "/b]!",
                // which become plain "Hi ", bold "there" and plain "!". A piece that matches no
                // prefix is added whole, without its '['.
                val.Split('[').Map(s =>
                {
                    // A closing tag only ends formatting: its name is dropped and just the text
                    // after ']' is kept.
                    if(s.StartsWith("/"))
                    {
                        int closingBracketIndex = s.IndexOf("]");
                        if(closingBracketIndex > 0)
                        {
                            textblock.Inlines.Add(s.Substring(closingBracketIndex + 1));
                        }
                    }
                    else if(s.StartsWith("b]"))
                    {
                        textblock.Inlines.Add(new Bold(new Run(s.Substring(2))));
                    }
                    else if(s.StartsWith("i]"))
                    {
                        textblock.Inlines.Add(new Italic(new Run(s.Substring(2))));
                    }
                    else if(s.StartsWith("ib]") || s.StartsWith("bi]"))
                    {
                        textblock.Inlines.Add(new Bold(new Italic(new Run(s.Substring(3)))));
                    }
                    else if(s.StartsWith("img:"))
                    {
                        int closingBracketIndex = s.IndexOf("]");
                        // The text between "img:" and ']' is looked up as a resource key from the
                        // TextBlock's position in the tree.
                        string resourceKey = s.Substring(4, closingBracketIndex - 4);
                        var container = new System.Windows.Controls.ContentControl
                        {
                            Content = textblock.TryFindResource(resourceKey)
                            
                        };
                        var inlineContainer = new InlineUIContainer(container)
                        {
                            BaselineAlignment = BaselineAlignment.Center,
                        };
                        textblock.Inlines.Add(inlineContainer);
                        if(s.Length > closingBracketIndex + 1)
                        {
                            textblock.Inlines.Add(s.Substring(closingBracketIndex + 1));
                        }
                    }
                    else if(s.StartsWith("imgmd:"))
                    {
                        int closingBracketIndex = s.IndexOf("]");
                        string iconKind = s.Substring(6, closingBracketIndex - 6);
                        var icon = new PackIcon();
                        // An unknown icon name leaves the PackIcon with its default Kind.
                        if(Enum.TryParse(iconKind, out PackIconKind kind))
                        {
                            icon.Kind = kind;
                        }
                        double fontSize = textblock.FontSize;
                        // The icon scales with the text, e.g. FontSize 12 gives an 18 by 18 icon.
                        icon.Height = 1.5 * fontSize;
                        icon.Width = 1.5 * fontSize;
                        var inlineContainer = new InlineUIContainer(icon)
                        {
                            BaselineAlignment = BaselineAlignment.Center
                        };
                        textblock.Inlines.Add(inlineContainer);
                        if(s.Length > closingBracketIndex + 1)
                        {
                            textblock.Inlines.Add(s.Substring(closingBracketIndex + 1));
                        }
                    }
                    else
                    {
                        textblock.Inlines.Add(s);
                    }
                });
            }
        }
    }
}
