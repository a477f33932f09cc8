/*
 * Identifies a file by server ID, or by name and size when no ID is set, with equality and hashing
 * that follow the same rule so identifiers can serve as dictionary or set keys. An instance starts
 * empty, takes explicit values, copies another IMelvimexFileIdentifier, or reads a local path,
 * whose full path becomes the ID.
 */
namespace Melvimex.Internal.Models
{
    #region Namespaces

    using System;
    using System.IO;
    using Melvimex.Internal.Models.Interfaces;

    #endregion

    public class MelvimexFileIdentifier : IMelvimexFileIdentifier, IEquatable<IMelvimexFileIdentifier>
    {
        #region Properties

        public string ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Size has no setter, so only the constructors set it; the parameterless one leaves it 0.
        /// </summary>
        public long Size { get; }

        #endregion

        public MelvimexFileIdentifier()
        {
        }

        public MelvimexFileIdentifier(string name, long size, string id)
        {
            Name = name;
            Size = size;
            ID = id;
        }

        public MelvimexFileIdentifier(IMelvimexFileIdentifier copy)
        {
            Name = copy.Name;
            Size = copy.Size;
            ID = copy.ID;
        }

        public MelvimexFileIdentifier(string path)
        {
            Name = Path.GetFileName(path);
            // FileInfo.Length reads the size from disk, so the file must exist or
            // FileNotFoundException is thrown.
            Size = new FileInfo(path).Length;
            ID = path;
        }

        #region Methods

        public static bool operator !=(MelvimexFileIdentifier x, MelvimexFileIdentifier y)
        {
            return !(x == y);
        }

        public static bool operator ==(MelvimexFileIdentifier x, MelvimexFileIdentifier y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;

            // Name and size decide only when both IDs are null or empty; otherwise the IDs are
            // compared, so an identifier with an ID never equals one without.
            if (string.IsNullOrEmpty(x.ID) && string.IsNullOrEmpty(y.ID)) return x.Name == y.Name && x.Size == y.Size;
            return x.ID == y.ID;
        }

        public override bool Equals(object obj)
        {
            return obj is IMelvimexFileIdentifier fileIdentifier && this == (MelvimexFileIdentifier)fileIdentifier;
        }

        public bool Equals(IMelvimexFileIdentifier other)
        {
            return this == (MelvimexFileIdentifier)other;
        }

        public override int GetHashCode()
        {
            // Follows the rule in ==, using the ID when present and otherwise Name XOR Size, so
            // equal identifiers get equal hashes.
            if (!string.IsNullOrEmpty(ID)) return ID.GetHashCode();
            return (Name?.GetHashCode() ?? 0) ^ Size.GetHashCode();
        }

        public override string ToString()
        {
            return $"Name: {Name ?? "<null>"}, Size: {Size}, ID: {ID ?? "<null>"}";
        }

        #endregion
    }
}
