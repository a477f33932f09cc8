/*
 * Exchange commands in two groups. The commands taking an organizational unit list mailboxes,
 * remote mailboxes and distribution or dynamic distribution groups as ExchangeMailBox lists. The
 * commands taking one identity or mailbox resolve group members, send-as and mailbox permissions,
 * and recipients as a ResultList of strings.
 */
using System;
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    interface IPowershellExchangeCommands : IDisposable
    {
        ResultList<string> GetADGroupMember(string identity, ISyncProgress progress);
        ResultList<string> GetADPermissionSendAs(string mailBox, ISyncProgress progress);
        List<ExchangeMailBox> GetDistributionGroup(string organizationalUnit, ISyncProgress progress);
        ResultList<string> GetDistributionGroupMember(string identity, ISyncProgress progress);
        List<ExchangeMailBox> GetDynamicDistributionGroup(string organizationalUnit, ISyncProgress progress);
        List<ExchangeMailBox> GetMailbox(string organizationalUnit, ISyncProgress progress);
        ResultList<string> GetMailboxPermission(string mailBox, ISyncProgress progress);
        ResultList<string> GetRecipient(string mailBox, ISyncProgress progress);
        List<ExchangeMailBox> GetRemoteMailbox(string organizationalUnit, ISyncProgress progress);

        /// <summary>
        /// These two calls mirror the same pair on IPowershellExchangeConnection, and the interface
        /// is also disposable.
        /// </summary>
        void InitializeConnection(ISyncProgress progress);
        void CloseConnection(ISyncProgress progress);

    }
}
