/*
 * Base class for add-in controllers. On construction it subscribes to the core model-changed event
 * and passes each change to the overridable OnMelvimexModelChanged. While OutlookController
 * reports a send in progress, that forwarding is filtered. Close removes the subscription and
 * drops the add-in reference. SetDefaultTexts walks a ribbon control tree by reflection and writes
 * localized caption, supertip and screentip strings, which it looks up from each control's Id. The
 * Wait helpers block on async work through the task scheduler.
 */
namespace Melvimex.OfficePlugin.Controllers
{
    using AddinExpress.MSO;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Melvimex;
    using Melvimex.Common;
    using Melvimex.Common.Interfaces;
    using Melvimex.Common.Model;
    using Melvimex.Internal.Models;
    using Melvimex.Internal.Models.Interfaces;
    using Melvimex.Internal.Utils;
    using Melvimex.Accounts;
    using Melvimex.OfficePlugin.Addin;
    using Melvimex.OfficePlugin.Controllers.Interfaces;
    using Melvimex.Internal;
    using System.Reflection;
    using Melvimex.Localization;
    using Melvimex.Localization.Provider;

    public class AddinControllerBase : IAddinControllerBase
    {
        #region members

        /// <summary>
        /// Volatile so a write on one thread is seen by reads on other threads without a lock.
        /// Being static, the flag is shared by every controller instance.
        /// </summary>
        private static volatile bool _addinClosed;

        public static bool AddinClosed { get => _addinClosed; set => _addinClosed = value; }
        protected IAddinModule? Addin { get; private set; }
        /// <summary>
        /// Each service is resolved from the core locator once per instance, during field
        /// initialization, before the constructor body runs.
        /// </summary>
        protected readonly IActiveObject _melvimexActiveObject = Common.MelvimexCore.Get<IActiveObject>();
        protected readonly IAnalytics _melvimexAnalytics = Common.MelvimexCore.Get<IAnalytics>();
        protected readonly ILogger _melvimexLogReporter = Common.MelvimexCore.Get<ILogger>();
        protected readonly MelvimexMain _melvimexMain = Common.MelvimexCore.Get<MelvimexMain>();
        protected readonly ITaskScheduler _melvimexTaskScheduler = Common.MelvimexCore.Get<ITaskScheduler>();
        protected readonly IUIController _melvimexUIController = Common.MelvimexCore.Get<IUIController>();

        /// <summary>
        /// Property kinds that still reach subclasses while a send is in progress; every other
        /// change is dropped then. Example: a To change passes, but a property not in this list is
        /// ignored while sending.
        /// </summary>
        private readonly List<EPropertyChanged> _eventWhiteList = new List<EPropertyChanged>
        {
            EPropertyChanged.TO,
            EPropertyChanged.Recipients,
            EPropertyChanged.CustomMailProperties,
            EPropertyChanged.CC
        };

        #endregion members

        public AddinControllerBase(IAddinModule addin)
        {
            Addin = addin;

            // When the main object was not resolved, the subscription is skipped, so this
            // controller receives no model events.
            if (_melvimexMain != null)
            {
                _melvimexMain.MelvimexModelChangedEvent += OnMelvimexModelChangedEvent;
            }
        }

        /// <summary>
        /// Call this function when closing or unloading the controller so we don't recieve new events.
        /// </summary>
        public virtual void Close()
        {
            // Must run before the controller is discarded, because the event source holds a
            // delegate to this instance and would keep calling it.
            _melvimexMain.MelvimexModelChangedEvent -= OnMelvimexModelChangedEvent;

            Addin = null;
        }

        public void SetDefaultTexts(ADXRibbonCustomControl control)
        {
            // Starts the reflective walk at the given control; any Controls collection it has is
            // handled recursively.
            UpdateUIItem(control);
        }

        protected virtual void OnMelvimexModelChanged(IMelvimexMessageOutlookEmail message, PropertyChangedEventArgs eventArgs)
        {
        }

        protected void Wait(Func<Task> work)
        {
            // Blocks the caller until the work completes; how the context is freed is left to the
            // scheduler.
            _melvimexTaskScheduler.WaitContextFree(work);
        }

