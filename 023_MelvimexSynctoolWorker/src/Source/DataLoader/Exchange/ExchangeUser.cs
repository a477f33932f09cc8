/*
 * Extends the user model with the mailbox it was built from, and appends that mailbox, indented by
 * one tab, to the extended text.
 */
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
	public class ExchangeUser : User
	{
		public ExchangeMailBox OriginalMailBox { get; set; }

		public override string ToExtendedString()
		{
			return base.ToExtendedString() +
				(OriginalMailBox == null ? "" : "\nOriginalMailBox:\n\t" + OriginalMailBox.ToExtendedString().Replace("\n", "\n\t"));
		}
	}
}
