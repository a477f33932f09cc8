/*
 * Maps a control id to fixed tracking data naming the control and the screen it sits on. Callers
 * pass one of the public button id constants to GetTrackingData, while the button names and screen
 * ids stay private. The three download buttons share the message_card screen, and the sign button
 * belongs to draft_pane.
 */
using System.Collections.Generic;

using Melvimex.Core.Analytics.Tracking;
using Melvimex.Core.Analytics.Tracking.Model;

namespace Melvimex.Internal.Analytics.Tracking
{
    public static class UserControlTrackingWrapper
    {
        public const string DraftPaneSignButtonId = "sign_draft_pane_sign_button";
        private const string DraftPaneSignButtonName = "sign_init";
        private const string DraftPaneScreenId = "draft_pane";
        private const string DraftPaneScreenName = "draft_pane";

        private const string MessageCardScreenId = "message_card";
        private const string MessageCardScreenName = "message_card";
        public const string DownloadAllButtonId = "message_download_all";
        private const string DownloadAllButtonName = "download_all";
        public const string DownloadAttachmentsButtonId = "message_download_attachments";
        private const string DownloadAttachmentsButtonName = "download_attachments";

        public const string DownloadAttachmentsAndDeliveryReportButtonId = "message_download_attachments_and_delivery_report";
        private const string DownloadAttachmentsAndDeliveryReportButtonName = "download_attachments_and_delivery_report";


        /// <summary>
        /// Expression-bodied, so each access builds a fresh dictionary and new
        /// UserControlTrackingData objects, and two calls never return the same instance. Every key
        /// equals the control id stored in its value.
        /// </summary>
        private static Dictionary<string, UserControlTrackingData> ControlScreenMap => new Dictionary<string, UserControlTrackingData>
        {
               {DraftPaneSignButtonId, new UserControlTrackingData(DraftPaneSignButtonId, DraftPaneSignButtonName, DraftPaneScreenId, DraftPaneScreenName)},
               {DownloadAllButtonId, new UserControlTrackingData(DownloadAllButtonId, DownloadAllButtonName, MessageCardScreenId, MessageCardScreenName) },
               {DownloadAttachmentsButtonId, new UserControlTrackingData(DownloadAttachmentsButtonId, DownloadAttachmentsButtonName, MessageCardScreenId, MessageCardScreenName) },
               {DownloadAttachmentsAndDeliveryReportButtonId, new UserControlTrackingData(DownloadAttachmentsAndDeliveryReportButtonId, DownloadAttachmentsAndDeliveryReportButtonName, MessageCardScreenId, MessageCardScreenName) }
        };

        public static UserControlTrackingData GetTrackingData(string controlId)
        {
            // An id that is not one of the four keys yields null, and a null id throws
            // ArgumentNullException from the dictionary lookup.
            return ControlScreenMap.TryGetValue(controlId, out var data) ? data : null;
        }
    }
}
