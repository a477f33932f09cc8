/*
 * Read-only lookup by object key, with an indexer and a Contains check.
 */
namespace Melvimex.Synctool.App.ViewModels.Utils
{
    public interface IEasyDictionary
    {
        object this[object key] { get; }
        bool Contains(object key);
    }
}
