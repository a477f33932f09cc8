/*
 * Distinguishes a Resources set by its type alone; it adds no members.
 */
namespace Melvimex.Synctool.Worker.DataModel
{
    public class TargetResources : Resources
    {
    }
}
