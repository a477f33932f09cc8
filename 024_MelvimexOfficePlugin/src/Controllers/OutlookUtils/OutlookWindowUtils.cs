/*
 * Wraps the active Outlook window in an IWin32Window. It falls back to a parameterless
 * OutlookWin32Window when the add-in is closed, no window is active, or the lookup throws.
 */
using System;
using System.Windows.Forms;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.OfficePlugin.Utils;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	internal static class OutlookWindowUtils
	{
		public static object GetActiveWindow()
		{
			// Once the add-in is closed, OutlookApp is not touched at all.
			if (AddinControllerBase.AddinClosed)
			{
				MelvimexCore.Get<ILogger>().LogMessage("Not returning active window as Add-in is closed", ELogLevel.Info);
				return null;
			}

			return OutlookActions.OutlookApp?.ActiveWindow();
		}

		public static IWin32Window GetCurrentWindowImpl()
		{
			object window = null;
			try
			{
				window = GetActiveWindow();
				if (window != null)
				{
					return new OutlookWin32Window(window);
				}
			}
			catch (System.Exception e)
			{
				MelvimexCore.Get<ILogger>().LogException(e);
			}
			finally
			{
				// The COM window is released in every case, including after it has been wrapped.
				ReleaserUtils.TryReleaseWindow(window);
			}

			return new OutlookWin32Window();
		}
	}
}
