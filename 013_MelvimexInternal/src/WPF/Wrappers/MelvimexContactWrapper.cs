using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Model;
using Melvimex.Communication.Api.Models;
using System.Windows.Threading;
using Melvimex.Common.Types;
using Melvimex.Localization.Provider;
using Melvimex.Internal.Models;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Wraps a contact for display: initial, badge colour, name, and the contact and organisation
    /// images loaded through the owning account's image cache.
    /// </summary>
    public class MelvimexContactWrapper : WrapperBase<MelvimexContact>
    {
        public Color Color
        {
            get
            {
                // Only the first verification counts. MelvimexUsers gives the primary colour; any
                // other type, or no verifications at all, gives grey.
                if (Item?.Verifications?.Any() == true && Item.Verifications?.FirstOrDefault()?.VerificationType == EVerificationType.Melvimex)
                {
                    return Common.Resources.PrimaryColor;
                }

                return Colors.Gray;
            }
        }

        /// <summary>
        /// Gets the first character.
        /// </summary>
        /// <value>
        /// The first character.
        /// </value>
        public string FirstCharacter
        {
            get 
            {
                if (Item != null)
                {
                    if (!string.IsNullOrWhiteSpace(Item.FullName))
                    {
                        // The non-blank check guarantees that TrimStart leaves a character for
                        // First(); for example, "  anna" gives "A".
                        return Item.FullName.TrimStart().First().ToString().ToUpper();
                    }
                    else if (!string.IsNullOrWhiteSpace(Item.EmailAddress.Original))
                    {
                        return Item.EmailAddress.Original.TrimStart().First().ToString().ToUpper();
                    }
                }

                // When there is neither a non-blank name nor a non-blank address, the result is
                // "?".
                return "?";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has image.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has image; otherwise, <c>false</c>.
        /// </value>
        public bool HasImage => Image != null;

        /// <summary>
        /// Gets a value indicating whether this instance has an organization image.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has an organization image; otherwise, <c>false</c>.
        /// </value>
        public bool HasOrganizationImage => OrganizationImage != null;

        /// <summary>
        /// Gets a value indicating whether this instance has organization information.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has organization information; otherwise, <c>false</c>.
        /// </value>
        public bool HasOrganizationInfo => Item?.OriginalContact?.Organization != null
                && (!string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.AccessRightPassword)
                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.FullName)
                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.Identifier)
                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Organization.Phonenumber));

        /// <summary>
        /// Gets a value indicating whether this instance has personal information.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has personal information; otherwise, <c>false</c>.
        /// </value>
        public bool HasPersonalInfo => Item?.OriginalContact?.Personal != null
                && (!string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.AccessRightPassword)
                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.FullName)
                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.Identifier)
                    || !string.IsNullOrWhiteSpace(Item.OriginalContact.Personal.Phonenumber));

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public BitmapImage? Image
        {
            get
            {
                // Image needs the book's account for the cache and a non-blank picture URL;
                // otherwise it is null.
                if (Item?.Book?.Account != null && !string.IsNullOrWhiteSpace(Item.PictureURL))
                {
                    var cache = _melvimexCacheFactory.GetImageAssets(Item.Book.Account);
                    var task = cache.GetBitmapImage(Item.PictureURL);
                    // Follows the same pattern as the profile picture: null while loading, then
                    // Image and HasImage are raised together, because HasImage is computed from
                    // Image.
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

                return null;
            }
        }

        public string NameOrEmail
        {
            get
            {
                // Only a null FullName falls back; an empty name is returned as it is. When there
                // is no address, the localized unknown-recipient text is used.
                return Item?.FullName ?? (Item?.EmailAddress == null ? ResourceProvider.GetString("melvimexUnknownRecipient_Text") : Item.EmailAddress.ToString());
            }
        }

        public string DisplayName
        {
            get
            {
                if (Item?.FullName != null)
                {
                    var text = Item.FullName;
                    // The suffix is the organisation name when the profile has one, else the
                    // address domain, for example "Anna (Org)".
                    if(Item.OriginalContact?.Profile?.OrganizationName != null)
                    {
                        text += $" ({Item.OriginalContact?.Profile?.OrganizationName})";
                    }
                    else
                    {
                        text += $" ({Item.EmailAddress?.Domain})";
                    }
                    return text;
                }
                else if (Item?.EmailAddress != null)
                {
                    return Item.EmailAddress.ToString();
                }

                return ResourceProvider.GetString("melvimexUnknownRecipient_Text");
            }
        }

        public BitmapImage? OrganizationImage
        {
            get
            {
                // The logo needs the book's account, a profile and a non-blank logo URL.
                if (Item?.Book?.Account != null && Item.OriginalContact?.Profile != null && !string.IsNullOrWhiteSpace(Item.OriginalContact.Profile.OrganizationLogo))
                {
                    var cache = _melvimexCacheFactory.GetImageAssets(Item.Book.Account);
                    var task = cache.GetBitmapImage(Item.OriginalContact.Profile.OrganizationLogo);
                    if (task.IsCompleted)
                    {
                        return task.GetAwaiter().GetResult();
                    }
                    else
                    {
                        // HasOrganizationImage is raised together with the image because it is
                        // derived from it.
                        task.ContinueWith(t =>
                        {
                            OnPropertiesChanged(nameof(OrganizationImage), nameof(HasOrganizationImage));
                        });
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MelvimexContactWrapper"/> class.
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        public MelvimexContactWrapper(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MelvimexContactWrapper"/> class.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public MelvimexContactWrapper(IMelvimexContact? recipient, Dispatcher dispatcher)
            : base(recipient as MelvimexContact, dispatcher)
        {
        }


        protected override void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Picture changes refresh Image and HasImage; original-contact changes refresh the
            // properties that read OriginalContact; verification changes refresh Color and
            // FirstCharacter.
            if (e.ChangedProperty == EPropertyChanged.PictureURL)
            {
                OnPropertiesChanged(nameof(Image), nameof(HasImage));
            }
            else if (e.ChangedProperty == EPropertyChanged.Original)
            {
                OnPropertiesChanged(nameof(DisplayName), nameof(HasOrganizationInfo), nameof(HasPersonalInfo), nameof(OrganizationImage), nameof(HasOrganizationImage));
            }
            else if(e.ChangedProperty == EPropertyChanged.Verifications)
            {
                OnPropertiesChanged(nameof(Color), nameof(FirstCharacter));
            }
        }
    }
}
