// Stand-in for the SCIM library (Microsoft.SystemForCrossDomainIdentityManagement): written from the Synctool
// worker's calls only. It carries SCIM users and groups and turns them into and from the dictionaries that
// JavaScriptSerializer reads and writes, under the SCIM schema names (RFC 7643).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SystemForCrossDomainIdentityManagement
{
    public interface IJsonSerializable
    {
        Dictionary<string, object> ToJson();
    }

    internal static class SchemaIdentifiers
    {
        public const string Core2User = "urn:ietf:params:scim:schemas:core:2.0:User";
        public const string Core2Group = "urn:ietf:params:scim:schemas:core:2.0:Group";
        public const string Core2EnterpriseUser = "urn:ietf:params:scim:schemas:extension:enterprise:2.0:User";
        public const string ListResponse = "urn:ietf:params:scim:api:messages:2.0:ListResponse";
    }

    internal static class Json
    {
        public static void Put(Dictionary<string, object> json, string key, object value)
        {
            if (value != null)
            {
                json[key] = value;
            }
        }

        public static object Get(IDictionary<string, object> json, string key)
            => json != null && json.TryGetValue(key, out var value) ? value : null;

        public static string GetString(IDictionary<string, object> json, string key) => Get(json, key) as string;

        public static IDictionary<string, object> GetMap(IDictionary<string, object> json, string key)
            => Get(json, key) as IDictionary<string, object>;

        public static IEnumerable<IDictionary<string, object>> GetList(IDictionary<string, object> json, string key)
            => (Get(json, key) as IEnumerable)?.OfType<IDictionary<string, object>>() ?? Enumerable.Empty<IDictionary<string, object>>();
    }

    /// <summary>
    /// The library's metadata also carries the created and last-modified times, the location and
    /// the version; here only the resource type is kept, written and read.
    /// </summary>
    public class Core2Metadata
    {
        public string ResourceType { get; set; }

        internal Dictionary<string, object> ToJson()
        {
            var json = new Dictionary<string, object>();
            Json.Put(json, "resourceType", ResourceType);
            return json;
        }

        internal static Core2Metadata FromJson(IDictionary<string, object> json)
            => json == null ? null : new Core2Metadata { ResourceType = Json.GetString(json, "resourceType") };
    }

    /// <summary>
    /// Only the formatted name is kept, whereas the library's Name also has the family, given and
    /// middle names and the honorific prefix and suffix.
    /// </summary>
    public class Name
    {
        public string Formatted { get; set; }

        internal Dictionary<string, object> ToJson()
        {
            var json = new Dictionary<string, object>();
            Json.Put(json, "formatted", Formatted);
            return json;
        }

        internal static Name FromJson(IDictionary<string, object> json)
            => json == null ? null : new Name { Formatted = Json.GetString(json, "formatted") };
    }

    /// <summary>
    /// Only the value is kept, whereas the library's phone number also carries its type and whether
    /// it is primary, so a round trip here loses them.
    /// </summary>
    public class PhoneNumber
    {
        public string Value { get; set; }
    }

    public class Member
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// Only the division is kept, whereas the library's enterprise extension also has the employee
    /// number, cost center, organization, department and manager.
    /// </summary>
    public class ExtensionAttributeEnterpriseUser2
    {
        public string Division { get; set; }
    }

    /// <summary>A resource of the SCIM core schema: id, externalId and meta.</summary>
    public abstract class Resource : IJsonSerializable
    {
        public string Identifier { get; set; }
        public string ExternalIdentifier { get; set; }
        public Core2Metadata Metadata { get; set; }

        protected abstract IEnumerable<string> Schemas { get; }

        public virtual Dictionary<string, object> ToJson()
        {
            var json = new Dictionary<string, object> { { "schemas", Schemas.ToList() } };
            Json.Put(json, "id", Identifier);
            Json.Put(json, "externalId", ExternalIdentifier);
            Json.Put(json, "meta", Metadata?.ToJson());
            return json;
        }

        internal virtual void ReadJson(IDictionary<string, object> json)
        {
            Identifier = Json.GetString(json, "id");
            ExternalIdentifier = Json.GetString(json, "externalId");
            Metadata = Core2Metadata.FromJson(Json.GetMap(json, "meta"));
        }
    }

    public class Core2EnterpriseUser : Resource
    {
        public bool Active { get; set; }
        public string UserName { get; set; }
        public Name Name { get; set; }
        public IEnumerable<PhoneNumber> PhoneNumbers { get; set; } = new List<PhoneNumber>();
        public ExtensionAttributeEnterpriseUser2 EnterpriseExtension { get; set; } = new ExtensionAttributeEnterpriseUser2();

        protected override IEnumerable<string> Schemas => new[] { SchemaIdentifiers.Core2User, SchemaIdentifiers.Core2EnterpriseUser };

        public override Dictionary<string, object> ToJson()
        {
            var json = base.ToJson();
            Json.Put(json, "userName", UserName);
            Json.Put(json, "name", Name?.ToJson());
            json["active"] = Active;
            if (PhoneNumbers != null && PhoneNumbers.Any())
            {
                json["phoneNumbers"] = PhoneNumbers.Select(p => new Dictionary<string, object> { { "value", p.Value } }).ToList();
            }
            if (EnterpriseExtension?.Division != null)
            {
                json[SchemaIdentifiers.Core2EnterpriseUser] = new Dictionary<string, object> { { "division", EnterpriseExtension.Division } };
            }
            return json;
        }

        internal override void ReadJson(IDictionary<string, object> json)
        {
            base.ReadJson(json);
            UserName = Json.GetString(json, "userName");
            Name = Name.FromJson(Json.GetMap(json, "name"));
            Active = Json.Get(json, "active") as bool? ?? false;
            PhoneNumbers = Json.GetList(json, "phoneNumbers").Select(p => new PhoneNumber { Value = Json.GetString(p, "value") }).ToList();
            EnterpriseExtension = new ExtensionAttributeEnterpriseUser2 { Division = Json.GetString(Json.GetMap(json, SchemaIdentifiers.Core2EnterpriseUser), "division") };
        }
    }

    public class Core2Group : Resource
    {
        public string DisplayName { get; set; }
        public IEnumerable<Member> Members { get; set; } = new List<Member>();

        protected override IEnumerable<string> Schemas => new[] { SchemaIdentifiers.Core2Group };

        public override Dictionary<string, object> ToJson()
        {
            var json = base.ToJson();
            Json.Put(json, "displayName", DisplayName);
            json["members"] = (Members ?? Enumerable.Empty<Member>()).Select(m => new Dictionary<string, object> { { "value", m.Value } }).ToList();
            return json;
        }

        internal override void ReadJson(IDictionary<string, object> json)
        {
            base.ReadJson(json);
            DisplayName = Json.GetString(json, "displayName");
            Members = Json.GetList(json, "members").Select(m => new Member { Value = Json.GetString(m, "value") }).ToList();
        }
    }
}
