/*
 * Immutable result of one version check: the version checked, the validator's verdict with its
 * message, and whether an update is available.
 */
namespace Melvimex.Internal.Support.Model
{
    public class VersionCheckResult
    {
        public string Version { get; }
        public VersionValidationResult ValidationResult { get; }
        public bool UpdateAvailable { get; }

        public VersionCheckResult(string version, VersionValidationResult validationResult, bool updateAvailable)
        {
            Version = version;
            ValidationResult = validationResult;
            UpdateAvailable = updateAvailable;
        }
    }
}
