namespace Melvimex.Communication.Api.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// One user or organization setting.
    /// </summary>
    public class EntitySetting
    {
        [JsonProperty("keyName")]
        public string KeyName { get; set; }

        [JsonProperty("valueData")]
        public string ValueData { get; set; }

        /// <summary>
        /// Absent for a plain user value; true or false when the organization sets the value.
        /// </summary>
        [JsonProperty("forced")]
        public bool? Forced { get; set; }
    }
}
