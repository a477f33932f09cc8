// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the in-memory collections behind its
// 1-based collection interfaces, and the delegates of the events the in-memory objects raise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public delegate void CancelEventHandler(ref bool Cancel);

    public delegate void ResponseEventHandler(object Response, ref bool Cancel);

    public delegate void ItemSendEventHandler(object Item, ref bool Cancel);

    public delegate void NewMailExEventHandler(string EntryIDCollection);

    /// <summary>
    /// A 1-based list: an index is a position (1..Count) or, where <paramref name="nameOf"/> is given, a name.
    /// </summary>
    public class ComList<T> : IEnumerable
    {
        private readonly Func<T, string> _nameOf;

        public ComList(Func<T, string> nameOf = null)
        {
            _nameOf = nameOf;
        }

        public List<T> List { get; } = new List<T>();

        public int Count => List.Count;

        protected T Get(object index)
        {
            if (index is string name && _nameOf != null)
            {
                foreach (var item in List)
                {
                    if (string.Equals(_nameOf(item), name, StringComparison.OrdinalIgnoreCase))
                    {
                        return item;
                    }
                }
            }
            else if (index != null && !(index is string))
            {
                int i = Convert.ToInt32(index);
                if (i >= 1 && i <= List.Count)
                {
                    return List[i - 1];
                }
            }

            throw new COMException("Array index out of bounds.");
        }

        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
    }

    public class ExplorerList : ComList<Explorer>, Explorers
    {
        public Explorer this[object Index] => Get(Index);
    }

    public class InspectorList : ComList<Inspector>, Inspectors
    {
        public Inspector this[object Index] => Get(Index);

        /// <summary>Raised when an inspector opens.</summary>
        public event Action<Inspector> NewInspector;

        internal void Open(Inspector inspector)
        {
            List.Add(inspector);
            NewInspector?.Invoke(inspector);
        }
    }

    public class StoreList : ComList<Store>, Stores
    {
        public StoreList() : base(s => s.DisplayName) { }

        public Store this[object Index] => Get(Index);
    }

    public class AccountList : ComList<Account>, Accounts
    {
        public AccountList() : base(a => a.DisplayName) { }

        public Account this[object Index] => Get(Index);
    }

    public class AddressEntryList : ComList<AddressEntry>, AddressEntries
    {
        public AddressEntryList() : base(a => a.Name) { }

        public AddressEntry this[object Index] => Get(Index);
    }

    public class FolderList : ComList<MAPIFolder>, Folders
    {
        private readonly MailFolder _owner;

        public FolderList(MailFolder owner) : base(f => f.Name)
        {
            _owner = owner;
        }

        public MAPIFolder this[object Index] => Get(Index);

        /// <summary>
        /// Type is ignored and no check is made for an existing subfolder of the same name, unlike
        /// Outlook, where Type sets the folder's default item type and a duplicate name raises an
        /// error.
        /// </summary>
        public MAPIFolder Add(string Name, object Type = null)
        {
            var folder = new MailFolder(Name, _owner.OwnerStore, _owner);
            List.Add(folder);
            return folder;
        }
    }

    public class SelectionList : ComList<object>, Selection
    {
        public object this[object Index] => Get(Index);
    }

    /// <summary>The items of a folder (live), or a restricted snapshot of them.</summary>
    public class ItemList : ComList<object>, Items
    {
        public object this[object Index] => Get(Index);

        public Items Restrict(string Filter)
        {
            var result = new ItemList();
            result.List.AddRange(List.Where(item => item is Mail mail && FilterMatcher.Matches(mail, Filter)));
            return result;
        }
    }
}
