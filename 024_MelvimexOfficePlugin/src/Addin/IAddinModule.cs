/*
 * Exposes the host Outlook application with its name, version and bitness strings, the root
 * Outlook controller and a component container, plus actions for toggling a sign pane, removing
 * installed controls and showing the reading pane.
 */
using System.ComponentModel;
using Microsoft.Office.Interop.Outlook;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using _Application = Microsoft.Office.Interop.Outlook._Application;
 
namespace Melvimex.OfficePlugin.Addin
{
    public interface IAddinModule
    {
        string HostVersion { get; }

        string HostName { get; }

        string HostBitnessString { get; }

        _Application OutlookApp { get; }

        IOutlookController OutlookController { get; }

        IContainer GetContainer();

        void ToggleMelvimexSignPane(bool? enable);

        void UninstallControls();

        void ShowReadingPane();
    }
}
