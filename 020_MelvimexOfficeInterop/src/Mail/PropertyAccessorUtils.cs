namespace Melvimex.Office.Interop.Mail
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Office.Interop.Outlook;
    using System;

    internal class PropertyAccessorUtils : IPropertyAccessorUtils
    {
        #region Fields

        private readonly IEmailAddressUtilities _emailAddressUtilities;
        private readonly ILogger<PropertyAccessorUtils> _logger;

        #region MAPI Property Identifiers
        public const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E"; // 0x39FE - PR_SMTP_ADDRESS; 001E - PT_TSTRING
        public const string PR_EMAIL_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x3003001E"; // 0x3003 - PR_EMAIL_ADDRESS; 001E - PT_TSTRING
        #endregion

        #endregion
        #region Initialize

        public PropertyAccessorUtils(IEmailAddressUtilities emailAddressUtilities, ILogger<PropertyAccessorUtils> logger)
        {
            _emailAddressUtilities = emailAddressUtilities ?? throw new ArgumentNullException(nameof(emailAddressUtilities));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion

        /// <summary>
        /// Gets an email address from the PropertyAccessor. First the SMTP Property is tried. Then the E-mail Property is tried if the SMTP Property is not accessible. 
        /// </summary>
        /// <param name="pa">The PropertyAccessor.</param>
        /// <returns>An email address, or null if failed..</returns>
        public string GetEmailAddress(PropertyAccessor pa)
        {
            if (pa is null) throw new ArgumentNullException(nameof(pa));

            // The SMTP property is preferred; the generic address property is used only when SMTP
            // fails or is invalid, and null comes back when both fail.
            return GetSMTPAddress(pa) ?? GetMailAddress(pa);
        }

        #region Private helper methods

        /// <summary>
        /// Gets the SMTP address from the PropertyAccessor.
        /// </summary>
        /// <param name="pa">The PropertyAccessor.</param>
        /// <returns>A SMTP address, or null if failed.</returns>
        private string GetSMTPAddress(PropertyAccessor pa)
        {
            try
            {
                var result = pa.GetProperty(PR_SMTP_ADDRESS) as string;
                return _emailAddressUtilities.IsValidEmailAddress(result)
                    ? result
                    : null; // When its not a valid email address, that's still a failure.
            }
            catch (Exception ex)
            {
                _logger.LogInformation("Failed to get SMTP address from PropertyAccessor", ex);
                return null;
            };
        }

        /// <summary>
        /// Gets the E-mail address from the PropertyAccessor.
        /// </summary>
        /// <param name="pa">The PropertyAccessor.</param>
        /// <returns>An email address, or null if failed.</returns>
        private string GetMailAddress(PropertyAccessor pa)
        {
            try
            {
                var result = pa.GetProperty(PR_EMAIL_ADDRESS) as string;
                return _emailAddressUtilities.IsValidEmailAddress(result)
                    ? result
                    : null; // When its not a valid email address, that's still a failure.
            }
            catch (Exception ex)
            {
                _logger.LogInformation($"Failed to get Email address from PropertyAccessor", ex);
                return null;
            };
        }

        #endregion
    }
}
