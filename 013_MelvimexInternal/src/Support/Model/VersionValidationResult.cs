/*
 * Immutable validator verdict: whether the version is supported and, when it is not, the message
 * to show.
 */
namespace Melvimex.Internal.Support.Model
{
    public class VersionValidationResult
    {
        public bool IsVersionSupported { get; }
        public string Message { get; }

        public VersionValidationResult(bool isVersionSupported, string message = null, bool updateAvailable = false)
        {
            IsVersionSupported = isVersionSupported;
            Message = message;
        }
    }
}
