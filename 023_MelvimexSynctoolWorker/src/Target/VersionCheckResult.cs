/*
 * Carries the outcome of a version check; the true defaults mean an unset result counts as active
 * and latest. Equals compares all five properties by value, with strings compared ordinally.
 */
namespace Melvimex.Synctool.Worker.Target
{
    public class VersionCheckResult
    {
        public bool IsActive { get; set; } = true;
        public bool IsLatest { get; set; } = true;
        public string LatestVersion { get; set; }
        public string InactiveMessage { get; set; }
        public string LatestLocation { get; set; }

        public override bool Equals(object obj)
        {
            if(obj is VersionCheckResult other)
            {
                return other.InactiveMessage == InactiveMessage
                    && other.IsActive == IsActive
                    && other.IsLatest == IsLatest
                    && other.LatestLocation == LatestLocation
                    && other.LatestVersion == LatestVersion;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
