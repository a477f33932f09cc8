/*
 * Holds the JSON body of a successful pre-notification read: the enabled flag and a collection of
 * EntityPreNotificationEmail items. GetResponse fills it for status 200. Validate requires both
 * the flag and the collection validator to pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification
{
    public class GetOKContent : ResponseContent
    {
        public static Melvimex.Communication.Api.Base.ValidatorBase Enabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);

        public static Melvimex.Communication.Api.Base.ValidatorArray Content_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("content")]
        public ICollection<Melvimex.Communication.Api.Models.EntityPreNotificationEmail> Content { get; set; }

        public bool Validate()
        {
            // && short-circuits, so Content is checked only when the Enabled check passes.
            return Enabled_Validator.Validate(Enabled) && Content_Validator.Validate(Content);
        }
    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification
