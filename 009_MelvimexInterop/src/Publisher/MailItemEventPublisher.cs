/*
 * Turns change notifications into typed mail item events for subscribers. Recipient and sender
 * changes target whichever session is currently active. Sent and activate notifications name a
 * session by its id. Recipient changes go through the event throttler, while the other three
 * events are raised directly.
 */
using System;
using Melvimex.Common.Throttler.Contracts;
using Melvimex.Interop.Provider.Contracts;

namespace Melvimex.Interop.Publisher;

public class MailItemEventPublisher
{
    private readonly IInspectorSessionProvider       _inspectorSessionProvider;
    private readonly IEventThrottler<MailItemEventArgs> _eventThrottler;

    public event EventHandler<MailItemEventArgs>? RecipientsChanged;
    public event EventHandler<MailItemEventArgs>? SenderChanged;
    public event EventHandler<MailItemEventArgs>? Sent;
    public event EventHandler<MailItemEventArgs>? Activate;

    public MailItemEventPublisher(IInspectorSessionProvider inspectorSessionProvider, IEventThrottler<MailItemEventArgs> eventThrottler)
    {
        _inspectorSessionProvider = inspectorSessionProvider;
        _eventThrottler           = eventThrottler;
    }

    public void OnRecipientsChanged()
    {
        // With no active session the notification is dropped.
        if (_inspectorSessionProvider.Active == null)
        {
            return;
        }

        // The handler, sender and args are handed to the throttler instead of being invoked here.
        _eventThrottler.Invoke(RecipientsChanged, this, new MailItemEventArgs(_inspectorSessionProvider.Active.MailItem));
    }

    public void OnSendUsingAccountChanged()
    {
        if (_inspectorSessionProvider.Active == null)
        {
            return;
        }

        SenderChanged?.Invoke(this, new MailItemEventArgs(_inspectorSessionProvider.Active.MailItem));
    }

    public void OnSent(int inspectorSessionId)
    {
        // Unknown ids are ignored, so a session already removed by EndSession raises no Sent
        // event.
        var session = _inspectorSessionProvider.ById(inspectorSessionId);

        if (session == null)
        {
            return;
        }

        Sent?.Invoke(this, new MailItemEventArgs(session.MailItem));
    }

    public void OnActivate(int inspectorSessionId)
    {
        var session = _inspectorSessionProvider.ById(inspectorSessionId);

        if (session == null)
        {
            return;
        }

        Activate?.Invoke(this, new MailItemEventArgs(session.MailItem));
    }
}
