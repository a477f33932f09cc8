/*
 * Wraps a conversation message's scheduled expiration into bindable display state: whether one is
 * set, which action was scheduled and by whom relative to the current user, the action's name and
 * a formatted local expiry time. The constructor records ScheduledExpirationSet and the ownership
 * flag first and only then runs the three refresh methods, because they read those values. Each
 * public setter raises PropertyChanged only when the value actually changes, so a refresh with
 * unchanged data sends no notification.
 */
using System;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.WPF.Wrappers;

/// <summary>
/// Extensions of <see cref="MessageWrapper"/>, handling message expiration.
/// </summary>
public class MessageWrapperExpirationStatus : NotifyImpl
{
    #region 1) Declarations ------------------------------------------------------------
    #region 1a) Private ----------------------------------------------------------------
    /// <summary>
    /// Whether the current user sent the message; it chooses between the ByMe and ByOther options.
    /// </summary>
    private readonly bool _isOwner;
    private string _expirationDateTime;
    private ExpirationSetByOptions _expirationSetBy;
    private string _scheduledExpirationAction;
    private bool _scheduledExpirationSet;
    #endregion
    #region 1b) Public -----------------------------------------------------------------
    public string ExpirationDateTime
    {
        get => _expirationDateTime;
        set
        {
            if (_expirationDateTime != value)
            {
                _expirationDateTime = value;
                OnPropertyChanged(nameof(ExpirationDateTime));
            }
        }
    }

    public ExpirationSetByOptions ExpirationSetBy
    {
        get => _expirationSetBy;
        private set
        {
            if (_expirationSetBy != value)
            {
                _expirationSetBy = value;
                OnPropertyChanged(nameof(ExpirationSetBy));
            }
        }
    }

    public ConversationMessageResponse Message { get; }

    public string ScheduledExpirationAction
    {
        get => _scheduledExpirationAction;
        set
        {
            if (_scheduledExpirationAction != value)
            {
                _scheduledExpirationAction = value;
                OnPropertyChanged(nameof(ScheduledExpirationAction));
            }
        }
    }

    public bool ScheduledExpirationSet
    {
        get => _scheduledExpirationSet;
        set
        {
            if (_scheduledExpirationSet != value)
            {
                _scheduledExpirationSet = value;
                OnPropertyChanged(nameof(ScheduledExpirationSet));
            }
        }
    }

    public MessageWrapperMelvimexExpirationCore ZivExpirationCore { get; set; }
    #endregion
    #endregion

    #region 2) Constructors -------------------------------------------------------------
    public MessageWrapperExpirationStatus(Dispatcher dispatcher, ConversationMessageResponse message, IMelvimexIncomingMessage zivMessage, bool isOwner) : base(dispatcher)
    {
        Message = message;
        ZivExpirationCore = new MessageWrapperMelvimexExpirationCore(dispatcher, zivMessage);
        // The refresh methods below read this flag instead of checking the message themselves, so
        // it has to be set before they run.
        ScheduledExpirationSet = message.ScheduledExpiration != null;
        _isOwner = isOwner;
        RefreshScheduledExpirationSetByValue();
        RefreshExpiration();
        RefreshScheduledExpirationAction();
    }
    #endregion

    #region 6) Functions ------------------------------------------------------------
    public void RefreshExpiration()
    {
        string result = string.Empty;

        if (ScheduledExpirationSet)
        {
            if (Message.ScheduledExpiration != null)
            {
                // The format gives a two-digit day, the abbreviated month name in the current
                // culture, a four-digit year and 24-hour time. The quoted colon forces a literal
                // ':' instead of the culture's time separator. Without a schedule the value stays
                // an empty string.
                result = Message.ScheduledExpiration.ExpiresAt.LocalDateTime.ToString("dd MMM yyyy, HH':'mm");
            }
        }

        ExpirationDateTime = result;
    }

    public void RefreshScheduledExpirationAction()
    {
        // Yields the enum member's name, or null when the message or its schedule is absent.
        ScheduledExpirationAction = Message?.ScheduledExpiration?.Action.ToString();
    }

    public void RefreshScheduledExpirationSetByValue()
    {
        // Stays None when no expiration is scheduled or when the action is neither Revoke nor
        // Delete.
        ExpirationSetByOptions result = ExpirationSetByOptions.None;

        if (ScheduledExpirationSet)
        {
            switch (Message.ScheduledExpiration.Action)
            {
                case EMessageExpirationAction.Revoke:
                    // For example, a Revoke on a message the current user sent gives
                    // RevokeScheduledByMe, while the same schedule seen by a recipient gives
                    // RevokeScheduledByOther.
                    result = _isOwner ? ExpirationSetByOptions.RevokeScheduledByMe : ExpirationSetByOptions.RevokeScheduledByOther;
                    break;

                case EMessageExpirationAction.Delete:
                    result = _isOwner ? ExpirationSetByOptions.DeleteScheduledByMe : ExpirationSetByOptions.DeleteScheduledByOther;
                    break;
            }
        }

        ExpirationSetBy = result;
    }
    #endregion
}
