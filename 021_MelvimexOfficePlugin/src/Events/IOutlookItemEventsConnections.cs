/*
 * Declares attaching to an item's events, with a bool reporting the result, and detaching again.
 */
namespace Melvimex.OfficePlugin.Events
{
    public interface IOutlookItemEventsConnections
    {
        bool ConnectTo(object olItem, bool eventClassReleasesComObject);
        void RemoveConnection();
    }
}
