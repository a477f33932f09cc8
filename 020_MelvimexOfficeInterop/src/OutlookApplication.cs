/*
 * Thin wrapper that forwards calls to the Outlook application object given at construction. It
 * returns the resulting COM objects unreleased, so releasing them is left to callers.
 * GetOutlookMode reports Normal or Headless by whether any explorer window is open.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop
{
    internal class OutlookApplication : IOutlookApplication
    {
        #region Constant fields

        /// <summary>
        /// Outlook's GetNamespace accepts "MAPI" as its namespace type.
        /// </summary>
        internal const string NameSpaceType = "MAPI";

        #endregion

        #region Fields

        private readonly Outlook._Application _application;

        #endregion

        #region Constructors

        public OutlookApplication(Outlook._Application application)
        {
            _application = application;
        }

        #endregion

        public Outlook.NameSpace GetNameSpace()
        {
            return _application.GetNamespace(NameSpaceType);
        }

        public Outlook.Explorer GetActiveExplorer()
        {
            return _application.ActiveExplorer();
        }

        public Outlook.Inspector GetActiveInspector()
        {
            return _application.ActiveInspector();
        }

        public Outlook.Inspectors GetInspectors()
        {
            return _application.Inspectors;
        }

        /// <summary>
        /// Returns object because Outlook's active window may be either an Explorer or an
        /// Inspector.
        /// </summary>
        public object GetActiveWindow()
        {
            return _application.ActiveWindow();
        }

        /// <summary>
        /// Any open explorer means full Outlook mode. Zero explorers, or a null Explorers
        /// collection (null?.Count &gt; 0 is false), gives Headless.
        /// </summary>
        public OutlookMode GetOutlookMode()
        {
            if(_application.Explorers?.Count > 0)
            {
                return OutlookMode.Normal;
            }
            return OutlookMode.Headless;
        }
    }
}
