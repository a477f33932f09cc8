/*
 * Holds the body of a successful scheduled-absences list reply. Json.NET fills Items from the
 * "items" array, and Validate runs the shared static array validator over that collection.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences
{
    public class GetOKContent : ResponseContent
    {

        [Newtonsoft.Json.JsonProperty("items")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.ScheduledAbsenceListItem> Items { get; set; }

        public static ValidatorArray Items_Validator = new ValidatorArray(null,null,false,true);
        

	    public bool Validate()
	    {
		    return Items_Validator.Validate(this.Items);
	    }
    }
}
