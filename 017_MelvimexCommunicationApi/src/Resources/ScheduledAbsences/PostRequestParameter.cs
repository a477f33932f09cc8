/*
 * Carries the body of a scheduled-absence create request, which Json.NET writes under the
 * camelCase names given in the attributes. Each property has a static validator beside it.
 * Validate combines only the two datetime validators, and the resource class calls it before
 * sending when a validation handler is set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences
{
    public class PostRequestParameter
    {

        /// <summary>
        /// An RFC3339 UTC datetime
        /// </summary>
        [Newtonsoft.Json.JsonProperty("startDatetime")]
        public System.String StartDatetime{ get; set; } 
        
        /// <summary>
        /// The pattern accepts only four digits, two, two, a T, then digits shaped as hh:mm:ss with
        /// nothing after. A value with a trailing Z, an offset or fractional seconds does not match
        /// it.
        /// </summary>
        public static ValidatorString StartDatetime_Validator = new ValidatorString(null,null,"^\\d{4}-\\d{2}-\\d{2}T\\d{2}:\\d{2}:\\d{2}$",true);

        /// <summary>
        /// An RFC3339 UTC datetime
        /// </summary>
        [Newtonsoft.Json.JsonProperty("endDatetime")]
        public System.String EndDatetime{ get; set; } 
        
        public static ValidatorString EndDatetime_Validator = new ValidatorString(null,null,"^\\d{4}-\\d{2}-\\d{2}T\\d{2}:\\d{2}:\\d{2}$",true);

        /// <summary>
        /// Ignore drops a null collection from the written JSON, while the two datetime strings,
        /// lacking that setting, are written as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("daysOfWeek", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<System.Int64> DaysOfWeek { get; set; }

        public static ValidatorArray DaysOfWeek_Validator = new ValidatorArray(7,0,true,false);

        [Newtonsoft.Json.JsonProperty("daysOfMonth", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<System.Int64> DaysOfMonth { get; set; }

        public static ValidatorArray DaysOfMonth_Validator = new ValidatorArray(31,0,true,false);

        [Newtonsoft.Json.JsonProperty("monthsOfYear", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<System.Int64> MonthsOfYear { get; set; }

        public static ValidatorArray MonthsOfYear_Validator = new ValidatorArray(12,0,true,false);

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
