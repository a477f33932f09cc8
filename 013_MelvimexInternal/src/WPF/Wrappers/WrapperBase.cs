/*
 * Gives subclasses the Changed flag, which marks that the current item has raised a change since
 * it was assigned, plus the overridable hooks ItemChanged and Item_PropertyChanged. A Closed
 * notification from the item makes the wrapper drop it by setting Item to null; any other change
 * is raised again as an Item change and as ModelPropertyChanged.
 */
using System;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Internal.Models;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Keeps a weak subscription to one MelvimexBase item, moves it when the item changes, and
    /// forwards item changes to the UI thread.
    /// </summary>
    public class WrapperBase<T> : NotifyImpl, IDisposable where T : MelvimexBase
    {
        #region Constructors

        public WrapperBase(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public WrapperBase(T item, Dispatcher dispatcher) : this(dispatcher)
        {
            _item = item;

            try
            {
                // Subscribes to the first item with no previous item. _item is already set, so if
                // this throws, the error is logged and the wrapper still holds the item.
                ItemChanged(default!, item);
            }
            catch (Exception err)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(err, ELogLevel.Error);
            }
        }

        #endregion
        
        #region Members

        private T _item = default!;
        protected Common.Interfaces.ICacheFactory _melvimexCacheFactory = MelvimexCore.Get<Common.Interfaces.ICacheFactory>();

        #endregion

        #region Events

        public event EventHandler<PropertyChangedEventArgs>? ModelPropertyChanged;

        #endregion

        #region Properties

        public bool Changed { get; protected set; }

        public bool HasValue => Item is not null;

        public T? Item
        {
            get => _item;
            set
            {
                // ItemChanged runs before _item is replaced, so overrides see both the old and the
                // new item; the Item change is raised afterwards.
                if (_item != value)
                {
                    ItemChanged(_item!, value!);

                    _item = value!;

                    OnPropertyChanged(nameof(Item));
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unsubscribes and drops the item without raising a change for Item.
        /// </summary>
        public virtual void Dispose()
        {
            if (_item is not null)
            {
                _item.PropertyChangedWeak -= Item_PropertyChangedCall;
            }

            _item = default!;
        }

        protected virtual void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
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

            // Changed starts again at false for each newly assigned item.
            Changed = false;
        }

        protected void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Checked before queuing so no dispatcher work is posted when nobody listens, and
            // checked again inside because subscribers may leave before it runs.
            if (ModelPropertyChanged is not null)
            {
                OnUIThread(() =>
                {
                    ModelPropertyChanged?.Invoke(sender, e);
                });
            }
        }

        private void Item_PropertyChangedCall(object? sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.Closed)
            {
                // Going through the setter unsubscribes from the closed item and raises the Item
                // change.
                Item = null!;
            }
            else
            {
                Changed = true;

                // Raising Item again lets bindings on the item's members refresh even though the
                // reference is the same; the subclass hook runs last.
                OnPropertyChanged(nameof(Item));
                OnModelPropertyChanged(sender, e);

                Item_PropertyChanged(sender, e);
            }
        }

        #endregion
    }
}
