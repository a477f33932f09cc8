using Microsoft.Office.Interop.Outlook;
using AddinExpress.MSO;

namespace Melvimex.OfficePlugin.Utils
{
    /// <summary>
    /// The loaded add-in module, set by AddinModule.Load, and the Outlook objects reached through it.
    /// </summary>
    public static class OutlookActions
    {
        public static ADXAddinModule Addin { get; set; }

        /// <summary>
        /// Null before the add-in is loaded or after Outlook let go of it.
        /// </summary>
        public static _Application OutlookApp => Addin?.HostApplication as _Application;

        public static NameSpace NameSpace => OutlookApp?.GetNamespace("MAPI");
    }
}
