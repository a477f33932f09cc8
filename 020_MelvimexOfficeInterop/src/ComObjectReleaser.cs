/*
 * Releases one COM object reference with Marshal.ReleaseComObject after checking that it is
 * non-null, is a COM object, and is not an Outlook Explorer, NameSpace or Application, which are
 * left unreleased. Releases run one at a time under a single lock, and failures are logged instead
 * of thrown.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop
{
    internal sealed class ComObjectReleaser : IComObjectReleaser
    {
        #region Fields

        private readonly ILogger<ComObjectReleaser> _logger;

        //Marshal.ReleaseComObject used in method TryRelease is not thread safe and can cause unexpected behavior and event crashes.
        //That is the reason why we need lock for this method.
        private readonly object _tryReleaseObjectLock = new object();

        #endregion

        #region Constructor

        public ComObjectReleaser(ILogger<ComObjectReleaser> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion

        /// <summary>
        /// Returns true only when ReleaseComObject ran without throwing. Null input, non-COM input,
        /// the excluded Outlook types, and errors in either the type check or the release all yield
        /// false.
        /// </summary>
        public bool TryRelease(object comObject)
        {
            bool isReleased = false;
            var isRelasable = false;
            try
            {
                if (comObject == null)
                {
                    _logger.LogDebug("Cannot release a null object.");
                }
                else if (!Marshal.IsComObject(comObject))
                {
                    _logger.LogWarning("Cannot release a non com object.");
                }
                else
                {
                    // Any exception from these type tests is logged and leaves isRelasable false,
                    // so nothing is released.
                    isRelasable = !(comObject is Outlook.Explorer || comObject is Outlook._NameSpace || comObject is Outlook._Application);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Trying to determine whether COM object is releasable failed.");
            }

            // The lock covers only the release call; the checks above run outside it.
            if (isRelasable)
            {
                lock (_tryReleaseObjectLock)
                {
                    try
                    {
                        Marshal.ReleaseComObject(comObject);
                        isReleased = true;
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e);
                    }
                }
            }

            return isReleased;
        }
    }
}
