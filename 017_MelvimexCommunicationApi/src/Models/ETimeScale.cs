using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Defines ETimeScale
    /// </summary>
    public enum ETimeScale
    {
        /// <summary>
        /// Enum Week for value: week
        /// </summary>
        [EnumMember(Value = "week")]
        Week = 0,

        /// <summary>
        /// Enum Fortnight for value: fortnight
        /// </summary>
        [EnumMember(Value = "fortnight")]
        Fortnight = 1,

        /// <summary>
        /// Enum Month for value: month
        /// </summary>
        [EnumMember(Value = "month")]
        Month = 2,

        /// <summary>
        /// Enum TwoMonths for value: two_months
        /// </summary>
        [EnumMember(Value = "two_months")]
        TwoMonths = 3,

        /// <summary>
        /// Enum HalfYear for value: half_year
        /// </summary>
        [EnumMember(Value = "half_year")]
        HalfYear = 4,

        /// <summary>
        /// Enum Year for value: year
        /// </summary>
        [EnumMember(Value = "year")]
        Year = 5,

        /// <summary>
        /// Enum All for value: all
        /// </summary>
        [EnumMember(Value = "all")]
        All = 6
    }
}
