/*
 * Combines two users into one, field by field, with the second user winning wherever its value is
 * present: non-blank text, a non-empty delegate or alias list, or a valid phone number or address;
 * otherwise the first user's value is used. IsActive is true if either user is active. Both
 * sources are kept so ToExtendedString can show the result followed by each input.
 */
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Mergers
{
    internal class MergedUser : User
    {
        private readonly User _first;
        private readonly User _second;

        public MergedUser(User first, User second)
        {
            Name = string.IsNullOrWhiteSpace(second.Name) ? first.Name : second.Name;
            // Password and SsoAccountKey are chosen independently, so the result can hold one from
            // each source.
            Password = string.IsNullOrWhiteSpace(second.Password) ? first.Password : second.Password;
            SsoAccountKey = string.IsNullOrWhiteSpace(second.SsoAccountKey) ? first.SsoAccountKey : second.SsoAccountKey;
            PhoneNumber = second.PhoneNumber != null && second.PhoneNumber.IsValid ? second.PhoneNumber : first.PhoneNumber;
            Delegates = second.Delegates != null && second.Delegates.Any() ? second.Delegates : first.Delegates;
            Aliases = second.Aliases != null && second.Aliases.Any() ? second.Aliases : first.Aliases;
            PrimaryEmailAddress = second.PrimaryEmailAddress != null && second.PrimaryEmailAddress.IsValid ? second.PrimaryEmailAddress : first.PrimaryEmailAddress;
            InternalId = string.IsNullOrWhiteSpace(second.InternalId) ? first.InternalId : second.InternalId;
            IsActive = first.IsActive || second.IsActive;
            OrganizationalUnitId = string.IsNullOrWhiteSpace(second.OrganizationalUnitId) ? first.OrganizationalUnitId : second.OrganizationalUnitId;

            _first = first;
            _second = second;
        }

        public override string ToExtendedString()
        {
            return base.ToExtendedString() + $"\n\nMerger of:\n{_first.ToExtendedString()}\n\n{_second.ToExtendedString()}";
        }
    }
}
