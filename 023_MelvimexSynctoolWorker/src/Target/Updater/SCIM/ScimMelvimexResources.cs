/*
 * Builds the JSON bodies the SCIM updater sends for users, groups and patches. ScimMelvimexUser
 * passes most of its properties straight through to the wrapped Core2EnterpriseUser. It keeps
 * aliases, delegates, password and SSO key on itself, and those reach the output only through the
 * extension block that ToJson adds to the core JSON. ScimMelvimexGroup does the same for a
 * Core2Group. ScimPatchBuilder returns PatchOp bodies behind IJsonSerializable, so callers only
 * see something that can be serialized.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Microsoft.SystemForCrossDomainIdentityManagement;
using PhoneNumber = Microsoft.SystemForCrossDomainIdentityManagement.PhoneNumber;

namespace Melvimex.Synctool.Worker.Target.Updater.SCIM
{
    /// <summary>
    /// Wraps a core enterprise user and adds the Melvimex extension fields; User starts as an
    /// empty user, which the wrapped properties fill.
    /// </summary>
    public class ScimMelvimexUser : IJsonSerializable
    {
        public bool Active
        {
            get => User.Active;
            set => User.Active = value;
        }

        /// <summary>
        /// Held on this wrapper, not on User, so they appear in the output only through the
        /// extension block in ToJson.
        /// </summary>
        public List<string> Aliases { get; set; }

        public List<string> Delegates { get; set; }

        /// <summary>
        /// Goes through User.EnterpriseExtension rather than a field of its own, so assigning a new
        /// User also replaces the division value.
        /// </summary>
        public string Division
        {
            get => User.EnterpriseExtension.Division;
            set => User.EnterpriseExtension.Division = value;
        }

        public string Identifier
        {
            get => User.Identifier;
            set => User.Identifier = value;
        }

        public Name Name
        {
            get => User.Name;
            set => User.Name = value;
        }

        /// <summary>
        /// Sent under the extension's "password" key, the same attribute the secret patch replaces
        /// when useSSO is false.
        /// </summary>
        public string Password { get; set; }

        public IEnumerable<PhoneNumber> PhoneNumbers
        {
            get => User.PhoneNumbers;
            set => User.PhoneNumbers = value;
        }

        /// <summary>
        /// The JSON key keeps this exact capitalization, which matches the path suffix the secret
        /// patch uses when useSSO is true.
        /// </summary>
        public string SsoAccountKey { get; set; }

        /// <summary>
        /// Every pass-through property reads and writes this object. Setting Name or UserName and
        /// then assigning a new User drops those values, while Aliases, Delegates, Password and
        /// SsoAccountKey are kept.
        /// </summary>
        public Core2EnterpriseUser User { get; set; } = new Core2EnterpriseUser();

        public string UserName
        {
            get => User.UserName;
            set => User.UserName = value;
        }

        /// <summary>
        /// The Melvimex extension block is written after the core JSON, so it replaces any entry
        /// under the same schema key; null fields are still emitted as keys.
        /// </summary>
        public Dictionary<string, object> ToJson()
        {
            Dictionary<string, object> json = User.ToJson();
            json["urn:ietf:params:scim:schemas:melvimex:0.1:User"] = new Dictionary<string, object>()
            {
                { "delegates", Delegates },
                { "aliases", Aliases },
                { "SsoAccountKey", SsoAccountKey },
                { "password", Password }
            };

            return json;
        }
    }

    /// <summary>
    /// Group has no default value, unlike User, so it must be assigned before ToJson is called,
    /// because ToJson dereferences it first.
    /// </summary>
    public class ScimMelvimexGroup : IJsonSerializable
    {
        public List<string> Aliases { get; set; }

        public Core2Group Group { get; set; }

        public string OrgUnitId { get; set; }

        public Dictionary<string, object> ToJson()
        {
            Dictionary<string, object> json = Group.ToJson();
            // OrgUnitId goes out as "division" inside the enterprise extension block, the same
            // field that ScimMelvimexUser.Division maps to.
            json["urn:ietf:params:scim:schemas:extension:enterprise:2.0:User"] = new Dictionary<string, object>()
            {
                { "division", OrgUnitId }
            };

            // Aliases may be null; the key is written either way, with a null value.
            json["urn:ietf:params:scim:schemas:melvimex:0.1:Group"] = new Dictionary<string, object>()
            {
                { "aliases", Aliases }
            };
            return json;
        }
    }

    /// <summary>
    /// Each body built here is a PatchOp message carrying exactly one operation.
    /// </summary>
    public static class ScimPatchBuilder
    {
        /// <summary>
        /// The remove operation has no value and no filter, so with path "members" it asks for all
        /// members of the group to be removed.
        /// </summary>
        public static IJsonSerializable BuildGroupRemoveMembers()
            => new ScimMelvimexGroupRemoveMembersPatch();

        /// <summary>
        /// useSSO picks the attribute that receives the secret. True replaces SsoAccountKey, false
        /// replaces password, and the other attribute is left as it is.
        /// </summary>
        public static IJsonSerializable BuildUserSetSecret(string secret, bool useSSO)
            => new ScimMelvimexUserSecretPatch()
            {
                Secret = secret,
                UseSSO = useSSO
            };

        /// <summary>
        /// Delegates are sent as canonical address strings. ToList runs at call time, so later
        /// changes to the source sequence do not show in the patch, and a null sequence throws from
        /// Select.
        /// </summary>
        public static IJsonSerializable BuildUsersSetDelegates(IEnumerable<EmailAddress> delegates)
            => new ScimMelvimexUsersSetDelegatesPatch()
            {
                Delegates = delegates.Select(e => e.Canonical).ToList()
            };

        private class ScimMelvimexGroupRemoveMembersPatch : IJsonSerializable
        {
            public Dictionary<string, object> ToJson()
            {
                return new Dictionary<string, object>()
                {
                    { "schemas", new List<string>() { "urn:ietf:params:scim:api:messages:2.0:PatchOp" } },
                    {
                        "Operations", new List<Dictionary<string, object>>()
                        {
                            new Dictionary<string, object>()
                            {
                                { "op", "remove" },
                                { "path", "members" },
                            }
                        }
                    }
                };
            }
        }

        private class ScimMelvimexUserSecretPatch : IJsonSerializable
        {
            public string Secret { get; set; }
            public bool UseSSO { get; set; }

            public Dictionary<string, object> ToJson()
            {
                return new Dictionary<string, object>()
                {
                    { "schemas", new List<string>() { "urn:ietf:params:scim:api:messages:2.0:PatchOp" } },
                    {
                        "Operations", new List<Dictionary<string, object>>()
                        {
                            new Dictionary<string, object>()
                            {
                                { "op", "replace" },
                                { "path", UseSSO ? "urn:ietf:params:scim:schemas:melvimex:0.1:User:SsoAccountKey" : "urn:ietf:params:scim:schemas:melvimex:0.1:User:password" },
                                { "value", Secret },
                            }
                        }
                    }
                };
            }
        }

        private class ScimMelvimexUsersSetDelegatesPatch : IJsonSerializable
        {
            public List<string> Delegates { get; set; }

            public Dictionary<string, object> ToJson()
            {
                return new Dictionary<string, object>()
                {
                    { "schemas", new List<string>() { "urn:ietf:params:scim:api:messages:2.0:PatchOp" } },
                    {
                        "Operations", new List<Dictionary<string, object>>()
                        {
                            new Dictionary<string, object>()
                            {
                                { "op", "replace" },
                                { "path", "delegates" },
                                { "value", Delegates },
                            }
                        }
                    }
                };
            }
        }
    }
}
