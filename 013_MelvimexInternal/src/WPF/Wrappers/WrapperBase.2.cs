/*
 * Generic base that wraps a model item and follows its weak property-change event. Replacing Item
 * moves the subscription from the old item to the new one, marks the wrapper unchanged and
 * notifies. Model changes mark it changed, re-raise Item and ModelPropertyChanged on the UI
 * thread, then call the overridable hook. A Closed notification from the model drops the item.
 */
using System;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Utils;

namespace Melvimex.Internal.WPF.Wrappers;

public class WrapperBase<T> : NotifyImpl, IDisposable where T : MelvimexBase
{
    private bool _changed;
    private T? _item;
    protected ICacheFactory _melvimexCacheFactory = MelvimexCore.Get<ICacheFactory>();

    public bool Changed
    {
        get => _changed;
        protected set => _changed = value;
    }

    public bool HasValue => Item is not null;

    public T? Item
    {
        get => _item;
        set
        {
            if (_item != value)
            {
                // Runs before the field is assigned so the subscription moves from the old item to
                // the new one.
                ItemChanged(_item, value);
                _item = value;
                OnPropertyChanged(nameof(Item));
            }
        }
    }

    public event EventHandler<Common.Model.PropertyChangedEventArgs>? ModelPropertyChanged;

    public WrapperBase(Dispatcher dispatcher) : base(dispatcher)
    {
    }

    public WrapperBase(T item, Dispatcher dispatcher) : this(dispatcher)
    {
        _item = item;
        try
        {
            // The constructor sets the field directly, so the subscription is made here; a failure
            // is logged as a warning instead of failing construction.
            ItemChanged(null!, _item);
        }
        catch(Exception ex)
        {
            MelvimexCore.Get<ILogger>().LogException(ex, Common.Types.ELogLevel.Warning);
        }
    }

    public virtual void Dispose()
    {
        if (_item is not null)
        {
            _item.PropertyChangedWeak -= Item_PropertyChangedCall;
        }
        // Cleared without a property-change notification.
        _item = null;
    }

    protected virtual void Item_PropertyChanged(object? sender, Common.Model.PropertyChangedEventArgs e)
    {
    }

    protected virtual void ItemChanged(T oldItem, T newItem)
    {
        if (oldItem is not null)
        {
            oldItem.PropertyChangedWeak -= Item_PropertyChangedCall;
        }
        if (newItem is not null)
        {
            newItem.PropertyChangedWeak += Item_PropertyChangedCall;
        }
        Changed = false;
    }

    protected void OnModelPropertyChanged(object? sender, Common.Model.PropertyChangedEventArgs e)
    {
        if (ModelPropertyChanged != null)
        {
            OnUIThread(() => ModelPropertyChanged?.Invoke(sender, e));
        }
    }

    private void Item_PropertyChangedCall(object? sender, Common.Model.PropertyChangedEventArgs e)
    {
        if (e.ChangedProperty == EPropertyChanged.Closed)
        {
            // Going through the setter unsubscribes from the closed item and notifies bindings.
            Item = null;
            return;
        }
        Changed = true;
        OnPropertyChanged(nameof(Item));
        OnModelPropertyChanged(sender, e);

        Item_PropertyChanged(sender, e);
    }
}
