/*
 * Records which safety features were asked for and which are enabled, along with add and disable
 * limits that have default values.
 */
using System.Collections.Generic;

namespace Melvimex.Synctool.Worker.Comparer
{
    public class SafetyOverrides : ISafetyOverrides
    {
        public HashSet<ESafetyFeatures> Features { get; } = new HashSet<ESafetyFeatures>();
        public HashSet<ESafetyFeatures> Required { get; } = new HashSet<ESafetyFeatures>();

        /// <summary>
        /// Each query is recorded in Required before the answer is returned, so Required collects
        /// every feature that was checked, including those that were refused.
        /// </summary>
        public bool Allow(ESafetyFeatures feature)
        {
            Required.Add(feature);
            return Features.Contains(feature);
        }

        public int AddMinimum { get; set; } = 10;
        public double AddThreshold { get; set; } = 0.05;
        public int DisableMinimum { get; set; } = 10;
        public double DisableThreshold { get; set; } = 0.05;
    }
}
