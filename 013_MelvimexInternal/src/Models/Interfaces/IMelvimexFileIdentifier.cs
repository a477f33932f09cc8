/*
 * File identity made of an ID, a name and a size, with GetHashCode and ToString redeclared so
 * implementers define them alongside IEquatable equality.
 */
using System;

namespace Melvimex.Internal.Models.Interfaces
{
    public interface IMelvimexFileIdentifier : IEquatable<IMelvimexFileIdentifier>
    {
        string ID { get; set; }

        string Name { get; set; }

        long Size { get; }

        int GetHashCode();
        string ToString();
    }
}
