using Melvimex.Sign.Presentation.Model;

namespace Melvimex.Sign.Presentation.Processor.Contracts
{
	/// <summary>
	/// All methods related to processing webmessages that are sent by Sign.
	/// </summary>
	public interface IWebMessageProcessor
	{
		/// <summary>
		/// Turns the JSON text from the web view into a WebMessage whose action is matched against
		/// WebMessageAction.
		/// </summary>
		WebMessage Process(string message);
	}
}
