/*
 * Writes text user properties on Redemption mail objects, either replacing the stored value or
 * adding to a pipe-separated list of values. Set reads the current value through GetFromProperties
 * and decides whether anything changes. It then adds the property, assigns the value, mirrors it
 * into the value cache keyed by message id and property name, hides it from printing and
 * optionally saves the mail. Errors are logged rather than thrown.
 */
namespace Melvimex.Office.Interop.Mail
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Office.Interop.Outlook;
    using global::Redemption;
    using System;
    using System.Linq;
    using Melvimex.Mail;
    using Melvimex.Messages;
    using Melvimex.Office.Interop.Messages;
    using SystemTasks = System.Threading.Tasks;

    internal class RdoUserPropertyStore : IRdoUserPropertyStore
    {
        private readonly IUserPropertyValueCacheProvider _valueCache;
        private readonly IComObjectManager _com;
        private readonly ILogger<UserPropertyStore> _logger;
        private readonly IMailSaveProvider _mailSaveProvider;

        public RdoUserPropertyStore(IUserPropertyValueCacheProvider valueCache, IComObjectManager comObjectManager, ILogger<UserPropertyStore> logger, IMailSaveProvider mailSaveProvider)
        {
            _valueCache = valueCache;
            _com = comObjectManager;
            _logger = logger;
            _mailSaveProvider = mailSaveProvider;
        }

        public void Set(
            string propertyName,
            string propertyValue,
            RDOMail mail,
            MelvimexMessageId melvimexMessageId,
            bool doSave = false,
            bool appendValueIfPropertyAlreadyExists = false)
        {
            if (mail is null) return;

            // A missing, non-string or unreadable property reads as null, so it counts as empty
            // and the new value is written.
            var existingPropertyValue = GetFromProperties(propertyName, mail);

            // Writes when the property is empty, when replacing with a different value, or when
            // appending a value that is not yet one of the pipe-separated entries, so "ab" is
            // appended to "xab|c".
            if (String.IsNullOrEmpty(existingPropertyValue)
                || !appendValueIfPropertyAlreadyExists && existingPropertyValue != propertyValue
                || appendValueIfPropertyAlreadyExists && !existingPropertyValue.Split('|').Contains(propertyValue))
            {
                // Traced: in replace mode, with "a" stored, giving "a" skips the write and giving
                // "b" writes "b". In append mode, with "a|b" stored, "b" is skipped and "c" writes
                // "a|b|c"; with nothing stored, "c" is written alone, without a leading pipe.
                var appendValue = appendValueIfPropertyAlreadyExists && !String.IsNullOrEmpty(existingPropertyValue);
                var newValue = appendValue
                    ? $"{existingPropertyValue}|{propertyValue}"
                    : propertyValue;

                try
                {
                    // Three steps run through _com.Managed: read the UserProperties collection,
                    // add the property as text, then act on the added property. The cache is
                    // updated only after Value is assigned, so a failed assignment leaves the
                    // cache untouched.
                    _com.Managed(
                       () => mail.UserProperties,
                       up => up.Add(propertyName, rdoUserPropertyType.olText, true),
                       userProperty =>
                       {
                           userProperty.Value = newValue;

                           _valueCache.Set(melvimexMessageId, propertyName, newValue);

                           DisablePropertyPrint(userProperty);

                           if (doSave)
                           {
                               // Saving comes last, after the print flag is cleared, so the saved
                               // mail carries both the value and the flag.
                               _mailSaveProvider.Save(mail);
                           }
                       });
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex);
                }
            }
        }

        private string GetFromProperties(string propertyName, RDOMail mail)
        {
            string result = null;

            RDOUserProperties userProperties = null;
            RDOUserProperty melvimexMailIdProperty = null;

            try
            {
                userProperties = mail.UserProperties;
                melvimexMailIdProperty = userProperties.Find(propertyName, true);

                if (melvimexMailIdProperty != null && melvimexMailIdProperty.Value != null && melvimexMailIdProperty.Value is string)
                {
                    result = (string)melvimexMailIdProperty.Value;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
            finally
            {
                // Both COM objects fetched here are released whether or not the lookup succeeded;
                // only the string value leaves the method.
                _com.Releaser.TryRelease(userProperties);
                _com.Releaser.TryRelease(melvimexMailIdProperty);
            }

            return result;
        }

        private void DisablePropertyPrint(RDOUserProperty property)
        {
            try
            {
                // A failure to clear Printable is logged and does not stop the cache update's
                // successor steps in Set, including the save.
                property.Printable = false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
        }
    }
}
