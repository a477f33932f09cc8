/*
 * Converts a communication-layer document into the sign feature's own document model.
 */
using Model = Melvimex.Sign.Document.Model;

namespace Melvimex.Sign.Document.Factory.Contracts
{
    public interface IDocumentFactory
    {
        Model.Document Make(Communication.Sign.Models.Document documentDto);
    }
}
