/*
 * A MediatR request carrying a mail item, its message ID and an icon. Its nested handler forwards
 * them to the mail icon utilities to set the icon on the item.
 */
using MediatR;

using Microsoft.Office.Interop.Outlook;

using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;

namespace Melvimex.OfficePlugin.Mail;

public class SetMailIconCommand : IRequest
{
    public MailItem MailItem { get; }
    public MelvimexMessageId MelvimexMessageId { get; }
    public MailIcon Icon { get; }

    public SetMailIconCommand(MailItem mailItem, MelvimexMessageId melvimexMessageId, MailIcon icon)
    {
        MailItem = mailItem;
        MelvimexMessageId = melvimexMessageId;
        Icon = icon;
    }

    public class Handler : RequestHandler<SetMailIconCommand>
    {
        private readonly IMailIconUtilities _mailIconUtilities;

        public Handler(IMailIconUtilities mailIconUtilities)
        {
            _mailIconUtilities = mailIconUtilities;
        }

        protected override void Handle(SetMailIconCommand request)
        {
            // Every request passes a fixed true as the fourth argument, so callers cannot choose
            // that flag through this command.
            _mailIconUtilities.SetIcon(request.MailItem, request.MelvimexMessageId, request.Icon, true);
        }
    }
}
