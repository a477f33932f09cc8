using System;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.WPF.Custom;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Provides a dialog for the SAML password adoption.
    /// </summary>
    public partial class SAMLPasswordAdoptDialog : MelvimexDialogBase
    {
        public string Password => PasswordInput.Password;

        /// <summary>
        /// Initializes a new instance of the <see cref="SAMLPasswordAdoptDialog"/> class.
        /// </summary>
        public SAMLPasswordAdoptDialog()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<ILogger>().LogException(exception);
            }
        }

        private void mainControl_PrimaryButtonClicked(object sender, EventArgs e)
        {
            Close();
        }

        private void mainControl_SecondaryButtonClicked(object sender, EventArgs e)
        {
            // Cleared so callers reading Password after cancel get an empty string rather than
            // what was typed.
            PasswordInput.Password = "";
            Close();
        }
    }
}
