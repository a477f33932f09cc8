/*
 * Adapts a recipient model for WPF editing: access code and phone entry, the selectable
 * verifications, an index into them, a contact picture, and validation messages through
 * INotifyDataErrorInfo. IsReplyRecipient switches most members into a reply mode. In that mode
 * phone and code entry are disabled and a single verification is synthesized from the matching
 * participant of the conversation's incoming message. ItemChanged sets that flag from the new
 * item's conversation before re-announcing the dependent properties. Item property changes refresh
 * either the image alone or the access-related properties.
 */
namespace Melvimex.Internal.WPF.Wrappers;

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;
using EVerificationType = Melvimex.Communication.Api.Models.EVerificationType;
using PropertyChangedEventArgs = Melvimex.Common.Model.PropertyChangedEventArgs;

#pragma warning disable CA1001
public class MelvimexRecipientWrapper : WrapperBase<MelvimexRecipient>, INotifyDataErrorInfo
#pragma warning restore CA1001
{
    private static readonly Dictionary<int, EAccessRightType> _indexMapping
        = new Dictionary<int, EAccessRightType>
        {
            { 0, EAccessRightType.Melvimex },
            { 1, EAccessRightType.Sms },
            { 2, EAccessRightType.Password }
        };

    /// <summary>
    /// Raised only through OnErrorsChanged, which passes the affected property name.
    /// </summary>
    public event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public MelvimexRecipientWrapper(Dispatcher dispatcher) : base(dispatcher)
    {
    }

    private readonly object _x;

    public MelvimexRecipientWrapper(IMelvimexRecipient recipient, Dispatcher dispatcher, object x = null) : base(recipient as MelvimexRecipient, dispatcher)
    {
        _x = x;
    }

    public string AccessCode
    {
        get
        {
            // Passes straight through to the item; both accessors need a non-null item.
            return Item.AccessCode;
        }
        set
        {
            Item.AccessCode = value;
        }
    }

    public string AccessPhoneNumber
    {
        get
        {
            // Reply recipients always show an empty phone number, although the setter still writes
            // to the item.
            if (IsReplyRecipient)
            {
                return string.Empty;
            }

            return Item.AccessPhoneNumber;
        }
        set
        {
            Item.AccessPhoneNumber = value;
        }
    }

    public bool AccessRightIsMelvimex
    {
        get
        {
            // Only the first entry is checked. For a reply recipient, that entry is the
            // synthesized one built by Verifications.
            return Item != null && Verifications.Count > 0 && Verifications[0].VerificationType == EVerificationType.Melvimex;
        }
    }

    public bool AccessRightNotNone
    {
        get
        {
            if(IsReplyRecipient)
            {
                // In reply mode the flag comes from the synthesized verification rather than from
                // the item's own flag.
                return Item != null && Verifications.Count > 0 && Verifications[0].VerificationType != EVerificationType.None;
            }

            return Item != null && Item.AccessRightNotNone;
        }
    }

    public bool CanEnterAccessCode
    {
        get
        {
            if (IsReplyRecipient)
            {
                return false;
            }

            // Requires a selected verification; a null SelectedVerification throws here.
            return Item.SelectedVerification.VerificationType == EVerificationType.Password && Item.SelectedVerification.RequiresUserInput;
        }
    }

    public bool CanEnterPhonenumber
    {
        get
        {
            if (IsReplyRecipient)
            {
                return false;
            }

            return Item.SelectedVerification.VerificationType == EVerificationType.Sms && Item.SelectedVerification.RequiresUserInput;
        }
    }

    public bool HasErrors
    {
        get
        {
            if (Item != null)
            {
                // A phone validity that is still unknown (null) counts as an error because
                // GetValueOrDefault yields false. For example, null, or false with a valid code,
                // both make HasErrors true.
                bool accessPhoneNumberError = !Item.ValidPhoneNumber.GetValueOrDefault();
                bool accessCodeError = !Item.ValidAccessCode;

                return accessPhoneNumberError ||
                       accessCodeError;
            }

            return false;
        }
    }

    public bool HasImage
    {
        get => this.Image != null;
    }

    public BitmapImage Image
    {
        get
        {
            // The picture is fetched only when the contact, its book, the book's account and a
            // non-blank picture URL are all present, using the cache for that account.
            if (Item != null && Item.Contact != null && Item.Contact.Book != null && Item.Contact.Book.Account != null && !string.IsNullOrWhiteSpace(Item.Contact.PictureURL))
            {
                var cache = _melvimexCacheFactory.GetImageAssets(Item.Contact.Book.Account);
                var task = cache.GetBitmapImage(Item.Contact.PictureURL);

                if (task.IsCompleted)
                {
                    return task.GetAwaiter().GetResult();
                }

                task.ContinueWith((t) =>
                {
                    // Both names are raised because HasImage is computed by calling this getter,
                    // which can start another cache lookup.
                    OnPropertiesChanged(nameof(Image), nameof(HasImage));
                });
            }

            return null;
        }
    }

    private bool _isReplyRecipient;
    public bool IsReplyRecipient
    {
        get { return _isReplyRecipient; }
        set
        {
            if (_isReplyRecipient != value)
            {
                _isReplyRecipient = value;
                OnPropertiesChanged(nameof(IsReplyRecipient));
            }
        }
    }

    /// <summary>
    /// Gives "?" when no item is set.
    /// </summary>
    public string RecipientType => Item?.RecipientType.ToString() ?? "?";

    public bool NoneVerification
    {
        get
        {
            // In the context of an incoming message
            if ((Item?.SelectedVerification) != null)
            {
                // An incoming recipient counts as having no verification only when None is
                // selected and there is more than one option. With a single None option, the
                // result is false.
                return Item?.SelectedVerification?.VerificationType == EVerificationType.None && Item?.Verifications?.Count > 1;
            }

            // In the context of an outgoing reply no verifications are available, so this returns true.
            return !(Item?.SelectedVerification != null);
        }
    }

    public int SecurityIndex
    {
        get
        {
            if (IsReplyRecipient)
            {
                return 0;
            }

            // FindIndex returns -1 when the stored id matches no verification, and the clamp turns
            // that into 0, the first entry.
            int query = Item.Verifications.FindIndex(v => v.Id == Item.VerificationsId);
            
            return System.Math.Max(0, query);
        }
        set
        {
            if (!IsReplyRecipient)
            {
                // Out-of-range indexes are ignored, and so is any write in reply mode, where the
                // index is always 0.
                if (value < Verifications.Count && value >= 0)
                {
                    Item.VerificationsId = Verifications[value].Id;
                }
            }
        }
    }

    public string VerificationName
    {
        get
        {
            // A missing item or missing list counts as 2, giving an empty string. The name is
            // shown only when exactly one verification exists, and that name can still be null.
            if ((Item?.Verifications?.Count ?? 2) != 1)
            {
                return string.Empty;
            }
            return Item.Verifications
                .Select(v => v?.Name)
                .FirstOrDefault()!;
        }
    }

    public IList<EntityVerification> Verifications
    {
        get
        {
            if (IsReplyRecipient)
            {
                // Walks from the recipient's message to the incoming message's conversation and
                // matches the contact's email by exact string equality. This needs Item.Contact
                // and its email to be non-null whenever a participant list exists.
                ConversationParticipant p = Item?.Message?.Conversation?.IncomingMessage?.Conversation?.Participants?.FirstOrDefault(p => Item.Contact.EmailAddress.Equals(p.Email));

                // A missing participant or access right falls back to the email type. ConvertTypes
                // turns that into a None verification, while GetName gives it the email label.
                EAccessRightType itemType = p == null || p.AccessRight == null ? EAccessRightType.Email : p.AccessRight.AccessRightType;

                // A new one-element list is built on every read, so changes made to the returned
                // list are not kept.
                return new List<EntityVerification>()
                {
                    new EntityVerification()
                    {
                        RequiresUserInput = false,
                        VerificationType = ConvertTypes(itemType),
                        Name = GetName(itemType),
                        Description = p == null ? ResourceProvider.GetString("melvimexAccountVerificationIsReply_Text") : ResourceProvider.GetString("melvimexAccountVerificationSetBySender_Text")
                    }
                };
            }

            return Item.Verifications;
        }
    }

    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Name and picture changes refresh only Image and return early. HasImage is not raised
        // here.
        if (e.ChangedProperty == EPropertyChanged.NameContact || e.ChangedProperty == EPropertyChanged.Picture)
        {
            OnPropertyChanged("Image");

            return;
        }

        // Phone or verification changes re-announce everything that depends on the selected
        // verification, the same set that ItemChanged raises.
        if (e.ChangedProperty == EPropertyChanged.AccessPhoneNumber ||
            e.ChangedProperty == EPropertyChanged.VerificationType)
        {
            OnPropertiesChanged(
                nameof(AccessPhoneNumber),
                nameof(AccessCode),
                nameof(CanEnterAccessCode),
                nameof(CanEnterPhonenumber),
                nameof(Verifications),
                nameof(SecurityIndex),
                nameof(NoneVerification));
        }
    }

    protected override void ItemChanged(MelvimexRecipient oldItem, MelvimexRecipient newItem)
    {
        base.ItemChanged(oldItem, newItem);

        // Derived from the message's conversation. Set first, so the properties raised below are
        // read under the new flag.
        this.IsReplyRecipient = newItem is not null && newItem.Message is not null && newItem.Message.Conversation.IsReply;

        OnPropertiesChanged(
            nameof(AccessPhoneNumber),
            nameof(AccessCode),
            nameof(CanEnterAccessCode),
            nameof(CanEnterPhonenumber),
            nameof(Verifications),
            nameof(SecurityIndex),
            nameof(NoneVerification));
    }

    /// <summary>
    /// Email and any unlisted access-right type both map to a None verification.
    /// </summary>
    private EVerificationType ConvertTypes(EAccessRightType input)
    {
        switch (input)
        {
            case EAccessRightType.Password:
                return EVerificationType.Password;
            case EAccessRightType.Sms:
                return EVerificationType.Sms;
            case EAccessRightType.Melvimex:
                return EVerificationType.Melvimex;
            default:
                return EVerificationType.None;
        }
    }

    /// <summary>
    /// Email gets its own label here, even though ConvertTypes treats it as None.
    /// </summary>
    private string GetName(EAccessRightType input)
    {
        switch (input)
        {
            case EAccessRightType.Password:
                return ResourceProvider.GetString("melvimexAccountVerificationAccessCode_Text");
            case EAccessRightType.Sms:
                return ResourceProvider.GetString("melvimexAccountVerificationSms_Text");
            case EAccessRightType.Melvimex:
                return ResourceProvider.GetString("melvimexAccountVerificationMelvimex_Text");
            case EAccessRightType.Email:
                return ResourceProvider.GetString("melvimexAccountVerificationEmail_Text");
            default:
                return ResourceProvider.GetString("melvimexAccountVerificationNone_Text");
        }
    }

    private void OnErrorsChanged(string propertyName)
    {
        var handler = ErrorsChanged;
        if (handler != null)
        {
            handler(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Checks run in order and the first match wins. For the phone: empty gives the empty message,
    /// false gives invalid, unknown (null) gives checking, and true falls through to null. For the
    /// code: empty comes before invalid. Any other property name yields null, which means no
    /// errors. An item is required for both names.
    /// </summary>
    public IEnumerable GetErrors(string propertyName)
    {
        if (propertyName == "AccessPhoneNumber" &&
            string.IsNullOrEmpty(Item.AccessPhoneNumber))
        {
            return new List<string> { ResourceProvider.GetString("melvimexAccessRightEmptyPhone_Text") };
        }

        if (propertyName == "AccessPhoneNumber" &&
            Item.ValidPhoneNumber.HasValue)
        {
            if (!Item.ValidPhoneNumber.Value)
            {
                return new List<string> { ResourceProvider.GetString("melvimexAccessRightInvalidPhone_Text") };
            }
        }

        if (propertyName == "AccessPhoneNumber" &&
            !Item.ValidPhoneNumber.HasValue)
        {
            return new List<string> { ResourceProvider.GetString("melvimexAccessRightCheckingPhone_Text") };
        }

        if (propertyName == "AccessCode" &&
            string.IsNullOrEmpty(Item.AccessCode))
        {
            return new List<string> { ResourceProvider.GetString("melvimexAccessRightEmptyAccessCode_Text") };
        }

        if (propertyName == "AccessCode" &&
            !Item.ValidAccessCode)
        {
            return new List<string> { ResourceProvider.GetString("melvimexAccessRightInvalidAccessCode_Text") };
        }

        return null;
    }

    private bool MatchesContactEmail(ConversationParticipant p)
    {
        // Uses the same exact email comparison as the participant lookup in Verifications.
        return Item.Contact.EmailAddress.Equals(p.Email);
    }
}
