/*
 * Holds the typed body of a 200 OK account branding reply: colors, wallpaper and logo URLs and a
 * name, read from camelCase JSON keys. Validate checks only the fields whose validators pass true
 * as their last argument.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Branding.Accounts.AccountByUuid
{
    public class GetOKContent : ResponseContent
    {
        #region class GetOKContent

        [JsonProperty("accentColor")]
        public string AccentColor { get; set; }

        [JsonProperty("primaryColor")]
        public string PrimaryColor { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET skip a JSON null for this key when reading and
        /// leave it out when writing a null.
        /// </summary>
        [JsonProperty("languageColor", NullValueHandling = NullValueHandling.Ignore)]
        public string LanguageColor { get; set; }

        [JsonProperty("wallpaperUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string WallpaperUrl { get; set; }

        [JsonProperty("logoUrl")]
        public string LogoUrl { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        #endregion // class GetOKContent


        #region Validation



        /// <summary>
        /// Validators for all six properties are built here with the first three arguments null;
        /// they differ only in the last flag.
        /// </summary>
        public static ValidatorString AccentColor_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString PrimaryColor_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString LanguageColor_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString WallpaperUrl_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString LogoUrl_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString Name_Validator = new ValidatorString(null, null, null, true);

        public bool Validate()
        {
            // Checks AccentColor, PrimaryColor, LogoUrl and Name in that order and stops at the
            // first failure; the trailing true leaves the result unchanged.
            return
            AccentColor_Validator.Validate(AccentColor) &&
            PrimaryColor_Validator.Validate(PrimaryColor) &&
            LogoUrl_Validator.Validate(LogoUrl) &&
            Name_Validator.Validate(Name) &&
            true;
        }


        #endregion
    }
}
