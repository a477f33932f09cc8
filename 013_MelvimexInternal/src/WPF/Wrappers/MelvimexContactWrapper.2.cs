/*
 * Wraps a contact for WPF display: an avatar color and initial, name strings, flags for
 * organization and personal details, and the contact and organization images. Both images load
 * through the image cache of the account that owns the contact's book; a getter returns null until
 * its load has finished and then raises its property together with the matching Has flag, so the
 * binding reads it again. Item_PropertyChanged maps the contact's change events onto those wrapper
 * properties.
 */
using System.Linq;
using System.Net.Mime;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;
using Melvimex.Mail;

namespace Melvimex.Internal.WPF.Wrappers;

public class MelvimexContactWrapper : WrapperBase<MelvimexContact>
{
    /// <summary>
    /// Only the first verification counts: [Direct, other] gives the primary color, while [other,
    /// Direct] or an empty list gives gray.
    /// </summary>
    public Color Color => Item?.Verifications?.Any() == true && Item?.Verifications?.FirstOrDefault()?.VerificationType == EVerificationType.Direct
        ? Resources.PrimaryColor
        : Colors.Gray;

    /// <summary>
    /// Example: FullName " anna" gives "A"; a blank name falls back to the original email, and a
    /// null Item or a blank name and email gives "?".
    /// </summary>
    public string FirstCharacter
    {
        get
        {
            if (Item != null)
            {
                if (!string.IsNullOrWhiteSpace(Item.FullName))
                {
                    // The whitespace check above means the trimmed string still has a first
                    // character.
                    return Item.FullName.TrimStart().First().ToString().ToUpper();
                }

                if (!string.IsNullOrWhiteSpace(Item.EmailAddress.Original))
                {
                    return Item.EmailAddress.Original.TrimStart().First().ToString().ToUpper();
                }
            }

            return "?";
        }
    }

    /// <summary>
    /// Reading this calls the Image getter, which can start a load.
    /// </summary>
    public bool HasImage => Image != null;
    
    public bool HasOrganizationImage => OrganizationImage != null;

    /// <summary>
    /// True when the organization block has any one of its four fields non-blank.
    /// </summary>
    public bool HasOrganizationInfo => Item != null 
                                                && Item.OriginalContact != null
                                                && Item.OriginalContact.Organization != null
                                                && (!string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.AccessRightPassword)
                                                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.FullName)
                                                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.Identifier)
                                                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.Phonenumber));
        
    /// <summary>
    /// Same rule as HasOrganizationInfo, applied to the personal block.
    /// </summary>
    public bool HasPersonalInfo => Item != null
                                       && Item.OriginalContact != null
                                       && Item.OriginalContact.Personal != null
                                       && (!string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.AccessRightPassword)
                                           || !string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.FullName)
                                           || !string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.Identifier)
                                           || !string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.Phonenumber));

    public BitmapImage Image
    {
        get
        {
            // The cache is looked up by the book's account, so a contact with no book or no
            // account never gets an image.
            if (Item != null && Item.Book != null && Item.Book.Account != null && !string.IsNullOrWhiteSpace(Item.PictureURL))
            {
                var cache = _melvimexCacheFactory.GetImageAssets(Item.Book.Account);
                var task = cache.GetBitmapImage(Item.PictureURL);
                
                if (task.IsCompleted) 
                {
                    return task.GetAwaiter().GetResult();
                }

                // Raises both names because HasImage is derived from Image.
                _ = task.ContinueWith(t => OnPropertiesChanged(nameof(Image), nameof(HasImage)));
            }

            return null;
        }
    }

    /// <summary>
    /// Only a null FullName falls through; an empty name is returned as it is. With no name and no
    /// email the localized unknown-recipient text is used.
    /// </summary>
    public string NameOrEmail
    {
        get
        {
            if (Item?.FullName != null)
                return Item.FullName;

            if (Item?.EmailAddress != null)
                return Item.EmailAddress.ToString();

            return ResourceProvider.GetString("melvimexUnknownRecipient_Text");
        }
    }

    public string DisplayName
    {
        get
        {
            // Example: FullName "Ann" with organization "Acme" gives "Ann (Acme)"; with no
            // organization the email domain goes in the parentheses, and with no email the text
            // becomes "Ann ()".
            if (Item?.FullName != null)
            {
                var name = Item.FullName;
                if (Item.OriginalContact?.Profile?.OrganizationName != null)
                {
                    name += " (" + Item.OriginalContact?.Profile?.OrganizationName +")";
                }
                else
                {
                    name += " (" + Item.EmailAddress?.Domain + ")";
                }
                return name;
            }

            if (Item?.EmailAddress != null)
                return Item.EmailAddress.ToString();

            return ResourceProvider.GetString("melvimexUnknownRecipient_Text");
        }
    }
    
    public BitmapImage OrganizationImage
    {
        get
        {
            // Requires the book's account and a non-blank OrganizationLogo on the original
            // contact's profile.
            if (Item?.Book?.Account != null && Item.OriginalContact?.Profile != null && !string.IsNullOrWhiteSpace(Item.OriginalContact.Profile.OrganizationLogo))
            {
                var cache = _melvimexCacheFactory.GetImageAssets(Item.Book.Account);
                var task = cache.GetBitmapImage(Item.OriginalContact.Profile.OrganizationLogo);
                
                if (task.IsCompleted) 
                {
                    return task.GetAwaiter().GetResult();
                }

                _ = task.ContinueWith(t => OnPropertiesChanged(nameof(OrganizationImage), nameof(HasOrganizationImage)));
            }
        
            return null;
        }
    }
    
    public MelvimexContactWrapper(System.Windows.Threading.Dispatcher dispatcher) : base(dispatcher)
    {
    }

    public MelvimexContactWrapper(IMelvimexContact recipient, System.Windows.Threading.Dispatcher dispatcher) : base(recipient as MelvimexContact, dispatcher)
    {
    }

    /// <summary>
    /// PictureURL and FullName changes refresh the image pair; a Verifications change refreshes
    /// Color and FirstCharacter.
    /// </summary>
    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.ChangedProperty == EPropertyChanged.PictureURL || e.ChangedProperty == EPropertyChanged.FullName)
        {
            OnPropertiesChanged(nameof(Image), nameof(HasImage));
        }
        else if (e.ChangedProperty == EPropertyChanged.Verifications)
        {
            OnPropertiesChanged(nameof(Color), nameof(FirstCharacter));
        }
    }
}
