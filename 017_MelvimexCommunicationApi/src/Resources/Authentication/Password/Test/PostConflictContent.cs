using System.Collections.Generic;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Authentication.Password.Test
{
    /// <summary>
    /// Password does not conform to the requirements
    /// </summary>
    public class PostConflictContent : Base.ResponseContent
    {
        /// <summary>
        /// Average crack time in seconds
        /// class description: crackTime: Average crack time in seconds crackTimeToDisplay: Human-readable crack time entropy: Password entropy estimation minimumScore: Minimum score imposed by organization score: Actual score imposed by this password suggestions: A collection of password improvement suggestions warning: Additional warning if password is commonly used
        /// </summary>
        [JsonProperty(PropertyName = "crackTime")]
        public double CrackTime { get; set; }

        /// <summary>
        /// Human-readable crack time
        /// class description: crackTime: Average crack time in seconds crackTimeToDisplay: Human-readable crack time entropy: Password entropy estimation minimumScore: Minimum score imposed by organization score: Actual score imposed by this password suggestions: A collection of password improvement suggestions warning: Additional warning if password is commonly used
        /// </summary>
        [JsonProperty(PropertyName = "crackTimeToDisplay")]
        public string CrackTimeToDisplay { get; set; }

        /// <summary>
        /// Password entropy estimation
        /// class description: crackTime: Average crack time in seconds crackTimeToDisplay: Human-readable crack time entropy: Password entropy estimation minimumScore: Minimum score imposed by organization score: Actual score imposed by this password suggestions: A collection of password improvement suggestions warning: Additional warning if password is commonly used
        /// </summary>
        [JsonProperty(PropertyName = "entropy")]
        public double Entropy { get; set; }

        /// <summary>
        /// Minimum score imposed by organization
        /// class description: crackTime: Average crack time in seconds crackTimeToDisplay: Human-readable crack time entropy: Password entropy estimation minimumScore: Minimum score imposed by organization score: Actual score imposed by this password suggestions: A collection of password improvement suggestions warning: Additional warning if password is commonly used
        /// </summary>
        [JsonProperty(PropertyName = "minimumScore")]
        public long MinimumScore { get; set; }

        /// <summary>
        /// Actual score imposed by this password
        /// class description: crackTime: Average crack time in seconds crackTimeToDisplay: Human-readable crack time entropy: Password entropy estimation minimumScore: Minimum score imposed by organization score: Actual score imposed by this password suggestions: A collection of password improvement suggestions warning: Additional warning if password is commonly used
        /// </summary>
        [JsonProperty(PropertyName = "score")]
        public long Score { get; set; }

        /// <summary>
        /// A collection of password improvement suggestions
        /// class description: crackTime: Average crack time in seconds crackTimeToDisplay: Human-readable crack time entropy: Password entropy estimation minimumScore: Minimum score imposed by organization score: Actual score imposed by this password suggestions: A collection of password improvement suggestions warning: Additional warning if password is commonly used
        /// </summary>
        [JsonProperty(PropertyName = "suggestions", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> Suggestions { get; set; }

        /// <summary>
        /// Additional warning if password is commonly used
        /// class description: crackTime: Average crack time in seconds crackTimeToDisplay: Human-readable crack time entropy: Password entropy estimation minimumScore: Minimum score imposed by organization score: Actual score imposed by this password suggestions: A collection of password improvement suggestions warning: Additional warning if password is commonly used
        /// </summary>
        [JsonProperty(PropertyName = "warning", NullValueHandling = NullValueHandling.Ignore)]
        public string Warning { get; set; }

        /// <summary>
        /// Validates the content of all properties deserialized from the response body.
        /// </summary>
        /// <returns>
        /// Returns true if no validation issues were found, otherwise returns false
        /// </returns>
        public bool Validate()
        {
            // Suggestions and Warning are optional and are not checked.
            return
                CrackTime_Validator.Validate(this.CrackTime) &&
                CrackTimeToDisplay_Validator.Validate(this.CrackTimeToDisplay) &&
                Entropy_Validator.Validate(this.Entropy) &&
                MinimumScore_Validator.Validate(this.MinimumScore) &&
                Score_Validator.Validate(this.Score);
        }

        public static Base.ValidatorNumber CrackTime_Validator = new Base.ValidatorNumber(null, default(double?), false, default(double?), false, true);
        public static Base.ValidatorString CrackTimeToDisplay_Validator = new Base.ValidatorString(default, default, default, true);
        public static Base.ValidatorNumber Entropy_Validator = new Base.ValidatorNumber(null, default(double?), false, default(double?), false, true);
        /// <summary>
        /// Both scores are expected in the range 0 to 4.
        /// </summary>
        public static Base.ValidatorNumber MinimumScore_Validator = new Base.ValidatorNumber(null, 4, false, 0, false, true);
        /// <summary>
        /// A 409 response with a Score below MinimumScore, for example 2 against 3, means the
        /// password was rejected.
        /// </summary>
        public static Base.ValidatorNumber Score_Validator = new Base.ValidatorNumber(null, 4, false, 0, false, true);
        public static Base.ValidatorArray Suggestions_Validator = new Base.ValidatorArray(default, default, false, false);
        public static Base.ValidatorString Warning_Validator = new Base.ValidatorString(default, default, default, false);
    }
}
