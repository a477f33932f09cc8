/*
 * Names Outlook versions, plus one value for non-Outlook.
 */
using System;

namespace Melvimex.Common.Types {
	[Obsolete("Use Melvimex.OutlookVersion instead.")]
	public enum EOutlookVersion {
		/// <summary>
		/// Value zero, so it is the enum's default.
		/// </summary>
		NotOutlook,
		Outlook_2013,
		Outlook_2016,
		Outlook_2019,
        Outlook_0365
	}
}
