/*
 * Combines two validation results into a new one, keeping the higher EValidationState value and
 * joining their error messages.
 */
using System;
using System.Linq;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.Services
{
    public class ValidationResult
    {
        public string ErrorMessage { get; set; }

        public EValidationState State { get; set; }

        public ValidationResult Merge(ValidationResult other)
        {
            var result = new ValidationResult();

            // When only one side has text, ?? takes this message if it is non-null and other's
            // otherwise. When both have text they are joined by newline and duplicate lines
            // dropped, so merging "a\nb" with "b\nc" keeps the lines a, b and c.
            if (!string.IsNullOrWhiteSpace(this.ErrorMessage) || !string.IsNullOrWhiteSpace(other.ErrorMessage))
            {
                if (string.IsNullOrWhiteSpace(this.ErrorMessage) ||
                    string.IsNullOrWhiteSpace(other.ErrorMessage))
                {
                    result.ErrorMessage = this.ErrorMessage ?? other.ErrorMessage;
                }
                else
                {
                    result.ErrorMessage = this.ErrorMessage + "\n" + other.ErrorMessage;
                    result.ErrorMessage = result.ErrorMessage.Split("\n").Distinct().Stringify("\n");
                }
            }

            result.State = this.State > other.State ? this.State : other.State;

            return result;
        }
    }
}
