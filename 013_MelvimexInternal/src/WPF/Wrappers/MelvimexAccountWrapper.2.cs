/*
 * Wraps an account for WPF binding, exposing its alias list, a display string for its delegate, a
 * selection flag and a profile image, and raising change notifications for each. When a new
 * account is assigned, ItemChanged recomputes the delegate text and aliases; afterwards
 * Item_PropertyChanged maps the account's own change events onto the wrapper's properties.
 * ProfileImage loads through the account's image cache: a bitmap is returned only when the load
 * has already finished; otherwise the getter returns null and a change notification makes the
 * binding read it again once the load is done.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Windows.Media.Imaging;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Internal.Account.Model;

namespace Melvimex.Internal.WPF.Wrappers;

public class MelvimexAccountWrapper : WrapperBase<Internal.Account.Model.Account>
{
    /// <summary>
    /// Comma-separated aliases, set only by ItemChanged and SetDelegateName; the private setter
    /// raises a change only when the text differs.
    /// </summary>
    private string _aliasList;

    public string AliasList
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

    private string _delegateNameOrEmail;

    /// <summary>
    /// The delegate's full name, its canonical email when the name is blank, or empty when there is
    /// no delegate.
    /// </summary>
    public string DelegateNameOrEmail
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
    
    private bool _isSelected;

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
    /// Re-raised by Item_PropertyChanged whenever ConnectionStatus or IsDelegated changes.
    /// </summary>
    public bool IsDelegatedAndNotLoggedIn => Item.IsDelegated && !Item.IsLoggedIn;

    public BitmapImage ProfileImage
    {
        get
        {
            // A null Profile, a null PictureURL or a blank PictureURL all give no image.
            if (Item != null && Item.Profile is { PictureURL: not null } && !string.IsNullOrWhiteSpace(Item.Profile.PictureURL))
            {
                var cache = _melvimexCacheFactory.GetImageAssets(Item);

                // With no cache the getter returns null and schedules no refresh.
                if (cache != null)
                {
                    var task = cache.GetBitmapImage(Item.Profile.PictureURL);
                
                    // A finished task is read synchronously; if it faulted, GetResult rethrows its
                    // exception out of this getter.
                    if (task.IsCompleted)
                    {
                        return task.GetAwaiter().GetResult();
                    }

                    // The continuation runs whether the load succeeds or fails, raising
                    // ProfileImage so the binding calls this getter again.
                    _ = task.ContinueWith(t => OnPropertyChanged(nameof(ProfileImage)));
                }
            }

            return null;
        }
    }

    public MelvimexAccountWrapper(System.Windows.Threading.Dispatcher dispatcher) : base(dispatcher)
    {

    }

    /// <summary>
    /// The cast uses 'as', so an IMelvimexAccount that is not an Account gives a wrapper with a
    /// null Item.
    /// </summary>
    public MelvimexAccountWrapper(IMelvimexAccount account, System.Windows.Threading.Dispatcher dispatcher) : base(account as Internal.Account.Model.Account, dispatcher)
    {

    }

    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.ChangedProperty == EPropertyChanged.ProfilePictureURL)
        {
            OnPropertiesChanged(nameof(ProfileImage));
        }

        if (e.ChangedProperty == EPropertyChanged.ConnectionStatus || e.ChangedProperty == EPropertyChanged.IsDelegated)
        {
            // Refreshes the aliases as well as the delegate text.
            SetDelegateName();

            OnPropertyChanged(nameof(IsDelegatedAndNotLoggedIn));
        }
    }

    protected override void ItemChanged(Internal.Account.Model.Account oldItem, Internal.Account.Model.Account newItem)
    {
        try
        {
            // The base handling runs before the derived values are rebuilt from newItem.
            base.ItemChanged(oldItem, newItem);

            // A null newItem leaves the previous delegate text and aliases in place.
            if (newItem != null)
            {
                DelegateNameOrEmail = GetDelegateName(newItem);
                AliasList = string.Join(", ", newItem?.Aliases ?? new HashSet<EmailAddress>());
                OnPropertiesChanged(nameof(ProfileImage));
            }
        }
        catch (System.Exception exc)
        {
            // Exceptions, such as the one GetDelegateName throws for a non-IMelvimexAccount
            // delegate, are logged at Error level and not rethrown.
            MelvimexCore.Get<ILogger>().LogException(exc, ELogLevel.Error, Item);
        }
    }
    
    private void SetDelegateName()
    {
        try
        {
            DelegateNameOrEmail = GetDelegateName(Item);
            AliasList = string.Join(", ", Item?.Aliases ?? new HashSet<EmailAddress>());
        }
        catch (System.Exception exc)
        {
            MelvimexCore.Get<ILogger>().LogException(exc, ELogLevel.Error, Item);
        }
    }

    private string GetDelegateName(Internal.Account.Model.Account account)
    {
        if (account == null || account.Delegate == null)
        {
            return string.Empty;
        }

        // A delegate that is not an IMelvimexAccount becomes null here and the next line throws;
        // ItemChanged and SetDelegateName catch and log that.
        var melvimexDelegate = account.Delegate as IMelvimexAccount;

        // Example: a delegate with FullName "  " returns its EmailAddress.Canonical; FullName
        // "Ann" returns "Ann".
        if (string.IsNullOrWhiteSpace(melvimexDelegate.Profile.FullName))
        {
            return melvimexDelegate.EmailAddress.Canonical;
        }

        return melvimexDelegate.Profile.FullName;
    }
}
