/*
 * Currencies whose wire strings are their ISO 4217 codes, with GBP as 0.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum ECurrency
    {
        [EnumMember(Value = "GBP")]
        GBP = 0,
        [EnumMember(Value = "USD")]
        USD = 1,
        [EnumMember(Value = "EUR")]
        EUR = 2
    }
}
