/*
 * Carries one country's numeric code, name and ISO code, with no logic.
 */
namespace Melvimex.Internal.Models
{
    public class CountryIsoCodeName
    {
        public long CountryCode { get; set; }
        public string CountryName { get; set; }
        public string IsoCode { get; set; }
    }
}
