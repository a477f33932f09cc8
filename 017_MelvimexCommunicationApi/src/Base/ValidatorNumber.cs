/*
 * Checks a number against an optional step, MultipleOf, and optional upper and lower bounds that
 * can each be exclusive; the int, long and float overloads widen to double and share one check.
 */
namespace Melvimex.Communication.Api.Base
{
    public class ValidatorNumber : ValidatorBase
    {
        public double? MultipleOf { get; private set; }
        public double? Maximum { get; private set; }
        public bool ExclusiveMaximum {get; private set; }
        public double? Minimum { get; private set; }
        public bool ExclusiveMinimum {get; private set; }
        public ValidatorNumber(double? multipleOf, double? maximum, bool exclusiveMaximum, double? minimum, bool exclusiveMinimum, bool required) : base(required){
            MultipleOf = multipleOf;
            Maximum = maximum;
            ExclusiveMaximum = exclusiveMaximum;
            Minimum = minimum;
            ExclusiveMinimum = exclusiveMinimum;
        }
        /// <summary>
        /// Required plays no part, as the input cannot be null; a null MultipleOf makes the
        /// quotient null and skips the step test. NaN passes, since every comparison with NaN is
        /// false.
        /// </summary>
        public bool Validate(double input)
        {
            // For example, with Maximum 10, an input of 10 fails when ExclusiveMaximum is true and
            // passes when it is false. MultipleOf allows for floating-point rounding in the quotient,
            // so 0.3 with MultipleOf 0.1 passes.
            var quotient = input / MultipleOf;
            // The step test allows a relative error of 1e-12: 0.35 with MultipleOf 0.1 gives about
            // 3.5, off by 0.5, and fails; with exclusive Minimum 0, an input of 0 fails.
            if (quotient != null && System.Math.Abs(quotient.Value - System.Math.Round(quotient.Value)) > System.Math.Abs(quotient.Value) * 1e-12 || Maximum != null && ExclusiveMaximum && input >= Maximum || Maximum != null && !ExclusiveMaximum && input > Maximum || Minimum != null && ExclusiveMinimum && input <= Minimum || Minimum != null && !ExclusiveMinimum && input < Minimum)
            {
                return false;
            }
            return true;
        }

        public bool Validate(int input)
        {
            return Validate((double)input);
        }

        public bool Validate(long input)
        {
            // A long above 2^53 in magnitude may be rounded by the conversion.
            return Validate((double)input);
        }

        public bool Validate(float input)
        {
            return Validate((double)input);
        }
    }
}
