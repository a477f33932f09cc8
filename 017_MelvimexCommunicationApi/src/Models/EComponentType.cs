/*
 * Component kinds serialized as camel-case strings and numbered 0 to 16: Hidden first, then input
 * kinds, then static kinds.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EComponentType
    {
        /// <summary>
        /// Hidden is the only kind whose name carries neither an input nor a static prefix.
        /// </summary>
        [EnumMember(Value = "hidden")]
        Hidden = 0,
        [EnumMember(Value = "inputCheckbox")]
        InputCheckbox = 1,
        [EnumMember(Value = "inputCheckboxes")]
        InputCheckboxes = 2,
        [EnumMember(Value = "inputCheckboxesImages")]
        InputCheckboxesImages = 3,
        [EnumMember(Value = "inputDate")]
        InputDate = 4,
        [EnumMember(Value = "inputFile")]
        InputFile = 5,
        [EnumMember(Value = "inputFileNamePattern")]
        InputFileNamePattern = 6,
        [EnumMember(Value = "inputImage")]
        InputImage = 7,
        [EnumMember(Value = "inputRadiobuttons")]
        InputRadiobuttons = 8,
        [EnumMember(Value = "inputSelect")]
        InputSelect = 9,
        [EnumMember(Value = "inputText")]
        InputText = 10,
        [EnumMember(Value = "inputTextarea")]
        InputTextarea = 11,
        /// <summary>
        /// InputSsn and InputTextAutocomplete sit after InputTextarea, so their numbers 12 and 13
        /// do not follow alphabetical name order.
        /// </summary>
        [EnumMember(Value = "inputSsn")]
        InputSsn = 12,
        [EnumMember(Value = "inputTextAutocomplete")]
        InputTextAutocomplete = 13,
        /// <summary>
        /// Static kinds follow all input kinds, taking numbers 14 to 16.
        /// </summary>
        [EnumMember(Value = "staticImage")]
        StaticImage = 14,
        [EnumMember(Value = "staticText")]
        StaticText = 15,
        [EnumMember(Value = "staticTextHeader")]
        StaticTextHeader = 16
    }
}
