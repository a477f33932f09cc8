/*
 * Writes detected changes, loaded resources or update results to a path; each export call also
 * takes a useSSO flag.
 */
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    internal interface IResourceExportService
    {
        void ExportChanges(ResourceChanges changes, bool useSSO, string path);
        void ExportResource(Resources resources, bool useSSO, string path);
        void ExportUpdate(UpdateResults resources, bool useSSO, string path);
    }
}
