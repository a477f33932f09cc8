/*
 * Wraps the Outlook application's mode query so that any exception is logged and turned into
 * OutlookMode.Unknown, letting callers read the mode without handling errors.
 */
using Microsoft.Extensions.Logging;

using Melvimex.Office.Interop;

namespace Melvimex.OfficePlugin.Mail;

internal class OutlookModeResolver : IOutlookModeResolver
{
    private readonly IOutlookApplication _outlookApplication;
    private readonly ILogger<OutlookModeResolver> _logger;

    public OutlookModeResolver(IOutlookApplication outlookApplication, ILogger<OutlookModeResolver> logger)
    {
        _outlookApplication = outlookApplication;
        _logger = logger;
    }

    public OutlookMode GetOutlookMode()
    {
        try
        {
            return _outlookApplication.GetOutlookMode();
        }
        catch (Exception e)
        {
            _logger.LogError(e);
        }

        // Reached only after an exception, because a successful call returns directly.
        return OutlookMode.Unknown;
    }
}
