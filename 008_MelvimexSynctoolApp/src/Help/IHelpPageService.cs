/*
 * Help page service contract that adds loading of help pages to the navigation members of
 * IHelpPages.
 */
namespace Melvimex.Synctool.App.Help
{
    public interface IHelpPageService : IHelpPages
    {
        void LoadHelpPages();
    }
}
