/*
 * Carries the body of an update to one scheduled absence, with the same JSON fields and validators
 * as the create body. Json.NET writes it under the attribute names. Validate gates only on the
 * start and end datetimes, which the resource call checks before sending when a handler is set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences.ScheduledAbsenceUuid
{
    public class PutRequestParameter
    {

        /// <summary>
        /// An RFC3339 UTC datetime
        /// </summary>
        [Newtonsoft.Json.JsonProperty("startDatetime")]
        public System.String StartDatetime{ get; set; } 
        
        /// <summary>
        /// The pattern accepts only four digits, two, two, a T, then digits shaped as hh:mm:ss with
        /// nothing after. A value ending in Z, carrying an offset or carrying fractional seconds
        /// does not match it.
        /// </summary>
        public static ValidatorString StartDatetime_Validator = new ValidatorString(null,null,"^\\d{4}-\\d{2}-\\d{2}T\\d{2}:\\d{2}:\\d{2}$",true);

        /// <summary>
        /// An RFC3339 UTC datetime
        /// </summary>
        [Newtonsoft.Json.JsonProperty("endDatetime")]
        public System.String EndDatetime{ get; set; } 
        
        public static ValidatorString EndDatetime_Validator = new ValidatorString(null,null,"^\\d{4}-\\d{2}-\\d{2}T\\d{2}:\\d{2}:\\d{2}$",true);

        [Newtonsoft.Json.JsonProperty("daysOfWeek", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<System.Int64> DaysOfWeek { get; set; }

        public static ValidatorArray DaysOfWeek_Validator = new ValidatorArray(7,0,true,false);

        [Newtonsoft.Json.JsonProperty("daysOfMonth", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<System.Int64> DaysOfMonth { get; set; }

        public static ValidatorArray DaysOfMonth_Validator = new ValidatorArray(31,0,true,false);

        [Newtonsoft.Json.JsonProperty("monthsOfYear", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<System.Int64> MonthsOfYear { get; set; }

        public static ValidatorArray MonthsOfYear_Validator = new ValidatorArray(12,0,true,false);

        /// <summary>
        /// The enum is read and written through the tolerant string converter named here, and it is
        /// left out of the JSON when null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("absenceType", NullValueHandling = NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public EScheduledAbsenceType? AbsenceType { get; set; }

        public static ValidatorBase AbsenceType_Validator = new ValidatorBase(false);
        

	    public bool Validate()
	    {
		    // && stops at the first failure, so EndDatetime is not checked when StartDatetime
		    // fails.
		    return StartDatetime_Validator.Validate(this.StartDatetime) && EndDatetime_Validator.Validate(this.EndDatetime);
	    }
    }
}
