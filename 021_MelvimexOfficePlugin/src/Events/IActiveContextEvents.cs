/*
 * Declares how to get the Melvimex message tied to a given context object.
 */
namespace Melvimex.OfficePlugin.Events
{
    using Melvimex.Messages;

    public interface IActiveContextEvents
    {
        IMelvimexMessageBase GetMessageFromContext(object context);
    }
}
