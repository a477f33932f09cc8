/*
 * Default process loader: passes the string straight to Process.Start and discards the returned
 * process.
 */
using System.Diagnostics;

namespace Melvimex.OfficePlugin.ViewModels.Services;

internal class ProcessLoader :IProcessLoader
{
    public void Start(string fileName)
    {
        Process.Start(fileName);
    }
}
