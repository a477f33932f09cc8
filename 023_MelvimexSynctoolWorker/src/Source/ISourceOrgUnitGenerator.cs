/*
 * Adds an organizational unit to the given source resources. The method returns void and reports
 * progress.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source
{
    interface ISourceOrgUnitGenerator
    {
        void AddOrganizationalUnit(SourceResources source, ISyncProgress progress);
    }
}
