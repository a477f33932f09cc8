/*
 * Exposes the recipient and sender change notifications of MailItemEventPublisher through the
 * legacy facade interface, and forwards each call unchanged. Sent and activate are not exposed.
 */
using System;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Interop.Publisher;

[Obsolete("DO NOT USE! Only here for legacy reasons.")]
public class MailItemEventPublisherFacade : IMailItemEventPublisherFacade
{
    private readonly MailItemEventPublisher _mailItemEventPublisher;

    public MailItemEventPublisherFacade(MailItemEventPublisher mailItemEventPublisher)
    {
        _mailItemEventPublisher = mailItemEventPublisher;
    }

    public void OnRecipientsChanged()
    {
        _mailItemEventPublisher.OnRecipientsChanged();
    }

    public void OnSendUsingAccountChanged()
    {
        _mailItemEventPublisher.OnSendUsingAccountChanged();
    }
}
