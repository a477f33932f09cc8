/*
 * Sanitizes source data in two ways: partially for one source's data given that source's settings,
 * and fully for a SourceResources set.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source
{
    interface ISourceDataSanitizer
    {
        void SanitizePartial(SourceResources data, SourceSettings source, ISyncProgress progress);
        void SanitizeFull(SourceResources source, ISyncProgress progress);
    }
}
