/*
 * Adds a settable IsSelected flag to an MFAOption; because the constructor is private, instances
 * come only from FromMFAOption.
 */
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Authentication.Model;

#nullable enable
namespace Melvimex.Internal.WPF.Dialogs
{
    public sealed class SelectableMFAOption : MFAOption
    {
        public bool IsSelected { get; set; }

        private SelectableMFAOption(string id, string description, string label, string placeholder, string challengeInformation, EFactorType factorType)
            : base(id, description, label, placeholder, challengeInformation, factorType)
        {
        }

        public static SelectableMFAOption FromMFAOption(MFAOption mfaOption)
        {
            // Builds a new object from the source's six values, so setting IsSelected never
            // changes the option passed in.
            return new SelectableMFAOption(mfaOption.Id, mfaOption.Description, mfaOption.Label, mfaOption.Placeholder, mfaOption.ChallengeInformation, mfaOption.FactorType);
        }
    }
}
