/*
 * Turns raw LDAP entries into user and group records, with each output field taken from the
 * directory attribute that the source settings name for it. The constructor builds one extractor
 * delegate per field, and all of them read values through GetAttributes and GetAttribute.
 * GetAttribute also handles pseudo-attributes such as proxyAddresses variants, userAccountControl
 * and generated-password. Values that are neither valid addresses nor known are looked up as DNs
 * in a map of user emails. MapUsers fills that map, so it must run before MapGroups or delegate
 * mapping can resolve DN values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    internal class LDAPDataMapper : SourceWorkerBase, ILDAPDataMapper
    {
        private const int _passwordLenght = 24;
        /// <summary>
        /// Bit 0x2 of userAccountControl; when it is set, the account is treated as inactive.
        /// </summary>
        private const int ACCOUNTDISABLE = 0x000002;
        /// <summary>
        /// Compared against lower-cased values, so "YES" or "True" also count as true.
        /// </summary>
        private static readonly List<string> _trueList = new List<string> { "1", "yes", "true", };
        private readonly Func<LDAPObject, List<EmailAddress>> _mapGroupAlias;
        private readonly Func<LDAPObject, EmailAddress> _mapGroupEmail;
        private readonly Func<LDAPObject, string> _mapGroupInternalId;
        private readonly Func<LDAPObject, bool> _mapGroupIsActive;
        private readonly Func<LDAPObject, List<Resource>> _mapGroupMembers;
        private readonly Func<LDAPObject, string> _mapGroupName;
        private readonly Func<LDAPObject, List<EmailAddress>> _mapUserAlias;
        private readonly Func<LDAPObject, List<EmailAddress>> _mapUserDelegates;
        private readonly Func<LDAPObject, EmailAddress> _mapUserEmail;
        private readonly Func<LDAPObject, string> _mapUserInternalId;
        private readonly Func<LDAPObject, bool> _mapUserIsActive;
        private readonly Func<LDAPObject, string> _mapUserName;
        private readonly Func<LDAPObject, string> _mapUserPassword;
        private readonly Func<LDAPObject, PhoneNumber> _mapUserPhoneNumber;
        private readonly Func<LDAPObject, string> _mapUserSsoAccountKey;
        private readonly bool _splitOnSemicolon;
        private Dictionary<string, LDAPUser> _userDnMap = new Dictionary<string, LDAPUser>();
        private Dictionary<string, EmailAddress> _userEmailDnMap = new Dictionary<string, EmailAddress>();

        public LDAPDataMapper(
            SourceSettings source,
            SyncSettings settings,
            TypeRegistery factories)
            : base(source, settings, factories)
        {
            // The true flag keeps only values that start with "SMTP:", which marks the primary
            // address; the false flag used for aliases keeps only "smtp:" values.
            _mapUserEmail = o =>
                GetEmails(new List<string>
                {
                    source.LdapSyncVariables.EmailAddressLdapVariable
                }, o, true).FirstOrDefault();
            _mapUserAlias = o =>
                GetEmails(new List<string> { source.LdapSyncVariables.AliasLdapVariable }, o, false);
            // No prefix flag is passed, so every delegate value is kept, and DN values resolve
            // through the user email map.
            _mapUserDelegates = o =>
                GetEmails(new List<string> { source.LdapSyncVariables.DelegateLdapVariable }, o);
            _mapUserInternalId = o =>
                GetAttributes(new List<string> { source.LdapSyncVariables.InternalIdLdapVariable }, o).FirstOrDefault();
            // When the attribute is missing, FirstOrDefault gives false, so the user is inactive.
            _mapUserIsActive = o =>
                GetBool(new List<string> { source.LdapSyncVariables.IsActiveLdapVariable }, o).FirstOrDefault();
            _mapUserName = o =>
                GetAttributes(new List<string> { source.LdapSyncVariables.NameLdapVariable }, o).FirstOrDefault();
            _mapUserPassword = o =>
                GetAttributes(new List<string> { source.LdapSyncVariables.MelvimexAccountKeyLdapVariable }, o)
                .FirstOrDefault();
            _mapUserPhoneNumber = o =>
                GetPhoneNumbers(new List<string> { source.LdapSyncVariables.MobilePhoneLdapVariable }, o)
                .FirstOrDefault();
            // The account key is recoded through ConvertGuidToBase64 only when the configured
            // attribute is exactly "objectGUID"; otherwise the raw value passes through.
            _mapUserSsoAccountKey = o =>
                ConvertIfObjectGUID(
                    source.LdapSyncVariables.MelvimexAccountKeyLdapVariable,
                    GetAttributes(
                        new List<string>
                        {
                            source.LdapSyncVariables.MelvimexAccountKeyLdapVariable
                        }, o).FirstOrDefault());
            _mapGroupEmail = o =>
                GetEmails(new List<string>
                {
                    source.LdapSyncVariables.GroupEmailAddressLdapVariable
                }, o, true).FirstOrDefault();
            _mapGroupAlias = o =>
                GetEmails(new List<string> { source.LdapSyncVariables.GroupAliasLdapVariable }, o, false);
            _mapGroupInternalId = o =>
                GetAttributes(new List<string> { source.LdapSyncVariables.GroupInternalIdLdapVariable }, o)
                .FirstOrDefault();
            // Unlike users, a group with no active attribute value defaults to active.
            _mapGroupIsActive = o =>
                GetBool(new List<string> { source.LdapSyncVariables.GroupIsActiveLdapVariable }, o)
                .FirstOrDefault(true);
            _mapGroupName = o =>
                GetAttributes(new List<string> { source.LdapSyncVariables.GroupNameLdapVariable }, o).FirstOrDefault();
            // Members were resolved to DNs or addresses by the member mapper.
            _mapGroupMembers = o =>
                o.UserMembers.Select(ToEmail).Where(e => e.IsValid).Distinct()
                .Select(e => new MemberUser { PrimaryEmailAddress = e }).Cast<Resource>().ToList();

            // Read by the default branch of GetAttribute for every plain attribute.
            _splitOnSemicolon = source.LdapSyncVariables.SplitAttributesOnSemicolon;
        }

        /// <summary>
        /// Null attribute names are skipped, and each value is trimmed; blank results are dropped,
        /// so an empty list means the attribute is absent or empty.
        /// </summary>
        public List<string> GetAttributes(List<string> attributes, LDAPObject ldapObject)
        {
            return attributes.WhereNotNull().SelectMany(a => GetAttribute(a, ldapObject)).Select(s => s.Trim())
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToList();
        }

        /// <summary>
        /// Requires members already filled in by the member mapper, because an object with no
        /// UserMembers is never a group.
        /// </summary>
        public bool IsGroup(LDAPObject group)
        {
            if (IsUser(group) || !group.UserMembers.Any())
            {
                return false;
            }

            return _mapGroupEmail(group)?.IsValid ?? false;
        }

        /// <summary>
        /// Only when GetUsersAsGroups is set can a person with members fail this check, which in
        /// turn lets IsGroup accept it.
        /// </summary>
        public bool IsUser(LDAPObject user)
        {
            // Matches a whole value, so objectClass must contain "person" exactly.
            if (!GetAttribute("objectClass", user).Contains("person"))
            {
                return false;
            }

            if (!(_mapUserEmail(user)?.IsValid ?? false))
            {
                return false;
            }

            return !_source.LdapSyncVariables.GetUsersAsGroups || !user.UserMembers.Any();
        }

        public List<LDAPGroup> MapGroups(IEnumerable<LDAPObject> objects, ISyncProgress progress)
        {
            return objects.Where(IsGroup).Select(group => new LDAPGroup
            {
                PrimaryEmailAddress = _mapGroupEmail(group),
                Aliases = _mapGroupAlias(group),
                InternalId = _mapGroupInternalId(group),
                IsActive = _mapGroupIsActive(group),
                Name = _mapGroupName(group),
                Members = _mapGroupMembers(group),
                OriginalObject = group
            }).ToList();
        }

        /// <summary>
        /// Dn must be unique and non-null among users, because ToDictionary throws on a repeated or
        /// null key.
        /// </summary>
        public List<LDAPUser> MapUsers(IEnumerable<LDAPObject> objects, ISyncProgress progress)
        {
            // Built before any field is mapped, so ToEmail can resolve DN values during this same
            // pass and in later MapGroups calls.
            _userEmailDnMap = objects.Where(IsUser)
                .ToDictionary(k => k.Dn, v => _mapUserEmail(v));

            var list = objects.Where(IsUser).Select(user => Tuple.Create(user.Dn, new LDAPUser
            {
                PrimaryEmailAddress = _mapUserEmail(user),
                Aliases = _mapUserAlias(user),
                Delegates = _mapUserDelegates(user),
                InternalId = _mapUserInternalId(user),
                IsActive = _mapUserIsActive(user),
                Name = _mapUserName(user),
                Password = _mapUserPassword(user),
                PhoneNumber = _mapUserPhoneNumber(user),
                SsoAccountKey = _mapUserSsoAccountKey(user),
                OriginalObject = user
            })).ToList();

            _userDnMap = list.ToDictionary(k => k.Item1, v => v.Item2);

            return list.Select(t => t.Item2).ToList();
        }

        private string ConvertIfObjectGUID(string attributeName, string value)
        {
            if (attributeName != "objectGUID")
            {
                return value;
            }

            return ConvertGuidToBase64(value);
        }

        private List<string> GetAttribute(string attribute, LDAPObject ldapObject)
        {
            return attribute switch
            {
                "generated-password" => new List<string> { GeneratePassword(_passwordLenght) },
                "proxyAddresses" => ldapObject.Attributes.GetOrElse(attribute, new List<string>())
                    .Select(e => e.Trim().Substring(5)).ToList(),
                "proxyAddresses(SMTP)" => ldapObject.Attributes.GetOrElse("proxyAddresses", new List<string>())
                    .Where(e => e.Contains("SMTP:")).Select(e => e.Trim().Substring(5)).ToList(),
                "proxyAddresses(smtp)" => ldapObject.Attributes.GetOrElse("proxyAddresses", new List<string>())
                    .Where(e => e.Contains("smtp:")).Select(e => e.Trim().Substring(5)).ToList(),
                "userAccountControl" => new List<string>
                {
                    ((ToInt(
                                ldapObject.Attributes.GetOrElse(attribute, new List<string>())
                                    .FirstOrDefault()) &
                            ACCOUNTDISABLE) ==
                        0).ToString()
                },
                _ => ldapObject.Attributes.GetOrElse(attribute, new List<string>())
                    .SelectMany(v => _splitOnSemicolon ? v.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new[] { v }).ToList()

            };
        }

        private List<bool> GetBool(List<string> attributes, LDAPObject ldapObject) =>
            GetAttributes(attributes, ldapObject).Select(TryConvertStringToBoolean).ToList();

        /// <summary>
        /// When onlyPrimary is null, the predicate accepts every value.
        /// </summary>
        private List<EmailAddress> GetEmails(List<string> attributes, LDAPObject ldapObject, bool? onlyPrimary = null) =>
            GetAttributes(attributes, ldapObject)
                .WhereOrAll(e => !onlyPrimary.HasValue || e.StartsWith(onlyPrimary.Value ? "SMTP:" : "smtp:"))
                .Select(ToEmail)
                .Where(e => e.IsValid).ToList();

        /// <summary>
        /// Each value is parsed with the source's default region, and null or invalid numbers are
        /// dropped.
        /// </summary>
        private List<PhoneNumber> GetPhoneNumbers(List<string> attributes, LDAPObject ldapObject) =>
            GetAttributes(attributes, ldapObject).Select(s => PhoneNumber.From(s, _source.DefaultPhoneRegion))
                .WhereNotNull().Where(p => p.IsValid).ToList();

        /// <summary>
        /// A leading "smtp:" is stripped in any case. If what remains is not a valid address, it is
        /// treated as a DN and looked up in the user email map, falling back to
        /// EmailAddress.Invalid.
        /// </summary>
        private EmailAddress ToEmail(string attribute)
        {
            if (attribute.StartsWith("smtp:", StringComparison.InvariantCultureIgnoreCase))
            {
                attribute = attribute.Substring(5);
            }

            if (EmailAddress.IsValidEmail(attribute))
            {
                return new EmailAddress(attribute);
            }

            return _userEmailDnMap.GetOrElse(attribute, EmailAddress.Invalid);
        }

        /// <summary>
        /// Any conversion failure gives 0, which GetAttribute reads as an enabled account.
        /// </summary>
        private int ToInt(string value)
        {
            try
            {
                return Convert.ToInt32(value);
            }
            catch
            {
                return 0;
            }
        }

        private bool TryConvertStringToBoolean(string stringToConvertToBool)
        {
            return _trueList.Contains(stringToConvertToBool.ToLower());
        }
    }
}
