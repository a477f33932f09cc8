/*
 * Wraps a received contact for WPF binding and exposes three things: an avatar initial, a bitmap
 * image fetched through the account's image asset cache, and a check state. When the cache has not
 * finished loading the bitmap, Image returns null. Once the load completes, it raises change
 * notifications for Image and HasImage so the view reads it again. IsChecked notifies only when
 * its value actually changes.
 */
using System.Linq;
using Melvimex.Common;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Common.Interfaces;
using System.Windows.Threading;

#nullable enable
namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Contact Information like in ParticipantWrapper, however:
    /// 
    /// 1) Uses received contact information instead of a participant. (Contact Information is used more for components...)
    /// 2) Simplifies by forcing an account and refactoring in accordance.
    /// 3) Avoiding writing another wrappers of ParticipantWrapper.
    /// </summary>
    public class MelvimexContactInformationWrapper(IMelvimexAccount account, Dispatcher dispatcher, IContactInformation contact) : NotifyImpl(dispatcher)
    {
        private readonly IMelvimexAccount? _account = account;
        private bool _isChecked;
        public IContactInformation AddressInformation { get; } = contact;
        /// <summary>
        /// Initial shown in place of an image. It is the first non-space character of the full
        /// name, or of the email when the name is blank, upper-cased. For example, " ada" gives
        /// "A". It falls back to "?" when both are blank.
        /// </summary>
        public string FirstCharacter
        {
            get
            {
                if (_account != null && AddressInformation != null)
                {
                    if (!string.IsNullOrWhiteSpace(AddressInformation.FullName))
                    {
                        return AddressInformation.FullName!.TrimStart().First().ToString().ToUpper();
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(AddressInformation.EmailAddress))
                        {
                            return AddressInformation.EmailAddress!.TrimStart().First().ToString().ToUpper();
                        }
                    }
                }

                return "?";
            }
        }
        public bool HasImage
        {
            get
            {
                // Only checks that an image string exists, not that the bitmap could be loaded.
                return AddressInformation.ImageString != null;
            }
        }
        public System.Windows.Media.Imaging.BitmapImage? Image
        {
            get
            {
                if (_account != null && AddressInformation != null && HasImage)
                {
                    var imageCache = MelvimexCore.Get<ICacheFactory>().GetImageAssets(_account);

                    if (imageCache != null)
                    {
                        var task = imageCache.GetBitmapImage(AddressInformation.ImageString!);

                        // A task that has already completed is read synchronously, so the getter
                        // does not block the UI thread.
                        if (task.IsCompleted) //probably available in cache
                        {
                            return task.GetAwaiter().GetResult();
                        }
                        else
                        {
                            // Otherwise null is returned for now, and the continuation raises
                            // notifications so bindings re-read Image after the load finishes.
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
            get { return _isChecked; }
            set 
            {
                // Assigning the current value raises no change event.
                if (value != _isChecked)
                {
                    _isChecked = value; 
                    OnPropertyChanged(nameof(IsChecked));
                }

            }
        }
    }

}
