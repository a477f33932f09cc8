/*
 * Turns one conversation event (participant added, removed, left, made inaccessible or given
 * access again) into display strings and flags for the conversation view. The message and
 * resolution texts fill localized templates with the event's Subject and Originator. Removals
 * split on whether those two are equal: if they differ, someone removed another participant; if
 * they match, the participant left. The wrapper holds nothing to release, and its info action only
 * raises ShowMessageInfoTriggered for a subscriber to handle.
 */
using System;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class EventWrapper : ConversationItemWrapper
    {
        #region Constructors

        public EventWrapper(Dispatcher dispatcher, ConversationEvent eventData) : base(dispatcher)
        {
            Event = eventData;
        }

        #endregion
        
        #region Properties
        /// <summary>
        /// True for an inaccessible participant or for a removal by someone else; a participant
        /// leaving on their own (Subject equals Originator) is excluded, matching the Removed split
        /// in Text.
        /// </summary>
        public bool ConversationEventTypeIsInaccessibleOrRemoved =>
            Event.EventType == EConversationEventType.Inaccessible ||
            (Event.EventType == EConversationEventType.Removed && Event.Subject != Event.Originator);
        
        public bool ConversationEventTypeIsRemoved =>
            Event.EventType == EConversationEventType.Removed && Event.Subject != Event.Originator;

        public ConversationEvent Event { get; }

        public bool EventIsLatestInaccessible { get; set; }
        
        public override EItemWrapperType ItemType => EItemWrapperType.Event;

        /// <summary>
        /// Converted to local time and formatted as two-digit day, abbreviated month name,
        /// four-digit year, then 24-hour time; the colon is quoted so it stays literal instead of
        /// becoming the culture's time separator.
        /// </summary>
        public string LocalDateTime => Event.Created.LocalDateTime.ToString("dd MMM yyyy, HH':'mm");

        /// <summary>
        /// Only inaccessible events get a resolution line; every other type, or a null Event,
        /// yields an empty string.
        /// </summary>
        public string ResolutionText => Event is not null && Event.EventType == EConversationEventType.Inaccessible ? 
            string.Format(ResourceProvider.GetString("melvimexMessageParticipantInaccessibleResolved_Text"), Event.Originator) : 
            string.Empty;

        public bool ShowDetailsPaneButton { get; set; }

        public string Text
        {
            get
            {
                if (Event is not null)
                {
                    switch (Event.EventType)
                    {
                        case EConversationEventType.Added:
                            return string.Format(
                                ResourceProvider.GetString("melvimexMessageParticipantAdded_Text"),
                                Event.Subject, Event.Originator);
                        
                        // This guarded case must come before the plain Removed case, which then
                        // catches only self-removals where Subject equals Originator.
                        case EConversationEventType.Removed when Event.Subject != Event.Originator:
                            return string.Format(
                                ResourceProvider.GetString("melvimexMessageParticipantRemoved_Text"),
                                Event.Subject, Event.Originator);

                        case EConversationEventType.Removed:
                            return string.Format(
                                ResourceProvider.GetString("melvimexMessageParticipantLeftConversation_Text"),
                                Event.Subject);
                        
                        case EConversationEventType.Inaccessible:
                            return string.Format(
                                ResourceProvider.GetString("melvimexMessageParticipantInaccessible_Text"),
                                Event.Originator);
                        
                        case EConversationEventType.Accessible:
                            return string.Format(
                                ResourceProvider.GetString("melvimexMessageParticipantGainedAccess_Text"),
                                Event.Originator);
                    }
                }

                // Reached for a null Event or for an event type with no case above, so such events
                // render as empty text.
                return string.Empty;
            }
        }
        
        #endregion

        #region Methods

        public override void Dispose()
        {
            // Don't need to dispose of anything at this point
        }

        #endregion

        #region Events

        public event EventHandler? ShowMessageInfoTriggered;

        #endregion

        #region Methods

        public void ShowMessageInfo()
        {
            CallWrapper.WrapCall(() => 
            {
                ShowMessageInfoTriggered?.Invoke(this, EventArgs.Empty);
            });
        }

        #endregion
    }
}
