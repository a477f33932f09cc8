// Stand-in for the SCIM library (Microsoft.SystemForCrossDomainIdentityManagement): the deserializing factories
// that the Synctool worker calls, reading a SCIM list response ({"Resources": [...], "totalResults": n}) from the
// dictionaries JavaScriptSerializer gives.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SystemForCrossDomainIdentityManagement
{
    /// <summary>Builds a resource of the requested type from its JSON dictionary.</summary>
    public class SchematizedJsonDeserializingFactory
    {
        public TResource Create<TResource>(IDictionary<string, object> json) where TResource : Resource, new()
        {
            var result = new TResource();
            result.ReadJson(json);
            return result;
        }
    }

    public class QueryResponse<TResource>
    {
        public IEnumerable<TResource> Resources { get; set; }
        public int TotalResults { get; set; }
    }

    public class QueryResponseJsonDeserializingFactory<TResource> where TResource : Resource, new()
    {
        private readonly SchematizedJsonDeserializingFactory _resourceFactory;

        public QueryResponseJsonDeserializingFactory(SchematizedJsonDeserializingFactory resourceFactory)
        {
            _resourceFactory = resourceFactory;
        }

        public QueryResponse<TResource> Create(IDictionary<string, object> json)
        {
            var resources = (Json.Get(json, "Resources") as IEnumerable)?.OfType<IDictionary<string, object>>()
                .Select(r => _resourceFactory.Create<TResource>(r)).ToList() ?? new List<TResource>();
            var total = Json.Get(json, "totalResults");
            return new QueryResponse<TResource> { Resources = resources, TotalResults = total is int count ? count : resources.Count };
        }
    }
}
