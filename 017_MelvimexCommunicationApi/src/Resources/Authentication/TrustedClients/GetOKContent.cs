/*
 * Holds the typed body of a 200 OK trusted-clients GET: the collection under the JSON key "items".
 * Validate can be run after deserialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    public class GetOKContent : ResponseContent
    {
        #region class GetOKContent

        [JsonProperty("items")]
        public ICollection<TrustedDeviceEntity> Items { get; set; }

        #endregion // class GetOKContent


        #region Validation



        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

        public bool Validate()
        {
            // The && chain stops at the first failing check; the trailing true leaves the result
            // unchanged.
            return
            Items_Validator.Validate(Items) &&
            true;
        }


        #endregion
    }
}
