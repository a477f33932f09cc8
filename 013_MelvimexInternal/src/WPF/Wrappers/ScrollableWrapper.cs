using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.WPF.Wrappers;

/// <summary>
/// Holds message HTML prepared for the HTML renderer, plus an optional tooltip showing that HTML.
/// </summary>
public class ScrollableWrapper : NotifyImpl
{
    /// <summary>
    /// String of body of the message.
    /// </summary>
    private string _body;
    public string Body
    {
        get => _body;
        set
        {
            if (value != _body)
            {
                _body = value;
                OnPropertyChanged(nameof(Body));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the body not wrapped.
    /// </summary>
    private bool _bodyNotWrapped;
    public bool BodyNotWrapped
    {
        get => _bodyNotWrapped;
        set
        {
            if (value != _bodyNotWrapped)
            {
                _bodyNotWrapped = value;
                OnPropertyChanged(nameof(BodyNotWrapped));
            }
        }
    }

    /// <summary>
    /// Gets the text shown as tooltip of the rendered body.
    /// </summary>
    public string ToolTipText { get; private set; }

    /// <summary>
    /// Shared across all instances. Null means not yet checked. Once it becomes false, later
    /// instances return early and never re-check.
    /// </summary>
    private static bool? _isHtmlRendererToolTipTextEnabled = null;

    private static KeyValuePair<string, string> _toolTipEnvironmentVariable;

    public ScrollableWrapper(Dispatcher dispatcher, string body) : base(dispatcher)
    {
        // Assigned through the field, so no change notification is raised during construction. The
        // tooltip is then taken from the modified body.
        _body = ModifyBodyForHtmlRenderer(body);
        SetToolTipText();
    }

    private string ModifyBodyForHtmlRenderer(string mailBody)
    {
        if (mailBody == null)
        {
            return mailBody;
        }

        // Add style-element to adjust behavior of rendered body.
        mailBody = mailBody.Replace("<head>",
            "<head>" +
            "<style>" +
              "table { border-collapse: collapse; border-spacing: 0; } " +
              "table p { padding: 0; margin: 0; } " +
            "</style>")
            .Replace("<HEAD>",
            "<HEAD>" +
            "<style>" +
              "table { border-collapse: collapse; border-spacing: 0; } " +
              "table p { padding: 0; margin: 0; } " +
            "</style>");

        // HtmlRenderer has issues with parsing 'font-family' declarations that end with a comma.
        var updatedHtml = SanitizeFontFamilyCSS(mailBody);

        // HtmlRenderer has issues with parsing defined width and height. Setting min-width and min-height.
        Regex regex = new Regex(@"(?<!min-|max-)(height|width):\s*((\d+(\.\d+)?)|(\.\d+))(cm|in|mm|pc|pt|px|%|q|vw|vh|vmin|vmax|em|ex|ch|rem)");
        return regex.Replace(updatedHtml, match => $"min-{match.Value}; max-{match.Value}");
    }

    /// <summary>
    /// Sanitizes the font-family directives within HTML content by trimming trailing commas and whitespace.
    /// </summary>
    /// <param name="html">HTML content to sanitize for safe rendering in HtmlRenderer.</param>
    /// <returns>The sanitized HTML content with trailing commas and whitespace removed in font-family declarations.</returns>
    private string SanitizeFontFamilyCSS(string html)
    {
        if (string.IsNullOrEmpty(html))
        {
            return html;
        }

        try
        {
            // Regex to find font-family declarations in CSS
            var regex = new Regex(@"(font-family\s*:\s*)([^;}\""]+)", RegexOptions.IgnoreCase);

            // Replace font-family declarations with trimmed versions
            html = regex.Replace(html, match =>
            {
                string propertyPart = match.Groups[1].Value;
                string fontValues = match.Groups[2].Value;

                // Trim trailing commas and whitespace from font family values
                string cleanedFontValues = fontValues.TrimEnd(',', ' ', '\t', '\r', '\n');

                return propertyPart + cleanedFontValues;
            });

            return html;
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>()?.LogException(e, ELogLevel.Error);
            // The assignment above never ran, so the input comes back unchanged.
            return html;
        }
    }

    /// <summary>
    /// Retrieves environment variables. If the value of one of the variables is valid,
    /// ToolTipText property is set by this function. Otherwise, null will be assigned to ToolTipText.
    /// </summary>
    private void SetToolTipText()
    {
        try
        {
            ToolTipText = null;

            if (_isHtmlRendererToolTipTextEnabled is not null && !_isHtmlRendererToolTipTextEnabled.Value)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(Body))
            {
                return;
            }

            // The first check scans all environment variables and remembers the matching one.
            // Later checks re-validate only that remembered variable, so it stops passing once its
            // timestamp is older than five minutes.
            _isHtmlRendererToolTipTextEnabled = _isHtmlRendererToolTipTextEnabled is not null
                                                    ? IsEnvironmentVariableValid(_toolTipEnvironmentVariable)
                                                    : Environment.GetEnvironmentVariables()
                                                                 .Cast<DictionaryEntry>()
                                                                 .Select(dictionaryEntry => new KeyValuePair<string, string>(dictionaryEntry.Key.ToString()!,
                                                                     dictionaryEntry.Value.ToString()!))
                                                                 .Any(IsEnvironmentVariableValid);

            if (_isHtmlRendererToolTipTextEnabled is not null && _isHtmlRendererToolTipTextEnabled.Value)
            {
                ToolTipText = _body;
            }
        }
        catch
        {
            ToolTipText = null;
        }
    }

    /// <summary>
    /// Determines whether a given environment variable is valid.
    /// If it is valid and isHtmlRendererToolTipTextEnabled has not been initialized yet,
    /// save the value of environment variable in _toolTipEnvironmentVariable.
    /// </summary>
    /// <param name="environmentVariable">The name and value of the environment variable.</param>
    private bool IsEnvironmentVariableValid(KeyValuePair<string, string> environmentVariable)
    {
        string[] keys = SplitValue(environmentVariable.Key);
        string[] values = SplitValue(environmentVariable.Value);

        // SplitValue returns either three parts or none, so checking for a non-empty result makes
        // indices 0 to 2 valid. Both timestamps must be equal and no more than five minutes old.
        if (keys.Length != 0
         && values.Length != 0
         && Guid.TryParse(keys[0], out Guid clientRandomKeyUUId)
         && Guid.TryParse(keys[2], out Guid signedUUId)
         && Guid.TryParse(values[0], out Guid randomValueUUId)
         && Guid.TryParse(values[2], out Guid recomputedSignedUUId)
         && DateTimeOffset.TryParse(keys[1], out DateTimeOffset keyTimestamp)
         && DateTimeOffset.TryParse(values[1], out DateTimeOffset valueTimestamp)
         && keyTimestamp == valueTimestamp
         && (DateTimeOffset.UtcNow - keyTimestamp) <= TimeSpan.FromMinutes(5))
        {
            // Storing only while the flag is still null ties later re-checks to the first match.
            if (_isHtmlRendererToolTipTextEnabled is null)
            {
                _toolTipEnvironmentVariable = environmentVariable;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Splits the value into a leading identifier, a timestamp and a trailing identifier.
    /// </summary>
    /// <param name="value">Value.</param>
    /// <returns>Splitted value.</returns>
    private string[] SplitValue(string value)
    {
        const int partLength = 47;
        string part1;
        string part2;
        string part3;

        // Both key and value must be exactly 94 characters (2 × 47). The layout is 36 characters,
        // one separator, 20 characters, one separator, then 36 characters, covering indices 0–35,
        // 37–56 and 58–93.
        if (!string.IsNullOrWhiteSpace(value) && value.Length == partLength * 2)
        {
            part1 = value.Substring(0, 36);
            part2 = value.Substring(37, 20);
            part3 = value.Substring(58, 36);
        }
        else
        {
            return Array.Empty<string>();
        }

        return new[]
               {
                   part1,
                   part2,
                   part3
               };
    }
}
