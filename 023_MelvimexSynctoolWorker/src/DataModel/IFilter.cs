/*
 * Lets a type answer, with a bool, whether it matches a filter string.
 */
namespace Melvimex.Synctool.Worker.DataModel
{
    public interface IFilter
    {
        bool Filter(string filterValue);
    }
}
