/*
 * Presents a conversation participant to the UI: an avatar built from a cached picture or from a
 * color and initial, a maskable access code, and optionally the verification methods loaded from
 * the account's contact book. Properties are computed on each read from the participant item.
 * Asynchronous results, images and verification methods, arrive later through property-change
 * notifications.
 */
using Melvimex.Internal.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Utils;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.WPF.Utils;

namespace Melvimex.Internal.WPF.Wrappers;

public class ParticipantWrapper : NotifyImpl
{
    /// <summary>
    /// Static, so verification loads from every participant wrapper are serialized against each
    /// other.
    /// </summary>
    private static readonly SimpleAsyncLock _syncLock = new();
    private bool _showAccessCode;
    protected ICacheFactory _melvimexCacheFactory = MelvimexCore.Get<ICacheFactory>();

    public string AccessCode
    {
        get
        {
            if (Item?.AccessRight?.ChallengeInformation is not null)
            {
                // Hidden codes are shown as one asterisk per character, so a six-character code
                // reads as six asterisks.
                return ShowAccessCode ?
                    Item.AccessRight.ChallengeInformation :
                    string.Concat(Enumerable.Repeat("*", Item.AccessRight.ChallengeInformation.Length));
            }
            return string.Empty;
        }
    }

    public IMelvimexAccount? Account
    {
        get;
    }

    public bool AllowVerificationUpdate
    {
        get; set;
    }

    public Color Color => Item is not null ? Utils.Utils.GenerateColor(Item.Email) : Utils.Utils.GenerateColor(null);

    /// <summary>
    /// Prefers the full name, then the email, each trimmed at the start and upper-cased; e.g. a
    /// full name of "  delta" gives "D", and no usable name or email gives "?".
    /// </summary>
    public string FirstCharacter => Item is not null ?
                    !String.IsNullOrWhiteSpace(Item.FullName) ? Item.FullName.TrimStart().First().ToString().ToUpper() :
                    !String.IsNullOrWhiteSpace(Item.Email) ? Item.Email.TrimStart().First().ToString().ToUpper() : "?"
                    : "?";

    public bool HasFullName => Item is not null && !string.IsNullOrWhiteSpace(Item.FullName);

    public bool HasImage => Image is not null;

    public BitmapImage? Image
    {
        get
        {
            if (Item is not null && Account is not null)
            {
                if (!string.IsNullOrWhiteSpace(Item.Picture))
                {
                    var imageCache = _melvimexCacheFactory.GetImageAssets(Account);
                    if (imageCache is not null)
                    {
                        var task = imageCache.GetBitmapImage(Item.Picture);
                        // A finished load returns the bitmap at once; otherwise null is returned
                        // now and the continuation raises Image and HasImage changes so bindings
                        // read this getter again.
                        if (task.IsCompleted)
                        {
                            return task.GetAwaiter().GetResult();
                        }
                        else
                        {
                            _ = task.ContinueWith(t => OnPropertiesChanged(nameof(Image), nameof(HasImage)));
                        }
                    }
                }
            }
            return null;
        }
    }

    public ConversationParticipant? Item { get; }

    public long QuoteCount
    {
        get; set;
    }

    public bool ShowAccessCode
    {
        get => _showAccessCode; set
        {
            // AccessCode depends on this flag, so both notifications are raised.
            _showAccessCode = value;
            OnPropertyChanged(nameof(ShowAccessCode));
            OnPropertyChanged(nameof(AccessCode));
        }
    }

    public IEnumerable<EntityVerification>? VerificationMethods
    {
        get;
        set;
    }

    public ParticipantWrapper(ConversationParticipant participant, IMelvimexAccount account, Dispatcher dispatcher, bool loadVerification = false)
        : base(dispatcher)
    {
        Item = participant;
        Account = account;
        if (loadVerification)
        {
            LoadVerificationMethods();
        }
    }

    public async Task UpdateContactPhoneNumber(IMelvimexContact contact, string? newPhoneNumber)
    {
        // Only the phone number is passed; the other detail arguments are empty strings.
        if (newPhoneNumber != null && Item!.Email is not null)
        {
            _ = await contact.UpdateContact2FADetailsAsync("", "", newPhoneNumber, "");
        }
    }

    private async Task LoadVerificationMethods()
    {
        try
        {
            using (var _ = await _syncLock.LockAsync())
            {
                // Checked inside the lock so a load already finished for this wrapper is not
                // repeated; a missing account or an empty email skips the load.
                if (VerificationMethods is null && Account is not null && !string.IsNullOrEmpty(Item!.Email))
                {
                    VerificationMethods = await Account.ContactBook.GetVerificationMethod(Item.Email);
                    OnPropertyChanged(nameof(VerificationMethods));
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged as warnings, and VerificationMethods stays null.
            MelvimexCore.Get<ILogger>().LogException(ex, Common.Types.ELogLevel.Warning);
        }
    }
}