        protected TResult Wait<TResult>(Func<Task<TResult>> work)
        {
            return _melvimexTaskScheduler.WaitContextFree(work);
        }

        private void OnMelvimexModelChangedEvent(object sender, Common.Model.PropertyChangedEventArgs e)
        {
            // While sending, only whitelisted properties get past this check. Outside a send,
            // every change is forwarded.
            if (OutlookController.IsBusySending && !IsWhiteListed(e.ChangedProperty))
            {
                return;
            }

            // A message that isn't an IMelvimexMessageOutlookEmail reaches the handler as null.
            AddinCallWrapper.TryExecute(() => OnMelvimexModelChanged(sender as IMelvimexMessageOutlookEmail, e));
        }

        protected bool IsWhiteListed(EPropertyChanged property)
        {
            return _eventWhiteList.Contains(property);
        }

        /// <summary>
        /// Updates all text contained in the control (and its child-controls) based on the current language.
        /// </summary>
        private void UpdateUIItem(ADXRibbonControlCollection collection)
        {
            // Elements that are not custom controls become null through the cast and are skipped
            // by the null check in the overload.
            foreach (var c in collection)
            {
                UpdateUIItem(c as ADXRibbonCustomControl);
            }
        }

        /// <summary>
        /// Updates all text contained in the customRibbonControl (and its child-controls) based on the current language.
        /// </summary>
        private void UpdateUIItem(ADXRibbonCustomControl? customControl)
        {
            if (customControl == null)
            {
                return;
            }

            // Members are found by name through reflection, so any control type that exposes
            // Controls, Id, Caption, SuperTip or ScreenTip is handled without knowing its concrete
            // class.
            var type = customControl.GetType();

            var controlCollectionProperty = Array.Find(type.GetProperties(), info => info.Name == "Controls");
            if (controlCollectionProperty != null)
            {
                // Children are updated before the control itself, depth first.
                if (controlCollectionProperty.GetValue(customControl, null) is ADXRibbonControlCollection collection)
                {
                    UpdateUIItem(collection);
                }
            }

            string? controlId = null;

            var constantIdProperty = Array.Find(type.GetProperties(), info => info.Name == "Id");
            if (constantIdProperty != null && constantIdProperty.PropertyType == typeof(string))
            {
                controlId = constantIdProperty.GetValue(customControl) as string;
            }

            // Without a string Id no resource key can be built, so all texts of this control stay
            // unchanged.
            if (string.IsNullOrWhiteSpace(controlId))
            {
                return;
            }

            // Resource keys are the Id plus a suffix. For Id Foo the keys are Foo_Caption,
            // Foo_Supertip_message and Foo_Screentip_message.
            var caption = ResourceProvider.GetString(controlId + "_Caption", true);

            var captionProperty = Array.Find(type.GetProperties(), info => info.Name == "Caption");
            if (captionProperty != null && captionProperty.PropertyType == typeof(string))
            {
                // A missing caption is replaced by a fixed placeholder instead of keeping the
                // existing caption.
                captionProperty.SetValue(customControl, caption ?? "????????????????????");
            }

            var superTip = ResourceProvider.GetString(controlId + "_Supertip_message", false);
            var superTipProperty = Array.Find(type.GetProperties(), info => info.Name == "SuperTip");
            // Tips are written only when a resource exists, so controls without tip entries keep
            // their current tips.
            if (superTipProperty != null && superTipProperty.PropertyType == typeof(string) && superTip != null) 
            {
                superTipProperty.SetValue(customControl, superTip ?? "????????????????????");
            }

            var screenTip = ResourceProvider.GetString(controlId + "_Screentip_message", false);
            var screenTipProperty = Array.Find(type.GetProperties(), info => info.Name == "ScreenTip");
            if (screenTipProperty != null && screenTipProperty.PropertyType == typeof(string) && screenTip != null)
            {
                screenTipProperty.SetValue(customControl, screenTip ?? "????????????????????");
            }
        }
    }
}
