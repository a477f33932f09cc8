/*
 * The typed properties reuse names from EAccountSetting, and TutorialsShown is the only one that
 * is a string dictionary rather than a bool setting. Besides reading settings, the contract loads
 * them, saves a single setting and sets a value by key.
 */
using Melvimex.Accounts;
using Melvimex.Communication.Api.Models;
using Melvimex.Mail;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
    /// <summary>
    /// Extends the shared settings contract with typed Melvimex-specific settings.
    /// </summary>
    public interface IMelvimexAccountSettings : IMelvimexBase, Melvimex.Accounts.IMelvimexAccountSettings
    {
        MelvimexAccountSettingBool AddSignatureToReply { get; }
        
        MelvimexAccountSettingBool CollectNonMelvimexLogInfo { get; }

        MelvimexAccountSettingBool EnableMelvimexOnBusinessRuleTrigger { get; }

        MelvimexAccountSettingBool MonitorAllMessages { get; }

        MelvimexAccountSettingBool ReverseMessageOrdering { get; }

        MelvimexAccountSettingBool SyncSentItemsThisAccount { get; }

        MelvimexAccountSettingStringDictionary TutorialsShown { get; }

        void LoadSettings();
        
        void SaveSetting(IMelvimexAccountSetting setting);

        /// <summary>
        /// Generic over the value type and returns a bool; asDefault is passed in together with the
        /// key and value.
        /// </summary>
        bool SetSetting<T>(string key, T value, bool asDefault);
    }
}
