/*
 * Immutable password check result: a validity flag plus a numeric score, with no range enforced
 * here.
 */
namespace Melvimex.Core.Authentication.Model
{
    public class PasswordScore
    {
        public bool IsValid { get; }
        public int Score { get; }

        public PasswordScore(bool isValid, int score)
        {
            IsValid = isValid;
            Score = score;
        }
    }
}
