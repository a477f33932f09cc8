/*
 * Error log entry that also records whether the failing resource is blocking; every other field,
 * including the default order id of 0, is passed to the base.
 */
using System;

namespace Melvimex.Synctool.Worker.Common
{
	public class ProgressResourceErrorLogData : ProgressErrorLogData
	{
		public bool IsBlockingResource { get; private set; }

		public ProgressResourceErrorLogData(DateTimeOffset date, string message, string details, bool fatal, bool isBlocking, EEventId eventId,
			int orderId = 0) : base(date, message, details, fatal, eventId, orderId)
		{
			IsBlockingResource = isBlocking;
		}
	}
}
