/*
 * Holds the body that PatchResponse reads for a 409 reply to an organizational-unit update. It
 * carries a collection of EOrganizationalUnitUpdateError items under the JSON key duplicates.
 * Validate returns the single verdict of its array validator, which receives the collection as
 * deserialized, null included.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
{
    public class PatchConflictContent : ResponseContent
    {
        public static Melvimex.Communication.Api.Base.ValidatorArray Duplicates_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, true, true);

        [JsonProperty("duplicates")]
        public ICollection<Melvimex.Communication.Api.Models.EOrganizationalUnitUpdateError> Duplicates { get; set; }

        public bool Validate()
        {
            return Duplicates_Validator.Validate(Duplicates);
        }
    }
} // Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
