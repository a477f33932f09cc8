/*
 * Presents one conversation participant for the WPF view: avatar initial, color and picture, a
 * maskable access code, and the participant's verification methods. The picture comes from the
 * account's image cache; if it is not ready yet, bindings are told to read it again later.
 * Verification methods can be loaded at construction, in the background and behind a lock shared
 * by all participant wrappers; failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Utils;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class ParticipantWrapper : NotifyImpl
    {
        #region Constructors

        public ParticipantWrapper(ConversationParticipant participant, IMelvimexAccount? account, 
            Dispatcher dispatcher, bool loadVerification = false) : base(dispatcher)
        {
            Item = participant;
            Account = account;
            
            // Started without awaiting, so the constructor returns before the methods arrive;
            // VerificationMethods raises its change once they are loaded.
            if (loadVerification)
            {
                LoadVerificationMethods();
            }
        }

        #endregion
        
        #region Members

        private bool _showAccessCode = false;
        protected ICacheFactory _melvimexCacheFactory = MelvimexCore.Get<ICacheFactory>();
        /// <summary>
        /// Static, so verification loads from all participant wrappers run one at a time.
        /// </summary>
        private static SimpleAsyncLock _syncLock = new SimpleAsyncLock();
        
        #endregion

        #region Properties

        /// <summary>
        /// Shows the challenge text only while ShowAccessCode is set, and otherwise one asterisk
        /// per character, so a four-character code shows as four asterisks. With no challenge
        /// information the result is an empty string.
        /// </summary>
        public string AccessCode => Item?.AccessRight?.ChallengeInformation switch
        {
            not null when ShowAccessCode => Item.AccessRight.ChallengeInformation,
            not null => string.Concat(Enumerable.Repeat<string>("*", Item.AccessRight.ChallengeInformation.Length)),
            _ => string.Empty,
        };

        /// <summary>
        /// Gets the account that the participant is associated with, if they are known.
        /// </summary>
        public IMelvimexAccount? Account { get; }

        public bool AllowVerificationUpdate { get; set; }

        /// <summary>
        /// A missing Item passes null to GenerateColor in place of an email.
        /// </summary>
        public System.Windows.Media.Color Color => Item is null ? 
            Utils.Utils.GenerateColor(null!) : Utils.Utils.GenerateColor(Item.Email);

        /// <summary>
        /// First non-blank character of the full name, else of the email, in upper case: "  anna"
        /// gives "A". If both are blank or missing, the result is "?".
        /// </summary>
        public string FirstCharacter => (Item?.FullName, Item?.Email) switch
        {
            (string fullName, _) when !string.IsNullOrWhiteSpace(fullName) => fullName.TrimStart().First().ToString().ToUpper(),
            (_, string email) when !string.IsNullOrWhiteSpace(email) => email.TrimStart().First().ToString().ToUpper(),
            (_, _) => "?"
        };

        public bool HasFullName => Item is not null && !string.IsNullOrWhiteSpace(Item.FullName);
        
        public bool HasImage => Image is not null;

        public System.Windows.Media.Imaging.BitmapImage? Image
        {
            get
            {
                if (Item is not null && Account is not null && !string.IsNullOrWhiteSpace(Item.Picture))
                {
                    var assets = _melvimexCacheFactory.GetImageAssets(Account);

                    if (assets is not null)
                    {
                        // A finished task returns its bitmap at once. An unfinished one returns
                        // null for now and raises Image and HasImage when it completes, so
                        // bindings call this getter again.
                        var task = assets.GetBitmapImage(Item.Picture);

                        if (task.IsCompleted)
                        {
                            return task.GetAwaiter().GetResult();
                        }
                        else
                        {
                            task.ContinueWith(t =>
                            {
                                OnPropertiesChanged(nameof(Image), nameof(HasImage));
                            });
                        }
                    }
                }

                return null;
            }
        }

        public ConversationParticipant Item { get; }

        public long QuoteCount { get; set; }

        /// <summary>
        /// Raises ShowAccessCode and AccessCode, so bindings on AccessCode refresh.
        /// </summary>
        public bool ShowAccessCode
        {
            get => _showAccessCode;
            set
            {
                _showAccessCode = value;

                OnPropertyChanged(nameof(ShowAccessCode));
                OnPropertyChanged(nameof(AccessCode));
            }
        }

        public IEnumerable<EntityVerification>? VerificationMethods { get; set; }

        #endregion


        /// <summary>
        /// Only the phone number is passed to the contact's two-factor update, with the other three
        /// arguments as empty strings; nothing is sent when the new number or the participant's
        /// email is null.
        /// </summary>
        public async Task UpdateContactPhoneNumber(IMelvimexContact contact, string newPhoneNumber)
        {
            if (newPhoneNumber is not null && Item.Email is not null)
            {
                await contact.UpdateContact2FADetailsAsync("", "", newPhoneNumber, "");
            }
        }


        private async Task LoadVerificationMethods()
        {
            try
            {
                using (await _syncLock.LockAsync())
                {
                    // Checked inside the lock, so a caller that waited does not load again methods
                    // that are already set.
                    if (VerificationMethods is null && Account is not null && !string.IsNullOrEmpty(Item.Email))
                    {
                        VerificationMethods = await Account.ContactBook.GetVerificationMethod(Item.Email);
                        OnPropertyChanged(nameof(VerificationMethods));
                    }
                }
            }
            catch (Exception err)
            {
                MelvimexCore.Get<ILogger>().LogException(err, ELogLevel.Error);
            }
        }
    }
}
