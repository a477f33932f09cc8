/*
 * Wraps an account model for WPF binding and exposes values derived from it: the alias list, the
 * delegate's name or email, the profile image and a delegated-but-not-logged-in flag, plus a
 * selection flag. When the wrapped item is replaced, ItemChanged recomputes the delegate name and
 * alias list and signals a profile image refresh. When the item reports its own changes,
 * Item_PropertyChanged refreshes only the affected values. The profile image comes from a
 * per-account image cache. If that load has not finished, the getter returns null and raises a
 * change notification when it does, so bindings read it again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class MelvimexAccountWrapper : WrapperBase<Internal.Account.Model.Account>
    {
        /// <summary>
        /// Derived text values are kept in fields, so their setters can skip notifications when the
        /// recomputed text is unchanged; both stay null until an item is set or a delegate change
        /// arrives.
        /// </summary>
        private string? _aliasList;
        private string? _delegateNameOrEmail;
        private bool _isSelected;

        /// <summary>
        /// Gets the aliaslist.
        /// </summary>
        /// <value>
        /// The aliaslist.
        /// </value>
        public string? AliasList
        {
            get => _aliasList;
            private set
            {
                if (_aliasList != value)
                {
                    _aliasList = value;
                    OnPropertyChanged(nameof(AliasList));
                }
            }
        }

        /// <summary>
        /// Gets the delegate name or email.
        /// </summary>
        /// <value>
        /// The delegate name or email.
        /// </value>
        public string? DelegateNameOrEmail
        {
            get => _delegateNameOrEmail;
            private set
            {
                if (_delegateNameOrEmail != value)
                {
                    _delegateNameOrEmail = value;
                    OnPropertyChanged(nameof(DelegateNameOrEmail));
                }
            }
        }

        /// <summary>
        /// Unlike the derived values, the selection flag has a public setter and is never touched
        /// when the wrapped item changes.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is delegated and not logged in.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is delegated and not logged in; otherwise, <c>false</c>.
        /// </value>
        public bool IsDelegatedAndNotLoggedIn => Item.IsDelegated && !Item.IsLoggedIn;

        /// <summary>
        /// Gets the profile image.
        /// </summary>
        /// <value>
        /// The profile image.
        /// </value>
        public BitmapImage? ProfileImage
        {
            get
            {
                // No profile or a blank picture URL gives null without asking the cache.
                if (Item?.Profile != null && !string.IsNullOrWhiteSpace(Item.Profile.PictureURL))
                {
                    var cache = _melvimexCacheFactory.GetImageAssets(Item);
                    if (cache != null)
                    {
                        var task = cache.GetBitmapImage(Item.Profile.PictureURL);
                        // A load the cache has already finished is returned directly.
                        if (task.IsCompleted)
                        {
                            return task.GetAwaiter().GetResult();
                        }
                        else
                        {
                            // Otherwise the getter returns null now, and the continuation raises
                            // the change notification; the binding's next read then finds the task
                            // completed and gets the bitmap.
                            task.ContinueWith(t =>
                            {
                                OnPropertyChanged(nameof(ProfileImage));
                            });
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MelvimexAccountWrapper"/> class.
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        public MelvimexAccountWrapper(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MelvimexAccountWrapper"/> class.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public MelvimexAccountWrapper(IMelvimexAccount? account, Dispatcher dispatcher)
            : base(account as Internal.Account.Model.Account, dispatcher)
        {
        }

        protected override void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A profile change may carry a new picture URL, so only the image is refreshed.
            if (e.ChangedProperty == EPropertyChanged.Profile)
            {
                OnPropertiesChanged(nameof(ProfileImage));
            }

            // A connection or delegate change can alter both IsDelegated/IsLoggedIn and the
            // delegate itself, so the name, the aliases and the flag are all recomputed.
            if (e.ChangedProperty == EPropertyChanged.ConnectionStatus || e.ChangedProperty == EPropertyChanged.Delegate)
            {
                SetDelegateName();
                OnPropertyChanged(nameof(IsDelegatedAndNotLoggedIn));
            }
        }

        protected override void ItemChanged(Internal.Account.Model.Account? oldItem, Internal.Account.Model.Account? newItem)
        {
            try
            {
                base.ItemChanged(oldItem, newItem);

                // When the new item is null, the previous delegate name and alias list are left as
                // they were.
                if (newItem != null)
                {
                    DelegateNameOrEmail = GetDelegateName(newItem);
                    // Aliases are joined by their string form in set order; for example, two
                    // aliases a@x and b@y give "a@x, b@y", and no aliases give an empty string.
                    AliasList = string.Join(", ", new List<EmailAddress>(newItem?.Aliases ?? new HashSet<EmailAddress>()));
                    OnPropertiesChanged(nameof(ProfileImage));
                }
            }
            catch (Exception ex)
            {
                // Failures, such as the delegate cast in GetDelegateName, are logged at debug
                // level and swallowed, so switching items never throws to the caller.
                MelvimexCore.Get<ILogger>().LogException(ex, Common.Types.ELogLevel.Debug, Item);
            }
        }

        /// <summary>
        /// Reads the current Item, which may be null; that gives an empty delegate name and an
        /// empty alias list.
        /// </summary>
        private void SetDelegateName()
        {
            try
            {
                DelegateNameOrEmail = GetDelegateName(Item);
                AliasList = string.Join(", ", new List<EmailAddress>(Item?.Aliases ?? new HashSet<EmailAddress>()));
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e, Common.Types.ELogLevel.Debug, Item);
            }
        }

        /// <summary>
        /// Prefers the delegate's full name and falls back to its canonical address; for example, a
        /// delegate with a blank full name gives its canonical email, and no delegate gives an
        /// empty string.
        /// </summary>
        private string GetDelegateName(Internal.Account.Model.Account? account)
        {
            if (account == null || account.Delegate == null)
            {
                return string.Empty;
            }

            // The cast throws if Delegate is not an IMelvimexAccount; both callers catch and log
            // that.
            var delegateAccount = (IMelvimexAccount)account.Delegate!;

            if (!string.IsNullOrWhiteSpace(delegateAccount.Profile.FullName))
            {
                return delegateAccount.Profile.FullName!;
            }

            return delegateAccount.EmailAddress.Canonical;
        }
    }
}
