/*
 * Extension methods that record a validation result in a dictionary keyed by field name and source
 * settings. Each public method fixes a state and routes through AddResult.
 */
using System;
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Services
{
    internal static class ValidatorExtentions
    {
        public static void AddError(this Dictionary<Tuple<string, SourceSettings>, ValidationResult> result, string field, string message, SourceSettings source = null)
        {
            result.AddResult(field, source, EValidationState.Error, message);
        }

        public static void AddMissingCritical(this Dictionary<Tuple<string, SourceSettings>, ValidationResult> result, string field, string message, SourceSettings source = null)
        {
            result.AddResult(field, source, EValidationState.MissingCritical, message);
        }

        public static void AddMissingOptional(this Dictionary<Tuple<string, SourceSettings>, ValidationResult> result, string field, SourceSettings source = null)
        {
            result.AddResult(field, source, EValidationState.MissingOptional, null);
        }

        /// <summary>
        /// The indexer assignment replaces any earlier result for the same field and source, so the
        /// last call wins, and a null source is a valid key part for fields not tied to a source.
        /// Messages get a "- " prefix, while a null message, as passed by AddMissingOptional, stays
        /// null.
        /// </summary>
        private static void AddResult(this Dictionary<Tuple<string, SourceSettings>, ValidationResult> result, string field, SourceSettings source, EValidationState state, string error)
        {
            result[Tuple.Create(field, source)] = new ValidationResult
            {
                State = state,
                ErrorMessage = error != null ? "- " + error : null,
            };
        }
    }
}
