/*
 * Bindable wrapper that pairs an item with a Selected flag. Setting Selected raises
 * PropertyChanged when the value changes and then calls the optional callback with the item and
 * the new value.
 */
using System;
using Prism.Mvvm;

namespace Melvimex.Synctool.App.ViewModels.Utils
{
    class SelectableItem<T> : BindableBase
    {
        public T Item { get; private set; }

        private readonly Action<T, bool> _onSelectedChanged;
        private bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // The return value of SetProperty is ignored, so the callback runs even when the
                // value did not change.
                SetProperty(ref _selected, value);
                _onSelectedChanged?.Invoke(Item, value);
            }
        }

        public SelectableItem(T item)
        {
            Item = item;
        }

        public SelectableItem(T item, Action<T, bool> onSelectedChanged)
        {
            Item = item;
            _onSelectedChanged = onSelectedChanged;
        }
    }
}
