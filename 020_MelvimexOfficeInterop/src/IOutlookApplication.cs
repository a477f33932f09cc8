using Outlook = Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop
{
    /// <summary>
    /// The running Outlook application, so callers do not hold the interop type.
    /// </summary>
    public interface IOutlookApplication
    {
        Outlook.NameSpace GetNameSpace();

        Outlook.Explorer GetActiveExplorer();

        Outlook.Inspector GetActiveInspector();

        Outlook.Inspectors GetInspectors();

        /// <summary>
        /// An Explorer or an Inspector.
        /// </summary>
        object GetActiveWindow();

        OutlookMode GetOutlookMode();
    }
}
