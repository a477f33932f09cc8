/*
 * Hooks a class implements to react when its view loads and unloads.
 */
namespace Melvimex.Synctool.App.Views.Interfaces
{
    internal interface IOnViewLoaded
    {
        void OnViewLoaded();
        void OnViewUnLoaded();
    }
}
