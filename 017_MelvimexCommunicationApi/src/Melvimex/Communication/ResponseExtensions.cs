using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication
{
    /// <summary>
    /// Extension methods for <see cref="Response"/>.
    /// </summary>
    public static class ResponseExtensions
    {
        /// <summary>
        /// Returns whether the response is OK and whether it has content.
        /// </summary>
        /// <param name="response">An API response.</param>
        /// <returns>Whether the response is OK and whether it has content</returns>
        public static bool HasOKContent(this Response response)
        {
            // A null response gives false, because the null-conditional result is compared with
            // true.
            return response?.IsOK == true && response.Content != null;
        }
    }
}
