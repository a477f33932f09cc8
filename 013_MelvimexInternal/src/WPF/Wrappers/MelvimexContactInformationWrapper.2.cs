/*
 * Wraps a contact for WPF binding. It exposes an uppercase initial as a fallback letter, a bitmap
 * taken from the account's image asset cache, and a checked flag that raises change notifications.
 * The image getter never blocks: while the bitmap task is still running it returns null, and when
 * the task ends it raises notifications for Image and HasImage so bindings read the getter again.
 */
using System.Linq;
using System.Windows.Media.Imaging;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class MelvimexContactInformationWrapper : NotifyImpl
    {
        private readonly IMelvimexAccount _account;
        private bool _isChecked;

        public IContactInformation AddressInformation { get; }

        public string FirstCharacter
        {
            get
            {
                // Both the account and the contact must be set, even though this getter only reads
                // the contact. The initial is the first non-blank character of the full name, or
                // else of the email address, in uppercase. For example, " anna" gives "A". If no
                // initial can be found, the result is "?".
                if (_account != null && AddressInformation != null)
                {
                    if (!string.IsNullOrWhiteSpace(AddressInformation.FullName))
                    {
                        return AddressInformation.FullName.TrimStart().First().ToString().ToUpper();
                    }

                    if (!string.IsNullOrWhiteSpace(AddressInformation.EmailAddress))
                    {
                        return AddressInformation.EmailAddress.TrimStart().First().ToString().ToUpper();
                    }
                }

                return "?";
            }
        }

        public bool HasImage
        {
            get
            {
                return AddressInformation.ImageString != null;
            }
        }

        public BitmapImage Image
        {
            get
            {
                if (_account != null
                    && AddressInformation != null
                    && HasImage)
                {
                    // Fetching an image needs both the account and an ImageString. If the cache
                    // factory returns no asset store for the account, the getter returns null and
                    // raises no notification.
                    var awd = MelvimexCore.Get<ICacheFactory>().GetImageAssets(_account);

                    if (awd != null)
                    {
                        var task = awd.GetBitmapImage(AddressInformation.ImageString);

                        // A finished task is read synchronously, so the UI thread never waits on
                        // an unfinished one.
                        if (task.IsCompleted)
                        {
                            return task.GetAwaiter().GetResult();
                        }
                        else
                        {
                            // The continuation only raises notifications and does not return the
                            // bitmap. The binding must call the getter again to pick up the image.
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

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }

            set
            {
                // Notifications are raised only on a real change, so setting the same value again
                // raises none.
                if (value != _isChecked)
                {
                    _isChecked = value;

                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public MelvimexContactInformationWrapper(IMelvimexAccount account, System.Windows.Threading.Dispatcher dispatcher, IContactInformation contact) : base(dispatcher)
        {
            _account = account;
            AddressInformation = contact;
        }
    }
}
