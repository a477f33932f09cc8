using Melvimex.Extensions;
#nullable enable

namespace Melvimex.Core.Account.Model
{
    /// <summary>
    /// A default instance means the session is usable. Only AccountSessionProvider sets HasExpired.
    /// </summary>
    public class SessionState
    {
        /// <summary>
        ///     Gets or sets whether the session has expired.
        /// </summary>
        public bool HasExpired { get; set; }
    }
}
