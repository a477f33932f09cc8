using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations;


namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Shared base for the Outlook operation classes, giving each one the common services.
    /// </summary>
    internal abstract class OperationsBase
    {
        /// <summary>
        /// Each instance resolves these services from MelvimexCore when it is constructed, so they
        /// must be registered before any operations object is created.
        /// </summary>
        protected readonly IActiveObject _melvimexActiveObject = MelvimexCore.Get<IActiveObject>();
        protected readonly IAnalytics _melvimexAnalytics = MelvimexCore.Get<IAnalytics>();
        protected readonly ILogger _melvimexLogReporter = MelvimexCore.Get<ILogger>();
        protected readonly MelvimexMain _melvimexMain = MelvimexCore.Get<MelvimexMain>();
        protected readonly ITaskScheduler _melvimexTaskScheduler = MelvimexCore.Get<ITaskScheduler>();
        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();
    }
}
