using System;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Legacy;

namespace Melvimex.Internal
{
    /// <summary>
    /// Forwards to the IUIController resolved from MelvimexCore when the facade is constructed.
    /// </summary>
    [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
    internal class MelvimexUIControllerFacade : IUIControllerFacade
    {
        public void ShowGeneralSettingsDialog()
        {
            _melvimexUIController.ShowGeneralSettingsDialog();
        }

        private readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();
    }
}
