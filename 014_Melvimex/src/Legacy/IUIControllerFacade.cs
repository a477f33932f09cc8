using System;

namespace Melvimex.Legacy
{
    /// <summary>
    /// Interface that defines <see cref="Melvimex.UIController"/> functionality
    /// </summary>
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IUIControllerFacade
    {
        /// <summary>
        /// Single legacy entry point that returns no result to the caller.
        /// </summary>
        void ShowGeneralSettingsDialog();
    }
}
