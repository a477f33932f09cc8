/*
 * Presents one conversation event (participant added, removed, left, inaccessible or gaining
 * access) to the UI as localized text, a formatted local timestamp and flags. Text is built on
 * each read from the event's type, subject and originator. A message info request is passed on to
 * listeners through an event.
 */
using System;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.WPF.Utils;
using resxLoc = Melvimex.Localization.Provider.ResourceProvider;

namespace Melvimex.Internal.WPF.Wrappers;

public class EventWrapper : ConversationItemWrapper
{
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true for any Inaccessible event, or for a
    /// Removed event where someone else removed the subject; a participant leaving on their own
    /// gives false.
    /// </summary>
    public bool ConversationEventTypeIsInaccessibleOrRemoved =>
        Event.EventType is EConversationEventType.Inaccessible || Event.EventType is EConversationEventType.Removed && Event.Subject != Event.Originator;

    public bool ConversationEventTypeIsRemoved =>
        Event.EventType is EConversationEventType.Removed && Event.Subject != Event.Originator;

    public ConversationEvent Event
    {
        get;
    }

    public bool EventIsLatestInaccessible
    {
        get; set;
    }

    public override EItemWrapperType ItemType => EItemWrapperType.Event;

    /// <summary>
    /// Day, abbreviated month, four-digit year and 24-hour time; the quoted colon is literal rather
    /// than the culture's time separator.
    /// </summary>
    public string LocalDateTime => Event.Created.LocalDateTime.ToString("dd MMM yyyy, HH':'mm");

    public string ResolutionText => Event is not null && Event.EventType is EConversationEventType.Inaccessible ?
        string.Format(resxLoc.GetString("melvimexMessageParticipantInaccessibleResolved_Text"), Event.Originator) :
        string.Empty;

    public bool ShowDetailsPaneButton
    {
        get; set;
    }

    public string Text
    {
        get
        {
            if (Event is not null)
            {
                if (Event.EventType is EConversationEventType.Added)
                {
                    return string.Format(resxLoc.GetString("melvimexMessageParticipantAdded_Text"), Event.Subject, Event.Originator);
                }
                if (Event.EventType is EConversationEventType.Removed)
                {
                    // Same subject and originator means the participant left by themselves, so
                    // only the subject is formatted in; otherwise both the removed and the remover
                    // are named.
                    return Event.Subject == Event.Originator ?
                        string.Format(resxLoc.GetString("melvimexMessageParticipantLeftConversation_Text"), Event.Subject) :
                        string.Format(resxLoc.GetString("melvimexMessageParticipantRemoved_Text"), Event.Subject, Event.Originator);
                }
                if (Event.EventType is EConversationEventType.Inaccessible)
                {
                    return string.Format(resxLoc.GetString("melvimexMessageParticipantInaccessible_Text"), Event.Originator);
                }
                if (Event.EventType is EConversationEventType.IsGettingAccess)
                {
                    return string.Format(resxLoc.GetString("melvimexMessageParticipantGainedAccess_Text"), Event.Originator);
                }
            }
            // A null event or any other event type yields an empty string.
            return string.Empty;
        }
    }

    public event EventHandler? ShowMessageInfoTriggered;

    public EventWrapper(Dispatcher dispatcher, ConversationEvent eventData)
        : base(dispatcher)
    {
        Event = eventData;
    }

    public override void Dispose()
    {
    }

    public void ShowMessageInfo() => CallWrapper.WrapCall(() => ShowMessageInfoTriggered?.Invoke(this, EventArgs.Empty));
}
