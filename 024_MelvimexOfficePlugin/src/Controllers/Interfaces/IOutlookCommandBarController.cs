/*
 * Extends the base controller contract with a settable visibility flag, an initialization call and
 * handlers for the about, accounts, help and tutorial main-menu entries.
 */
namespace Melvimex.OfficePlugin.Controllers.Interfaces
{
    public interface IOutlookCommandBarController : IAddinControllerBase
    {
        bool Visible { get; set; }

        void Initialize();

        void OnAboutMainMenuButtonClicked(object sender);

        void OnAccountsMainMenuButtonClicked(object sender);

        void OnHelpMainMenuClicked();

        void OnTutorialMainMenuClicked();
    }
}
