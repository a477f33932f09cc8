/*
 * Maps known control ids to tracking data holding control id, control name, screen id and screen
 * name, which button-click analytics uses to name the control and its screen. All six entries
 * share the same sign pane screen id and name. An id missing from the map yields null, and the
 * click event then carries null names.
 */
using System.Collections.Generic;
using Melvimex.Core.Analytics.Tracking.Model;

namespace Melvimex.Sign.Analytics.Tracking;

public static class UserControlTrackingWrapper
{
    /// <summary>
    /// Ids are public and names private, so a control's name is reachable only through
    /// GetTrackingData.
    /// </summary>
    public const string UploadButtonId = "sign_file_control_upload_button";
    private const string UploadButtonName = "sign_upload_file";

    public const string AddFileButtonId = "sign_sign_pane_add_button";
    private const string AddFileButtonName = "sign_add_file";

    public const string SignPaneScreenId = "draft_sign_pane";
    private const string SignPaneScreenName = "draft_sign_pane";

    public const string DownloadOriginalButtonId = "sign_file_control_download_original_button";
    private const string DownloadOriginalButtonName = "sign_download_original_file";

    public const string DownloadReportButtonId = "sign_file_control_download_report_button";
    private const string DownloadReportButtonName = "sign_download_report";

    public const string SignDocumentButtonId = "sign_document_control_sign_button";
    private const string SignDocumentButtonName = "sign_sign_document";

    public const string DownloadSignedButtonId = "sign_document_control_download_signed_button";
    private const string DownloadSignedButtonName = "sign_download_signed_file";

    /// <summary>
    /// Expression-bodied, so a new dictionary of six entries is built on every access;
    /// LogButtonClicked builds it three times per click.
    /// </summary>
    private static Dictionary<string, UserControlTrackingData> ControlScreenMap => new()
    {
        [UploadButtonId] = new(UploadButtonId, UploadButtonName, SignPaneScreenId, SignPaneScreenName),
        [AddFileButtonId] = new(AddFileButtonId, AddFileButtonName, SignPaneScreenId, SignPaneScreenName),
        [DownloadOriginalButtonId] = new(DownloadOriginalButtonId, DownloadOriginalButtonName, SignPaneScreenId, SignPaneScreenName),
        [DownloadReportButtonId] = new(DownloadReportButtonId, DownloadReportButtonName, SignPaneScreenId, SignPaneScreenName),
        [SignDocumentButtonId] = new(SignDocumentButtonId, SignDocumentButtonName, SignPaneScreenId, SignPaneScreenName),
        [DownloadSignedButtonId] = new(DownloadSignedButtonId, DownloadSignedButtonName, SignPaneScreenId, SignPaneScreenName)
    };

    public static UserControlTrackingData GetTrackingData(string controlId)
    {
        // Dictionary.TryGetValue throws ArgumentNullException for a null controlId; an unknown id
        // returns null.
        return ControlScreenMap.TryGetValue(controlId, out var data) ? data : null;
    }
}
