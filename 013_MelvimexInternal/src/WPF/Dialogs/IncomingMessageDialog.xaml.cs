namespace Melvimex.Internal.WPF.Dialogs
{
    using System;

    using Melvimex.Common;
    using Melvimex.Common.Types;
    using Melvimex.Internal.Models.Interfaces;
    using Melvimex.Internal.WPF.Custom;

    /// <summary>
    /// Interaction logic for IncomingMessageDialog.xaml
    /// </summary>
    public partial class IncomingMessageDialog : MelvimexDialogBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IncomingMessageDialog"/> class.
        /// </summary>
        /// <param name="zivIncomingMessage">Incoming message</param>
        public IncomingMessageDialog(IMelvimexIncomingMessage zivIncomingMessage)
        {
            // Failures are logged and not rethrown, so the dialog is still constructed, possibly
            // without a message shown.
            try
            {
                this.InitializeComponent();

                this.MessageControl.SetMessage(zivIncomingMessage, false);
            }
            catch (Exception e)
            {
                // If the message is null, a null account is passed to the logger.
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e, ELogLevel.Error, zivIncomingMessage?.Account);
            }
        }
    }
}
