namespace Melvimex.Office.Interop
{
    public interface IOfficeComObjectReleaser : IGenericComObjectReleaser
    {
        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">MailItem COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.MailItem obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Inspector COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Inspector obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Inspectors COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Inspectors obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Items COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Items obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Recipient COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Recipient obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Recipients COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Recipients obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">ExchangeUser COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.ExchangeUser obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">ExchangeDistributionList COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.ExchangeDistributionList obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">AddressEntry COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.AddressEntry obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">PropertyAccessor COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.PropertyAccessor obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">UserProperties COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.UserProperties obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">UserProperty COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.UserProperty obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Explorer COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Explorer obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">MAPIFolder COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.MAPIFolder obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Document COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Word.Document obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Store COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Store obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Stores COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Stores obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Selection COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Selection obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Account COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Account obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Accounts COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Accounts obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Bookmarks COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Word.Bookmarks obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Bookmark COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Word.Bookmark obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Window COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Word.Window obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Attachment COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Attachment obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="range">Range COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Word.Range range);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Attachments COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Outlook.Attachments obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Selection COM object to release.</param>
        void TryRelease(Microsoft.Office.Interop.Word.Selection obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">NameSpace COM object to release.</param>
        [System.Obsolete("We should never release NameSpace.", error: true)]
        void TryRelease(Microsoft.Office.Interop.Outlook._NameSpace obj);

        /// <summary>
        /// Release the COM object from memory.
        /// </summary>
        /// <param name="obj">Application COM object to release.</param>
        [System.Obsolete("We should never release Application.", error: true)]
        void TryRelease(Microsoft.Office.Interop.Outlook._Application obj);
    }
}
