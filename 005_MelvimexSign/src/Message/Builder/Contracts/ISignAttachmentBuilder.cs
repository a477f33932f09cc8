/*
 * Combines a set of document view models into a single message attachment, built synchronously.
 */
using System.Collections.Generic;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Message.Builder.Contracts
{
	public interface ISignAttachmentBuilder
	{
		IAttachment Build(IEnumerable<DocumentViewModel> documents);
	}
}
