/*
 * Exposes integer minimums and double thresholds for adding and disabling, plus a per-feature
 * permission query.
 */
using System.Collections.Generic;

namespace Melvimex.Synctool.Worker.Comparer
{
    public interface ISafetyOverrides
    {
        int AddMinimum { get; }
        double AddThreshold { get; }
        int DisableMinimum { get; }
        double DisableThreshold { get; }
        bool Allow(ESafetyFeatures feature);
    }
}
