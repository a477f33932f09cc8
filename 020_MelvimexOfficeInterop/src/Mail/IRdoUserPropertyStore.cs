using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Writes custom properties on a Redemption mail.
    /// </summary>
    internal interface IRdoUserPropertyStore
    {
        void Set(string propertyName, string propertyValue, global::Redemption.RDOMail mail, MelvimexMessageId melvimexMessageId, bool doSave = false, bool appendValueIfPropertyAlreadyExists = false);
    }
}
