using System;
using System.Runtime.InteropServices;
using Melvimex.Common.Utils;
using static Melvimex.ApplicationConstants;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	/// <summary>
	/// In the prior class OutlookMailItem the function HrGetOneProp exists, for
	/// some reason the compiler doesn't support this. Instead we're in our own
	/// class where the compiler does support this. So we can call this one from
	/// OutlookMailItem to close the ReplyAll item.
	/// </summary>
	internal static class MapiUtils
	{
		/// <summary>
		/// Returns the string value for the MAPI PropertyTag (pProperty).
		/// </summary>
		/// <param name="oMAPIObject">handle for the MAPIObject</param>
		/// <param name="uiPropertyTag">Identifier for the MAPIProp.</param>
		/// <returns></returns>
		public static string GetMAPIProp(System.Object oMAPIObject, uint uiPropertyTag)
		{
			// A null object gives an empty string, which is the same result as a missing property.
			if (oMAPIObject == null)
			{
				return string.Empty;
			}

			string strValue = string.Empty;
			IntPtr intPtrRawValue = IntPtr.Zero;
			IntPtr ptrObject = IntPtr.Zero;
			IntPtr ptrMAPIObject = IntPtr.Zero;

			try
			{
				// MAPI is initialised on every call, and this method never calls MAPIUninitialize
				// to undo it.
				Mapi.MAPIInitialize(IntPtr.Zero);

				// We need a reference to the IUnknown interface of the object.
				ptrObject = Marshal.GetIUnknownForObject(oMAPIObject);

				// Query for IMAPIProp interface
				Guid riid = new Guid("00020303-0000-0000-C000-000000000046");

				// Marshalling the object to the MAPIObject pointer.  If this call
				// fails, it probably means that the object doesn't implement the
				// IMAPIProp interface, meaning that you're trying to get the value
				// of a Tag that can only be obtained if the object supports the MAPIProp
				// interface.
				if (Marshal.QueryInterface(ptrObject, ref riid, out ptrMAPIObject) != 0)
				{
					throw new ArgumentException(@"Object doesn't support MAPIProps");
				}

				// Get the actual values.
				Mapi.HrGetOneProp(ptrMAPIObject, uiPropertyTag, out intPtrRawValue);
				if (intPtrRawValue != IntPtr.Zero)
				{
					Mapi.SPropValue oSPropValue = (Mapi.SPropValue)Marshal.PtrToStructure(intPtrRawValue, typeof(Mapi.SPropValue));
					// Reads the value as an ANSI string, so it fits only tags of string type with
					// an 8-bit value.
					strValue = Marshal.PtrToStringAnsi(new IntPtr(oSPropValue.Value));
				}
			}
			finally
			{
				// Free the buffer returned by HrGetOneProp
				if (intPtrRawValue != IntPtr.Zero)
				{
					// The buffer comes from MAPI, so it must be freed with MAPIFreeBuffer, not a
					// .NET allocator.
					Mapi.MAPIFreeBuffer(intPtrRawValue);
				}

				// Release our interfaces
				if (ptrMAPIObject != IntPtr.Zero)
				{
					Marshal.Release(ptrMAPIObject);
				}
				if (ptrObject != IntPtr.Zero)
				{
					Marshal.Release(ptrObject);
				}
			}

			return strValue;
		}
	}
}
