/*
 * Checks a collection's size bounds and, optionally, that no item repeats, on top of the base
 * validator's null rule.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Communication.Api.Base
{
    public class ValidatorArray : ValidatorBase
    {
        public int? MaxItems { get; private set; }
        public int? MinItems { get; private set; }
        public bool UniqueItems {get; private set; }
        public ValidatorArray(int? maxItems, int? minItems, bool uniqueItems, bool required) : base(required){
            MaxItems = maxItems;
            MinItems = minItems;
            UniqueItems = uniqueItems;
        }
        /// <summary>
        /// Hides rather than overrides the base Validate(object), so this check runs only when the
        /// reference is typed as ValidatorArray.
        /// </summary>
        public bool Validate(ICollection input)
        {
            // A null input passes unless Required; uniqueness uses default equality, so ["a","a"]
            // has Count 2 but one distinct item and fails.
            if (Required && input is null || input != null && (MaxItems != null && input.Count > MaxItems || MinItems != null && input.Count < MinItems || UniqueItems && input.Count != input.Cast<object>().Distinct().Count())){
                return false;
            }
            return true;
        }
    }
}
