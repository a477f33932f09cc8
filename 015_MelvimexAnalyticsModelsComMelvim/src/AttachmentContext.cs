namespace Melvimex.Analytics.Models.Com.Melvimex
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;
    using Newtonsoft.Json;
    using Snowplow.Tracker.Models;
    using Snowplow.Tracker.Models.Contexts;

    /// <summary>
    /// Details attachment metadata
    /// </summary>
    public class AttachmentContext : IContext
    {
        /// <summary>
        /// The attachment UUID.
        /// </summary>
        [JsonProperty(PropertyName = "attachment_uuid")]
        [Display(Name = "AttachmentUuid", Description = "The attachment UUID.")]
        public string AttachmentUuid;
        /// <summary>
        /// Returns self-describing JSON
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            // The schema URI must match the one GetSchema returns; the tracker validates the
            // payload against this exact vendor, name and version.
            const string schema = "iglu:com.melvimex/attachment_context/jsonschema/1-0-0";
            var json = new SelfDescribingJson(schema, this);
            return json;
        }

        /// <summary>
        /// Returns a dictionary of data
        /// </summary>
        public virtual Dictionary<string, object> GetData()
        {
            // GetFields returns public instance fields only, so any new public field is sent
            // automatically, keyed by its C# name rather than its JsonProperty name.
            var fields = GetType().GetFields();
            var data = new Dictionary<string, object>();

            foreach (var field in fields)
            {
                // Dictionary.Add throws on a duplicate key, which cannot occur here because field
                // names within one type are unique.
                data.Add(field.Name, field.GetValue(this));
            }

            return data;
        }

        /// <summary>
        /// Returns the schema URI for the context.
        /// </summary>
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex/attachment_context/jsonschema/1-0-0";
        }
    }
}
