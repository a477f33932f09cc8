/*
 * Sends a message with subject, body and attachments given as string pairs, returning a bool.
 */
using System;
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Reporting
{
    interface IEmailer
    {
        bool Send(string subject, string body, List<Tuple<string, string>> attachments, ISyncProgress progress);
    }
}
