/*
 * Copies an MFAOption's six constructor values into a subclass that adds a settable IsSelected
 * flag, which starts false. The private constructor means outside code can only create one through
 * FromMFAOption.
 */
using Melvimex.Core.Authentication.Model;
using Melvimex.Communication.Api.Models;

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
            return new SelectableMFAOption(mfaOption.Id, mfaOption.Description, mfaOption.Label, mfaOption.Placeholder, mfaOption.ChallengeInformation, mfaOption.FactorType);
        }
    }
}
