/*
 * Checks a string's length bounds and an optional regular expression, on top of the base
 * validator's null rule.
 */
using System.Text.RegularExpressions;

namespace Melvimex.Communication.Api.Base
{
    public class ValidatorString : ValidatorBase
    {
        public int? MaxLength { get; private set; }
        public int? MinLength { get; private set; }
        public Regex Pattern { get; private set; }
        public ValidatorString(int? maxLength, int? minLength, string pattern, bool required) : base(required){
            MaxLength = maxLength;
            MinLength = minLength;
            Pattern = pattern == null ? null : new Regex(pattern);
        }
        public bool Validate(string input)
        {
            // Length counts UTF-16 code units; IsMatch succeeds on a match anywhere unless the
            // pattern anchors itself, and null passes when not Required.
            if (Required && input is null || input != null && (MinLength != null && input.Length < MinLength || MaxLength != null && input.Length > MaxLength || Pattern != null && !Pattern.IsMatch(input))){
                return false;
            }
            return true;
        }
    }
}
