/*
 * Produces the bytes of an example file of the requested ESourceExampleType.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Filters;

namespace Melvimex.Synctool.Worker.Source
{
    interface ISourceExample
    {
        byte[] CreateExampleFile(ISyncProgress progress, ESourceExampleType fileType);
    }
}
