using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	/// <summary>
	/// The native window of an Outlook window object (explorer or inspector), read once through
	/// its IOleWindow interface, so that dialogs can use it as their owner. Without a window, or
	/// when the object has no native window, the handle is zero (the desktop).
	/// </summary>
	internal class OutlookWin32Window : IWin32Window
	{
		public OutlookWin32Window()
		{
		}

		public OutlookWin32Window(object window)
		{
			if (window is IOleWindow oleWindow)
			{
				oleWindow.GetWindow(out IntPtr handle);
				Handle = handle;
			}
		}

		public IntPtr Handle { get; }

		[ComImport]
		[Guid("00000114-0000-0000-C000-000000000046")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface IOleWindow
		{
			void GetWindow(out IntPtr phwnd);

			void ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
		}
	}
}
