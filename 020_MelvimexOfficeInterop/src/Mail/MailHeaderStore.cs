/*
 * Get looks first in the cache keyed by message id, then in the header property this store writes,
 * and finally parses the mail's raw transport headers; any non-blank result is cached. Set writes
 * each header through one PropertyAccessor and updates the cache for each header written. Remove
 * drops the cache entry before deleting the property. Every PropertyAccessor use goes through the
 * object manager, and exceptions from it are logged, so callers see null, false or no change
 * instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;
using static Melvimex.ApplicationConstants;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Internet headers of a mail. Headers written here are named properties in the internet
    /// headers property set, which Outlook sends as headers; received headers are read from the
    /// transport headers. Values are cached per message id.
    /// </summary>
    internal class MailHeaderStore : IMailHeaderStore
    {
        private readonly IMailHeaderValueCacheProvider _valueCache;
        private readonly IComObjectManager _com;
        private readonly ILogger<MailHeaderStore> _logger;

        public MailHeaderStore(IMailHeaderValueCacheProvider valueCache, IComObjectManager comObjectManager, ILogger<MailHeaderStore> logger)
        {
            _valueCache = valueCache;
            _com = comObjectManager;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when the header is on neither the mail's own header properties nor its
        /// transport headers.
        /// </summary>
        public string Get(string headerName, MailItem mailItem, MelvimexMessageId melvimexMessageId)
        {
            // A blank name or a null mail returns null before the cache is consulted.
            if (string.IsNullOrWhiteSpace(headerName) || mailItem == null)
            {
                return null;
            }

            var cached = _valueCache.Get(melvimexMessageId, headerName);
            // An empty cached string counts as a miss, so the mail itself is read again.
            if (!string.IsNullOrEmpty(cached))
            {
                return cached;
            }

            string value = null;
            try
            {
                // The mail's own header property takes precedence; only when it is absent are the
                // transport headers parsed for the same name.
                value = _com.Managed(
                    () => mailItem.PropertyAccessor,
                    pa => GetString(pa, Mapi.HeadersSchema + headerName) ?? FindInTransportHeaders(GetString(pa, Mapi.HeaderMapiTag), headerName));
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex);
            }

            // Blank values are not cached, so a header that was not found is looked up in the mail
            // again on the next call.
            if (!string.IsNullOrWhiteSpace(value))
            {
                _valueCache.Set(melvimexMessageId, headerName, value);
            }

            return value;
        }

        public bool Set(string headerName, string headerValue, MailItem mailItem, MelvimexMessageId melvimexMessageId = null)
        {
            // The single header is wrapped in a one-item list, so it follows the list rules: a
            // null mail or a blank name gives false.
            return Set(new List<(string, string)> { (headerName, headerValue) }, mailItem, melvimexMessageId);
        }

        /// <summary>
        /// True when at least one header was written.
        /// </summary>
        public bool Set(List<(string HeaderName, string HeaderValue)> headers, MailItem mailItem, MelvimexMessageId melvimexMessageId)
        {
            // For a null list, headers?.Count > 0 evaluates to false, so a null list and an empty
            // list both return false.
            if (mailItem == null || !(headers?.Count > 0))
            {
                return false;
            }

            bool success = false;
            try
            {
                _com.Managed(
                    () => mailItem.PropertyAccessor,
                    pa =>
                    {
                        foreach (var (headerName, headerValue) in headers)
                        {
                            // A blank name is skipped without affecting the other headers in the
                            // list.
                            if (string.IsNullOrWhiteSpace(headerName))
                            {
                                continue;
                            }

                            // Each header has its own try block, so one property that fails to
                            // write does not stop the rest; success turns true once any header has
                            // been written.
                            try
                            {
                                // A null value is written to the mail as an empty string.
                                pa.SetProperty(Mapi.HeadersSchema + headerName, headerValue ?? string.Empty);
                                _valueCache.Set(melvimexMessageId, headerName, headerValue);
                                success = true;
                            }
                            catch (System.Exception ex)
                            {
                                _logger.LogError(ex);
                            }
                        }
                    });
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex);
            }

            return success;
        }

        public void Remove(string headerName, MailItem mailItem, MelvimexMessageId melvimexMessageId)
        {
            if (string.IsNullOrWhiteSpace(headerName) || mailItem == null)
            {
                return;
            }

            // The cache entry is dropped first, so even if the COM delete fails, the next Get
            // reads the value from the mail.
            _valueCache.Remove(melvimexMessageId, headerName);

            try
            {
                _com.Managed(
                    () => mailItem.PropertyAccessor,
                    pa =>
                    {
                        // Deleting a header the mail does not have is not an error.
                        if (GetString(pa, Mapi.HeadersSchema + headerName) != null)
                        {
                            pa.DeleteProperty(Mapi.HeadersSchema + headerName);
                        }
                    });
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex);
            }
        }

        private static string GetString(PropertyAccessor pa, string schemaName)
        {
            try
            {
                // With a null accessor, ?. gives null, and a value that is not a string also
                // becomes null through the `as` cast.
                return pa?.GetProperty(schemaName) as string;
            }
            catch (System.Exception)
            {
                // An unknown property throws; it counts as absent.
                return null;
            }
        }

        /// <summary>
        /// Finds "Name: value" in raw headers; folded continuation lines are joined.
        /// </summary>
        private static string FindInTransportHeaders(string transportHeaders, string headerName)
        {
            if (string.IsNullOrWhiteSpace(transportHeaders))
            {
                return null;
            }

            // Folded headers are joined by replacing each line break followed by spaces or tabs
            // with one space; for example, "X-A: one\r\n two" becomes "X-A: one two".
            var unfolded = Regex.Replace(transportHeaders, @"\r?\n[ \t]+", " ");
            // Multiline mode anchors ^ and $ to each line. The escaped name is matched without
            // regard to case, allowing spaces or tabs around the colon, and the lazy group stops
            // before an optional trailing \r. Only the first matching line is used; for example,
            // "subject : Hi\r" yields "Hi".
            var match = Regex.Match(unfolded, "^" + Regex.Escape(headerName) + @"[ \t]*:[ \t]*(.*?)\r?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            // Trim removes any whitespace left around the captured value; when no line matches,
            // the result is null.
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }
    }
}
