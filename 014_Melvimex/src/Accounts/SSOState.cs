/*
 * Tracks single sign-on eligibility and the outcome of the current attempt. Each Mark method
 * leaves exactly one of succeeded, failed or in progress set, and Reset clears all three.
 */
namespace Melvimex.Accounts
{
    public class SSOState
    {
        public string RedirectUrl { get; }

        public bool IsForced { get; }

        public SSOEligibility Eligibility { get; }

        public bool HasSucceeded { get; private set; }

        public bool HasFailed { get; private set; }

        public bool IsInProgress { get; private set; }

        /// <summary>
        /// Example: an eligible, unforced state after MarkAsFailed is not required; the same state
        /// with IsForced set still is, until MarkAsSucceeded.
        /// </summary>
        public bool IsRequired => this.IsAvailable && !this.HasSucceeded;

        private bool IsAvailable => this.Eligibility == SSOEligibility.Eligible && (!this.HasFailed || this.IsForced);

        public SSOState(SSOEligibility eligibility, string redirectUrl, bool isForced)
            : this(eligibility)
        {
            this.RedirectUrl = redirectUrl;
            this.IsForced = isForced;
        }

        /// <summary>
        /// RedirectUrl stays null and IsForced stays false.
        /// </summary>
        public SSOState(SSOEligibility eligibility)
        {
            this.Eligibility = eligibility;
        }

        public SSOState()
        {
            // Unknown eligibility makes IsAvailable, and so IsRequired, false.
            this.Eligibility = SSOEligibility.Unknown;
        }

        public void Reset()
        {
            this.HasSucceeded = false;
            this.HasFailed = false;
            this.IsInProgress = false;
        }

        public void MarkAsFailed()
        {
            this.HasSucceeded = false;
            this.HasFailed = true;
            this.IsInProgress = false;
        }

        public void MarkAsSucceeded()
        {
            this.HasFailed = false;
            this.HasSucceeded = true;
            this.IsInProgress = false;
        }

        public void MarkAsInProgress()
        {
            this.HasFailed = false;
            this.HasSucceeded = false;
            this.IsInProgress = true;
        }
    }
}
