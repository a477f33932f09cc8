/*
 * Holds the action names carried by web messages from the sign pages: signed, declined, prepared
 * and session requested.
 */
namespace Melvimex.Sign.Presentation.Model
{
	public static class WebMessageAction
	{
		public const string SignedAction = "documentSigned";
		public const string DeclinedAction = "signingDeclined";
		public const string PreparedAction = "documentPrepared";
		public const string SessionRequestedAction = "sessionRequested";
	}
}
