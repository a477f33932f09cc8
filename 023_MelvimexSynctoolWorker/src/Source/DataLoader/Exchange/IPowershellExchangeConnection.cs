/*
 * Holds a connection that runs System.Management.Automation PSCommand objects and returns a
 * PSResult, with explicit open and close calls plus disposal.
 */
using System;
using System.Management.Automation;
using Melvimex.Synctool.Worker.Common;


namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    interface IPowershellExchangeConnection : IDisposable
    {
        void InitializeConnection(ISyncProgress progress);
        void CloseConnection(ISyncProgress progress);
        PSResult RunCommand(PSCommand command, ISyncProgress progress);
    }
}
