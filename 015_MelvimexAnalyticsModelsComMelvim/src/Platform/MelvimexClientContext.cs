namespace Melvimex.Analytics.Models.Com.Melvimex.Platform
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;
    using Newtonsoft.Json;
    using Snowplow.Tracker.Models;
    using Snowplow.Tracker.Models.Contexts;

    /// <summary>
    /// A map of headers extracted from inbound requests and channels to the Melvimex platform
    /// </summary>
    public class MelvimexClientContext : IContext
    {
        /// <summary>
        /// The value of the `melvimex-user-agent` header sent by clients to Melvimex's platform
        /// </summary>
        [JsonProperty(PropertyName = "melvimex_user_agent")]
        [Display(Name = "MelvimexUserAgent", Description = "The value of the `melvimex-user-agent` header sent by clients to Melvimex's platform")]
        public string MelvimexUserAgent;
        /// <summary>
        /// Returns self-describing JSON
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            // Version 1-0-1 must stay equal to the string in GetSchema; changing only one makes
            // GetJson and GetSchema disagree.
            const string schema = "iglu:com.melvimex.platform/melvimex_client_context/jsonschema/1-0-1";
            var json = new SelfDescribingJson(schema, this);
            return json;
        }

        /// <summary>
        /// Returns a dictionary of data
        /// </summary>
        public virtual Dictionary<string, object> GetData()
        {
            // Reflection on the runtime type means a subclass's public fields are included too,
            // and a null MelvimexUserAgent is still added with a null value.
            var fields = GetType().GetFields();
            var data = new Dictionary<string, object>();

            foreach (var field in fields)
            {
                data.Add(field.Name, field.GetValue(this));
            }

            return data;
        }

        /// <summary>
        /// Returns the schema URI for the context.
        /// </summary>
        public virtual string GetSchema()
        {
            // Kept in step with GetJson; bump both together when the schema version changes.
            return "iglu:com.melvimex.platform/melvimex_client_context/jsonschema/1-0-1";
        }
    }
}
