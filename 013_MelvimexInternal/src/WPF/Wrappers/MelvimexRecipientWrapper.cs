/*
 * Adapts a recipient for a WPF security editor. It covers the access code, phone number,
 * verification list and selected index, the contact image and INotifyDataErrorInfo validation.
 * Nearly every member branches on IsReplyRecipient, which ItemChanged sets from the new item's
 * message conversation. For a reply recipient the verification list is a single entry synthesized
 * from the matching participant's access right, input is disabled, SecurityIndex is pinned to 0
 * and the phone number reads empty. Otherwise values come from the item's own verifications and
 * VerificationsId. Item property changes re-raise Image for contact or picture updates, and the
 * security group for access code or verification updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Claims;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <inheritdoc/>
    public class MelvimexRecipientWrapper : WrapperBase<MelvimexRecipient>, INotifyDataErrorInfo
    {
        public string AccessCode
        {
            get => Item.AccessCode;
            set => Item.AccessCode = value;
        }

        public string AccessPhoneNumber
        {
            // A reply recipient always reads an empty number, but the setter still writes through
            // to the item.
            get => IsReplyRecipient ? string.Empty : Item.AccessPhoneNumber;
            set => Item.AccessPhoneNumber = value;
        }

        /// <summary>
        /// Only the first entry of Verifications is tested, which for a reply recipient is the
        /// single synthesized entry.
        /// </summary>
        public bool AccessRightIsMelvimex => Item != null && Verifications.Count > 0 && Verifications[0].VerificationType == EVerificationType.Melvimex;

        public bool AccessRightNotNone
        {
            get
            {
                if (IsReplyRecipient)
                {
                    // For a reply recipient the answer comes from the synthesized entry. Otherwise
                    // it comes from the item's own flag, with a null item giving false.
                    return Item != null && Verifications.Count > 0 && Verifications[0].VerificationType != EVerificationType.None;
                }

                return Item?.AccessRightNotNone ?? false;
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

                // Input is offered only when the selected verification is Password and requires
                // user input. CanEnterPhonenumber applies the same rule for Sms.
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

        /// <summary>
        /// GetValueOrDefault turns a null ValidPhoneNumber into false, so a number that is still
        /// being checked counts as an error, as does an invalid access code. A null item reports no
        /// errors.
        /// </summary>
        public bool HasErrors => Item != null && (!Item.ValidPhoneNumber.GetValueOrDefault() || !Item.ValidAccessCode);

        public bool HasImage => Image != null;

        public BitmapImage Image
        {
            get
            {
                // The picture needs a contact whose book has an account. It is loaded from that
                // account's asset cache using the contact's PictureURL.
                if (Item?.Contact?.Book?.Account != null)
                {
                    if (!string.IsNullOrWhiteSpace(Item.Contact.PictureURL))
                    {
                        var cache = _melvimexCacheFactory.GetImageAssets(Item.Contact.Book.Account);
                        var bitmapCreationTask = cache.GetBitmapImage(Item.Contact.PictureURL);
                        if (bitmapCreationTask.IsCompleted)
                        {
                            return bitmapCreationTask.GetAwaiter().GetResult();
                        }
                        else
                        {
                            // An unfinished load returns null for now and later raises both Image
                            // and HasImage, because HasImage is derived from Image.
                            bitmapCreationTask.ContinueWith(_ =>
                             {
                                 OnPropertiesChanged(new string[] { nameof(Image), nameof(HasImage) });
                             });
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// True if the recipient IS an internal recipient of the reply
        /// </summary>
        public bool IsReplyRecipient
        {
            get
            {
                return _isReplyRecipient;
            }
            set
            {
                if (_isReplyRecipient != value)
                {
                    _isReplyRecipient = value;
                    // Raised only on an actual change. ItemChanged raises the dependent properties
                    // on its own either way.
                    OnPropertiesChanged(nameof(IsReplyRecipient));
                }
            }
        }

        /// <summary>
        /// A null item shows "?".
        /// </summary>
        public string RecipientType => Item?.RecipientType.ToString() ?? "?";

        // if the security is none, we disable the ui for security
        public bool NoneVerification => Item?.SelectedVerification is not null
            && Item?.SelectedVerification?.VerificationType == EVerificationType.None
            && Item?.Verifications?.Count > 1; // no reason to show this if there is only one (hardcoded) verification option to see (Notifies user that sender made the option)

        public int SecurityIndex
        {
            get
            {
                if (IsReplyRecipient)
                {
                    return 0; // to skip the warning for insufficient security
                }
                // The getter gives the position of the verification whose Id equals
                // VerificationsId. With Ids [5, 7, 9] and VerificationsId 7 it returns 1; with
                // VerificationsId 3, FindIndex gives -1 and Math.Max turns that into 0.
                var index = Item.Verifications.ToList().FindIndex(v => v.Id == Item.VerificationsId);
                return Math.Max(0, index);
            }
            set
            {
                if (!IsReplyRecipient)
                {
                    // Writes are ignored for reply recipients and for indexes outside the list. A
                    // valid index stores that entry's Id, not the index.
                    if (value < Verifications.Count && value >= 0)
                    {
                        Item.VerificationsId = Verifications[value].Id;
                    }
                }
            }
        }

        /// <summary>
        /// A null, empty or multi-entry list gives an empty string. A single entry gives its Name.
        /// </summary>
        public string VerificationName =>
            // if there is only one verification do we want to show the access right info to the (internal) recipient
            Item?.Verifications?.Count == 1 ? Item.Verifications.Select(v => v?.Name).FirstOrDefault() : string.Empty;

        public IList<EntityVerification> Verifications
        {
            get
            {
                if (IsReplyRecipient)
                {
                    // Finds the participant in the reply's incoming conversation whose email
                    // equals the contact's email. The comparison is an ordinal string Equals, so
                    // case matters. With no participant or no access right, the type falls back to
                    // Email.
                    var myParticipant = Item?.Message?.Conversation?.IncomingMessage?.Conversation?.Participants?.FirstOrDefault(p => Item.Contact.EmailAddress.Equals(p.Email));
                    var recipientAccessRightType = myParticipant?.AccessRight != null ? myParticipant.AccessRight.AccessRightType : EAccessRightType.Email;

                    // A new one-entry list is built on every read, and it never requires user
                    // input. The description tells apart a recipient missing from the conversation
                    // from one whose access right the sender set.
                    return new List<EntityVerification>() {
                        new EntityVerification() {
                            RequiresUserInput = false,
                            VerificationType = ConvertTypes(recipientAccessRightType),
                            Name = GetName(recipientAccessRightType),
                            Description = myParticipant == null ? ResourceProvider.GetString("melvimexAccountVerificationIsReply_Text") : ResourceProvider.GetString("melvimexAccountVerificationSetBySender_Text")
                        }
                    };
                }

                // A non-reply recipient returns the item's own list directly.
                return Item.Verifications;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <inheritdoc/>
        public MelvimexRecipientWrapper(Dispatcher dispatcher) : base(dispatcher) { }

        /// <inheritdoc/>
        public MelvimexRecipientWrapper(IMelvimexRecipient recipient, Dispatcher dispatcher, object x = null) : base(recipient as MelvimexRecipient, dispatcher)
        {
            _x = x;
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // The checks run in order and the first match wins. For AccessPhoneNumber, an empty
            // number beats an invalid one, and an invalid one beats a pending check, so "" with
            // ValidPhoneNumber null reports the empty-phone message.
            if (propertyName == nameof(AccessPhoneNumber) && string.IsNullOrEmpty(Item.AccessPhoneNumber))
            {
                return new List<string>
                {
                    ResourceProvider.GetString("melvimexAccessRightEmptyPhone_Text")
                };
            }

            if (propertyName == nameof(AccessPhoneNumber) && Item.ValidPhoneNumber.HasValue && Item.ValidPhoneNumber.Value == false)
            {
                return new List<string>
                {
                    ResourceProvider.GetString("melvimexAccessRightInvalidPhone_Text")
                };
            }

            if (propertyName == nameof(AccessPhoneNumber) && !Item.ValidPhoneNumber.HasValue)
            {
                return new List<string>
                {
                    ResourceProvider.GetString("melvimexAccessRightCheckingPhone_Text")
                };
            }

            // For AccessCode, emptiness is reported before invalidity. Any other property name, or
            // a value that passes, returns null.
            if (propertyName == nameof(AccessCode) && string.IsNullOrEmpty(Item.AccessCode))
            {
                return new List<string>
                {
                    ResourceProvider.GetString("melvimexAccessRightEmptyAccessCode_Text")
                };
            }

            if (propertyName == nameof(AccessCode) && !Item.ValidAccessCode)
            {
                return new List<string>
                {
                    ResourceProvider.GetString("melvimexAccessRightInvalidAccessCode_Text")
                };
            }

            return null;
        }

        /// <inheritdoc/>
        protected override void Item_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == Melvimex.Common.Model.EPropertyChanged.Contact || e.ChangedProperty == Melvimex.Common.Model.EPropertyChanged.PictureURL)
            {
                OnPropertyChanged(nameof(Image));
            }

            if (e.ChangedProperty == Melvimex.Common.Model.EPropertyChanged.AccessCode || e.ChangedProperty == Melvimex.Common.Model.EPropertyChanged.Verifications)
            {
                // Every property that depends on the verification setup is re-raised together, so
                // the editor re-reads the whole security section.
                OnPropertiesChanged(nameof(AccessPhoneNumber), nameof(AccessCode), nameof(CanEnterAccessCode), nameof(CanEnterPhonenumber), nameof(Verifications), nameof(SecurityIndex), nameof(NoneVerification));
            }
        }

        /// <inheritdoc/>
        protected override void ItemChanged(MelvimexRecipient oldItem, MelvimexRecipient newItem)
        {
            base.ItemChanged(oldItem, newItem);

            // A recipient counts as a reply recipient only when it has a message whose
            // conversation is a reply. A null item or message gives false. Set first, so the
            // properties raised below are read under the new flag.
            IsReplyRecipient = newItem?.Message != null && newItem.Message.Conversation.IsReply;
            // These are raised even when IsReplyRecipient kept its value, because the new item
            // alone can change every one of them.
            OnPropertiesChanged(nameof(AccessPhoneNumber), nameof(AccessCode), nameof(CanEnterAccessCode),
                nameof(CanEnterPhonenumber), nameof(Verifications), nameof(SecurityIndex), nameof(NoneVerification));
        }

        /// <summary>
        /// Only Password, Sms and Melvimex keep a matching verification type. Email and any other
        /// value become None, while GetName still labels Email with its own text.
        /// </summary>
        private Melvimex.Communication.Api.Models.EVerificationType ConvertTypes(EAccessRightType input)
        {
            switch (input)
            {
                case EAccessRightType.Password:
                    {
                        return EVerificationType.Password;
                    }
                case EAccessRightType.Sms:
                    {
                        return EVerificationType.Sms;
                    }
                case EAccessRightType.Melvimex:
                    {
                        return EVerificationType.Melvimex;
                    }
                default:
                    {
                        return EVerificationType.None;
                    }
            }
        }

        /// <summary>
        /// Returns the localized display name for an access right type. Types without a case get
        /// the "none" text.
        /// </summary>
        private string GetName(EAccessRightType input)
        {
            switch (input)
            {
                case EAccessRightType.Password:
                    {
                        return ResourceProvider.GetString("melvimexAccountVerificationAccessCode_Text");
                    }
                case EAccessRightType.Sms:
                    {
                        return ResourceProvider.GetString("melvimexAccountVerificationSms_Text");
                    }
                case EAccessRightType.Melvimex:
                    {
                        return ResourceProvider.GetString("melvimexAccountVerificationMelvimex_Text");
                    }
                case EAccessRightType.Email:
                    {
                        return ResourceProvider.GetString("melvimexAccountVerificationEmail_Text");
                    }
                default:
                    {
                        return ResourceProvider.GetString("melvimexAccountVerificationNone_Text");
                    }
            }
        }
        private readonly object _x;
        private bool _isReplyRecipient = false;
    }
}
