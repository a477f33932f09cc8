/*
 * Decides whether two mail items match by resolving or creating each one's Melvimex message ID
 * through the core resolver and comparing the two IDs with Equals.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Messages;
using Melvimex.Office.Interop.Messages;
using MAPITag = Melvimex.EMAPITags;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
    internal static class CompareObjectUtils
    {
        public static bool MailsHaveSameMelvimexId(MailItem mail1, MailItem mail2)
        {
            var mail1Id = MelvimexCore.Get<IMelvimexMessageIdResolver>().GetOrCreate(mail1);
            var  mail2Id = MelvimexCore.Get<IMelvimexMessageIdResolver>().GetOrCreate(mail2);
            return mail1Id.Equals(mail2Id);
        }
    }
}
