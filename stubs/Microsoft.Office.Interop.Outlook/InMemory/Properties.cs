// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): in-memory MAPI properties (by tag or name
// URI, through PropertyAccessor) and user properties of an item.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class PropertyBag : PropertyAccessor
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public virtual object GetProperty(string SchemaName)
        {
            if (SchemaName != null && Values.TryGetValue(SchemaName, out var value))
            {
                return value;
            }

            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
        }

        /// <summary>
        /// Any name and value are kept as given; Outlook rejects a schema name that is not a valid
        /// tag or named-property URI.
        /// </summary>
        public void SetProperty(string SchemaName, object Value) => Values[SchemaName] = Value;

        public void DeleteProperty(string SchemaName)
        {
            if (SchemaName == null || !Values.Remove(SchemaName))
            {
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            }
        }
    }

    public class MailUserProperty : UserProperty
    {
        private readonly UserPropertyList _owner;

        public MailUserProperty(UserPropertyList owner, string name, OlUserPropertyType type)
        {
            _owner = owner;
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public OlUserPropertyType Type { get; }
        public bool IsUserProperty => true;
        public object Value { get; set; }

        public void Delete() => _owner.List.Remove(this);
    }

    public class UserPropertyList : ComList<UserProperty>, UserProperties
    {
        public UserPropertyList() : base(p => p.Name) { }

        public UserProperty this[object Index] => Get(Index);

        /// <summary>
        /// AddToFolderFields and DisplayFormat are ignored; Outlook also adds the field to the
        /// folder unless AddToFolderFields is false.
        /// </summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            if (Find(Name) != null)
            {
                throw new COMException("A user property named \"" + Name + "\" already exists.");
            }

            var property = new MailUserProperty(this, Name, Type);
            List.Add(property);
            return property;
        }

        public UserProperty Find(string Name, object Custom = null) =>
            List.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));

        public void Remove(int Index) => List.Remove(Get(Index));
    }
}
