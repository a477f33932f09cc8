/*
 * Wraps an Outlook application object behind IOutlookApplication, forwarding each call to it
 * directly and deriving the running mode from its explorer count.
 */
using Microsoft.Office.Interop.Outlook;

using _Application = Microsoft.Office.Interop.Outlook._Application;

namespace Melvimex.Office.Interop
{
    internal class OutlookApplication : IOutlookApplication
    {
        internal const string NameSpaceType = "MAPI";

        private readonly _Application _application;

        public OutlookApplication(_Application application)
        {
            _application = application;
        }

        public NameSpace GetNameSpace()
        {
            return _application.GetNamespace(NameSpaceType);
        }

        public Explorer GetActiveExplorer()
        {
            return _application.ActiveExplorer();
        }

        public Inspector GetActiveInspector()
        {
            return _application.ActiveInspector();
        }

        public Inspectors GetInspectors()
        {
            return _application.Inspectors;
        }

        public object GetActiveWindow()
        {
            // Returned as object because Outlook's active window can be either an Explorer or an
            // Inspector.
            return _application.ActiveWindow();
        }

        public OutlookMode GetOutlookMode() {
            // If Explorers is null, the null-conditional yields null, null > 0 is false, and the
            // result is Modal. With one open explorer, Count is 1 and the result is Full.
            if (_application.Explorers?.Count > 0) {
                return OutlookMode.Full;
            }

            return OutlookMode.Modal;
        }
    }
}
