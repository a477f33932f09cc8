/*
 * Holds the ribbon tab, its main and compose groups, and each button and menu as a settable
 * property, along with a click handler for each ribbon action and calls to refresh and update. It
 * does not inherit the base controller contract, so it declares its own parameterless
 * SetDefaultTexts instead of the overload that takes a custom control. Most handlers receive the
 * sender, the clicked IRibbonControl and a pressed flag. The about and sign-overview handlers take
 * no flag, and the wizard handler adds a Tutorials value.
 */
using AddinExpress.MSO;
using Melvimex.Accounts;
using Melvimex.Internal.Models.Interfaces;
 
namespace Melvimex.OfficePlugin.Controllers.Interfaces
{
    public interface IOutlookRibbonController
    {
        ADXRibbonButton ButtonAccounts { get; set; }
        ADXRibbonMenu ButtonWizards { get; set; }
        ADXRibbonMenu ButtonAddAttachment { get; set; }
        ADXRibbonButton ButtonAddFile { get; set; }
        ADXRibbonButton ButtonAddFolder { get; set; }
        ADXRibbonButton ButtonAddressBook { get; set; }
        ADXRibbonButton ButtonFeedback { get; set; }
        ADXRibbonButton ButtonHelp { get; set; }
        ADXRibbonButton ButtonLogin { get; set; }
        ADXRibbonButton ButtonLogout { get; set; }
        ADXRibbonButton ButtonSettings { get; set; }
        ADXRibbonButton ButtonUpdate { get; set; }
        ADXRibbonButton ButtonWizard { get; set; }
        ADXRibbonGroup GroupCompose { get; set; }
        ADXRibbonGroup GroupMain { get; set; }
        /// <summary>
        /// A settable message model; UpdateAll has an overload that takes the same type.
        /// </summary>
        ILegacyMelvimexMessageBase Message { get; set; }
        ADXRibbonTab RibbonTab { get; set; }

        void Initialize();

        void OnAboutButtonClicked(object sender, IRibbonControl control);

        void OnSignOverviewButtonClicked(object sender, IRibbonControl control);

        void OnAccountsButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnAccountSettingsButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnAddressBookClicked(object sender, IRibbonControl control, bool pressed);

        void OnAttachFileButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnAttachFolderButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnFeedbackButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnHelpButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnLoginButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnLogoutButtonClicked(object sender, IRibbonControl control, bool pressed);

        void OnSettingsButtonClicked(object sender, IRibbonControl control, bool pressed);

        /// <summary>
        /// Unlike the other pressed-flag handlers, this one also receives the Tutorials value tied
        /// to the clicked entry.
        /// </summary>
        void OnWizardButtonClicked(object sender, IRibbonControl control, bool pressed,
            Tutorials tutorial);

        void RefreshRibbon();

        void SetDefaultTexts();

        /// <summary>
        /// Two overloads: one passes a message explicitly, the other takes no argument.
        /// </summary>
        void UpdateAll(ILegacyMelvimexMessageBase message);
        void UpdateAll();
    }
}
