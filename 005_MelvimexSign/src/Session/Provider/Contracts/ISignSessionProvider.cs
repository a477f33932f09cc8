using Melvimex.Messages;
using Melvimex.Sign.Session.Model.Contracts;

namespace Melvimex.Sign.Session.Provider.Contracts
{
	public interface ISignSessionProvider
	{
		/// <summary>
		/// Looks up a session either by an email address or by the Melvimex message id.
		/// </summary>
		ISignSession ByEmailAddress(string emailAddress);
		ISignSession ByMelvimexMessageId(System.Guid messageId);

		ISignSession ByInspectorSessionId(int inspectorSessionId);
	}
}
