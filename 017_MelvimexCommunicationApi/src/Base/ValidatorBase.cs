/*
 * Base validator holding the Required flag; its Validate fails only for null input when Required
 * is set.
 */
namespace Melvimex.Communication.Api.Base
{
    public class ValidatorBase
    {
        public bool Required { get; private set; }
        public ValidatorBase(bool required){
            Required = required;
        }
        /// <summary>
        /// Value types arrive boxed here and are never null, so they always pass.
        /// </summary>
        public bool Validate(object input)
        {
            if (Required && input is null){
                return false;
            }
            return true;
        }
    }
}
