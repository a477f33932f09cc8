/*
 * Describes one scheduled absence: a uuid, start and end timestamps kept as strings, optional
 * day-of-week, day-of-month and month-of-year lists, and an absence type. The three lists are
 * omitted from JSON when null and are not checked by Validate. Validate runs the uuid, start, end
 * and type validators in order and stops at the first false.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Scheduled absence list item
    /// </summary>
    public class ScheduledAbsenceListItem
    {
        // Uuid
        /// <summary>Gets or sets ScheduledAbsenceListItem.Uuid</summary>
        [ JsonProperty("uuid") ]
        public string Uuid { get; set; }
        public static ValidatorString Uuid_Validator = new ValidatorString(
        null,
        null,
        null,
        true
        );
        
        // StartDatetime
        /// <summary>Gets or sets ScheduledAbsenceListItem.StartDatetime</summary>
        [ JsonProperty("startDatetime") ]
        public string StartDatetime { get; set; }
        /// <summary>
        /// The pattern checks only digit counts and separators. "1234-56-78T99:99:99" matches,
        /// while a string with a trailing "Z", an offset or fractional seconds fails. Dates are
        /// stored as strings, so no parsing happens here.
        /// </summary>
        public static ValidatorString StartDatetime_Validator = new ValidatorString(
        null,
        null,
        "^\\d{4}-\\d{2}-\\d{2}T\\d{2}:\\d{2}:\\d{2}$",
        true
        );
        
        // EndDatetime
        /// <summary>Gets or sets ScheduledAbsenceListItem.EndDatetime</summary>
        [ JsonProperty("endDatetime") ]
        public string EndDatetime { get; set; }
        /// <summary>
        /// End uses the same pattern as start. Nothing here compares the two values.
        /// </summary>
        public static ValidatorString EndDatetime_Validator = new ValidatorString(
        null,
        null,
        "^\\d{4}-\\d{2}-\\d{2}T\\d{2}:\\d{2}:\\d{2}$",
        true
        );
        
        // DaysOfWeek
        /// <summary>Gets or sets ScheduledAbsenceListItem.DaysOfWeek</summary>
        [ JsonProperty("daysOfWeek", NullValueHandling = NullValueHandling.Ignore ) ]
        public ICollection<long> DaysOfWeek { get; set; }
        /// <summary>
        /// DaysOfWeek, DaysOfMonth and MonthsOfYear are built with false as the last argument and
        /// are left out of Validate, so any numbers in them pass.
        /// </summary>
        public static ValidatorArray DaysOfWeek_Validator = new ValidatorArray(
        7,
        0,
        true,
        false
        );
        
        // DaysOfMonth
        /// <summary>Gets or sets ScheduledAbsenceListItem.DaysOfMonth</summary>
        [ JsonProperty("daysOfMonth", NullValueHandling = NullValueHandling.Ignore ) ]
        public ICollection<long> DaysOfMonth { get; set; }
        public static ValidatorArray DaysOfMonth_Validator = new ValidatorArray(
        31,
        0,
        true,
        false
        );
        
        // MonthsOfYear
        /// <summary>Gets or sets ScheduledAbsenceListItem.MonthsOfYear</summary>
        [ JsonProperty("monthsOfYear", NullValueHandling = NullValueHandling.Ignore ) ]
        public ICollection<long> MonthsOfYear { get; set; }
        public static ValidatorArray MonthsOfYear_Validator = new ValidatorArray(
        12,
        0,
        true,
        false
        );
        
        // AbsenceType
        /// <summary>Gets or sets ScheduledAbsenceListItem.AbsenceType</summary>
        [ JsonProperty("absenceType") ]
        [ JsonConverter(typeof(TolerantStringEnumConverter)) ]
        public EScheduledAbsenceType AbsenceType { get; set; }
        /// <summary>
        /// AbsenceType is a non-nullable enum read through TolerantStringEnumConverter, so it
        /// always holds some enum value when the validator runs.
        /// </summary>
        public static ValidatorBase AbsenceType_Validator = new ValidatorBase(
        true
        );


        // Validate
        /// <summary>
        /// ScheduledAbsenceListItemの検証
        /// </summary>
        public bool Validate()
        {
            // Short-circuit order matters for cost only. A bad Uuid returns false before either
            // datetime regex runs.
            return true
                && Uuid_Validator.Validate(Uuid)
                && StartDatetime_Validator.Validate(StartDatetime)
                && EndDatetime_Validator.Validate(EndDatetime)
                && AbsenceType_Validator.Validate(AbsenceType)
                ;
        }
    }
}
