/*
 * Identifies a file by ID, name and size, with value equality that uses the ID when either side
 * has one and otherwise compares name plus size. An instance can be built from explicit values,
 * copied from another identifier, or read from a path on disk, in which case the full path becomes
 * the ID and the length comes from the file system. GetHashCode follows the same split, so equal
 * identifiers hash alike.
 */
using System;
using System.IO;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
    public class MelvimexFileIdentifier :
        IMelvimexFileIdentifier,
        IEquatable<IMelvimexFileIdentifier>
    {
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Get-only, so it can be set only in a constructor; the parameterless constructor leaves
        /// it at 0.
        /// </summary>
        public long Size { get; }

        public MelvimexFileIdentifier() { }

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
            // FileInfo.Length throws FileNotFoundException when no file exists at the path.
            Size = new FileInfo(path).Length;
            ID = path;
        }

        #region OVERLOADS

        public static bool operator !=(MelvimexFileIdentifier x, MelvimexFileIdentifier y)
        {
            return !(x == y);
        }

        public static bool operator ==(MelvimexFileIdentifier x, MelvimexFileIdentifier y)
        {
            // Covers the same instance and also both sides being null.
            if ((object)x == (object)y) return true;
            // Exactly one side null means not equal; past this line both are non-null.
            if ((object)x == null ^ (object)y == null) return false;
            // Null and empty IDs count alike here. If only one side has an ID, the comparison
            // below fails, for example "" against "a".
            if (string.IsNullOrEmpty(x.ID) && string.IsNullOrEmpty(y.ID))
            {
                return x.Name == y.Name && x.Size == y.Size;
            }

            return x.ID == y.ID;
        }

        public override bool Equals(object obj)
        {
            return obj is IMelvimexFileIdentifier ? this == (MelvimexFileIdentifier)obj : false;
        }

        public bool Equals(IMelvimexFileIdentifier other)
        {
            return this == (MelvimexFileIdentifier)other;
        }

        public override int GetHashCode()
        {
            // Mirrors operator ==: the ID decides when present, otherwise name and size.
            if (!string.IsNullOrEmpty(ID))
            {
                return ID.GetHashCode();
            }

            return (Name?.GetHashCode() ?? 0) ^ Size.GetHashCode();
        }

        public override string ToString()
        {
            return $"Name: {Name ?? "<null>"}, Size: {Size}, ID: {ID ?? "<null>"}";
        }

        #endregion
    }
}
