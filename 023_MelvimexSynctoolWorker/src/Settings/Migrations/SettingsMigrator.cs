/*
 * Converts a legacy Version0 settings object into the current SyncSettings shape. Migrate builds
 * the result in stages: API and reporting fields, then proxy, then update flags, then the source
 * list. Most values are copied one to one. A few old flags are reinterpreted, for example by
 * swapping LDAP membership attributes, folding booleans into enum modes, or forcing new options
 * off. The old single SettingsType becomes a list holding at most one SourceSettings entry. The
 * old mail settings become the new ReportingSettings.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Settings.Migrations
{
    /// <summary>
    /// Created through the type registry as ISettingsMigrator; SyncSettingsLoader.LoadFromFile uses
    /// it when it detects an old-format file.
    /// </summary>
    internal class SettingsMigrator : WorkerBase, ISettingsMigrator
    {
        public SettingsMigrator(TypeRegistery factories) : base(null, factories)
        { }

		/// <summary>
		/// oldSettings, its ApiSettings and MailSettings must be non-null, since they are
		/// dereferenced without checks. The sub-object matching SettingsType (Excel, LDAP or
		/// Exchange settings) must also be present. The result carries the old key and passwords as
		/// read through the Version0 properties, such as ApiKey, AdminPWUncrypted and
		/// AdminPWDecrypted.
		/// </summary>
		public SyncSettings Migrate(Version0.MelvimexSyncSettings oldSettings, ISyncProgress progress)
		{
			// Reporting settings take their values from the old MailSettings block. ApiKey goes
			// through the Version0 getter, so the key is read from its stored encrypted or plain
			// form here.
			var ret = new SyncSettings() {
				ApiSettings = new ApiSettings() {
					ApiKey = oldSettings.ApiSettings.ApiKey,
					ApiURI = oldSettings.ApiSettings.ApiURI,
					ApplyFilter = oldSettings.ApiSettings.ApplyFilter,
					AsPositiveFilter = oldSettings.ApiSettings.AsPositiveFilter,
					FilterText = oldSettings.ApiSettings.FilterText,
					FilterVariable = oldSettings.ApiSettings.FilterVariable,
				},
				ApplyEmailFilter = oldSettings.ApplyEmailFilter,
				EmailFilterText = oldSettings.EmailFilterText,
				ReportingSettings = new ReportingSettings() {
					FromAddress = oldSettings.MailSettings.FromAddress,
					MailOnErrorsOnly = oldSettings.MailSettings.MailOnErrorsOnly,
					MailOnSilentOnly = oldSettings.MailSettings.MailOnSilentOnly,
					Password = oldSettings.MailSettings.Password,
					SendMail = oldSettings.MailSettings.SendMail,
					SmtpPort = oldSettings.MailSettings.SmtpPort,
					SmtpRelayHost = oldSettings.MailSettings.SmtpRelayHost,
					ToAddresses = oldSettings.MailSettings.ToAddresses,
					UserName = oldSettings.MailSettings.UserName,
					UseTls = oldSettings.MailSettings.UseTls,
				},
				ProfileDescription = oldSettings.ProfileDescription,
				ProfileName = oldSettings.ProfileName,
			};
			// A missing proxy section yields a default ProxySettings rather than null, so later
			// code can read ProxySettings without a null check.
			ret.ProxySettings = oldSettings.ProxySettings == null ?
				new ProxySettings() : new ProxySettings {
					ProxyAddress = oldSettings.ProxySettings.ProxyAddress,
					ProxyPassword = oldSettings.ProxySettings.ProxyPassword,
					ProxyPort = oldSettings.ProxySettings.ProxyPort,
					ProxyUsername = oldSettings.ProxySettings.ProxyUsername,
					UseAnonymousProxy = oldSettings.ProxySettings.UseAnonymousProxy,
					UseProxy = oldSettings.ProxySettings.UseProxy,
				};
			// The single old AddOrUpdateGroups flag drives both AddGroups and UpdateGroups.
			// UpdateMissingUsers becomes DisableUsers. UpdateAllUsers becomes UpdateUserSecrets.
			// Both delete options are forced to false, so a migrated profile never starts out
			// deleting anything.
			ret.UpdateSettings = new UpdateSettings() {
				AddUsers = oldSettings.AddNewUsers,
				AddGroups = oldSettings.AddOrUpdateGroups,
				UpdateUsers = oldSettings.UpdateChangedUsers,
				UpdateGroups = oldSettings.AddOrUpdateGroups,
				DisableUsers = oldSettings.UpdateMissingUsers,
				DisableGroups = oldSettings.RemoveMissingGroups,
				UpdateUserSecrets = oldSettings.UpdateAllUsers,
				DeleteDisabledGroups = false,
				DeleteDisabledUsers = false,
				NoSSOLogin  = oldSettings.NoSSOLogin,
			};
			// SettingsType is compared against three distinct values, so at most one of the
			// following blocks runs. Any other type leaves Sources empty.
			ret.Sources = new List<SourceSettings>();
            if (oldSettings.SettingsType == Version0.EMelvimexLocalSyncSettingsType.Excel) {
				ret.Sources.Add(new SourceSettings {
					SettingsType = EMelvimexLocalSyncSettingsType.Excel,
					ExcelSyncSettings = new ExcelSyncSettings {
						ExcelFilePath = oldSettings.ExcelSyncSettings.ExcelFilePath
					},
				});
            }
            // The LDAP source gets several adjustments. An alias or email attribute of exactly
            // "proxyAddresses" is rewritten with a "(smtp)" or "(SMTP)" suffix respectively. Only
            // the Custom server type survives; every other type becomes MicrosoftAD. When
            // StartFromGroups is true, the old MemberOfLdapVariable moves into MembersLdapVariable
            // and MemberOfLdapVariable becomes empty. For example, "member" with StartFromGroups
            // true gives Members "member" and MemberOf "". The group attribute names reuse the
            // user ones, and GetGroups is forced to false.
            if (oldSettings.SettingsType == Version0.EMelvimexLocalSyncSettingsType.LDAP) {
				// OrgUnitSelectionMode works as follows: None when org-unit assignment was
				// disabled, Custom when it was enabled with Custom mode, and DomainName for any
				// other enabled mode.
				ret.Sources.Add(new SourceSettings {
					SettingsType = EMelvimexLocalSyncSettingsType.LDAP,
					LdapSyncSettings = new LdapSyncSettings {
						AdminMode = oldSettings.LdapSyncSettings.AdminMode,
						LdapAdminPassword = oldSettings.LdapSyncSettings.AdminPWUncrypted,
						ClientCertificatePath = oldSettings.LdapSyncSettings.ClientCertificatePath,
						ClientCertificationFlag = oldSettings.LdapSyncSettings.ClientCertificationFlag,
						LdapAdminUserSn = oldSettings.LdapSyncSettings.LdapAdminUserSn,
						LdapAuthType = oldSettings.LdapSyncSettings.LdapAuthType,
						LdapMatchFieldUsername = oldSettings.LdapSyncSettings.LdapMatchFieldUsername,
						LdapSearchBaseDn = oldSettings.LdapSyncSettings.LdapSearchBaseDn,
						LdapSearchPaging = oldSettings.LdapSyncSettings.LdapSearchPaging,
						LdapSearchQuery = oldSettings.LdapSyncSettings.LdapSearchQuery,
						LdapServerLocation = oldSettings.LdapSyncSettings.LdapServerLocation,
						LdapServerPort = oldSettings.LdapSyncSettings.LdapServerPort,
						LdapUserObjectClass = oldSettings.LdapSyncSettings.LdapUserObjectClass,
						SecureSocketLayerFlag = oldSettings.LdapSyncSettings.SecureSocketLayerFlag ?? false,
						TransportSocketLayerFlag = oldSettings.LdapSyncSettings.TransportSocketLayerFlag,
					},
					LdapSyncVariables = new LdapSyncVariables {
						AliasLdapVariable = oldSettings.LdapSyncVariables.AliasLdapVariable == "proxyAddresses"
							? "proxyAddresses(smtp)" : oldSettings.LdapSyncVariables.AliasLdapVariable,
						ApplyFilter = oldSettings.LdapSyncVariables.ApplyFilter,
						AsPositiveFilter = oldSettings.LdapSyncVariables.AsPositiveFilter,
						DelegateLdapVariable = oldSettings.LdapSyncVariables.DelegateLdapVariable,
						EmailAddressLdapVariable = oldSettings.LdapSyncVariables.EmailAddressLdapVariable == "proxyAddresses"
							? "proxyAddresses(SMTP)" : oldSettings.LdapSyncVariables.EmailAddressLdapVariable,
						FilterText = oldSettings.LdapSyncVariables.FilterText,
						FilterVariable = oldSettings.LdapSyncVariables.FilterVariable,
						GroupInGroups = oldSettings.LdapSyncVariables.GroupInGroups,
						IsActiveLdapVariable = oldSettings.LdapSyncVariables.IsActiveLdapVariable,
						LdapServerType = oldSettings.LdapSyncVariables.LdapServerType == Version0.EMelvimexLdapServerType.Custom ?
							EMelvimexLdapServerType.Custom : EMelvimexLdapServerType.MicrosoftAD,
						MemberOfLdapVariable = oldSettings.LdapSyncVariables.StartFromGroups ?
							"" : oldSettings.LdapSyncVariables.MemberOfLdapVariable,
						MembersLdapVariable = oldSettings.LdapSyncVariables.StartFromGroups
							? oldSettings.LdapSyncVariables.MemberOfLdapVariable : "",
						MobilePhoneLdapVariable = oldSettings.LdapSyncVariables.MobilePhoneLdapVariable,
						NameLdapVariable = oldSettings.LdapSyncVariables.NameLdapVariable,
						ServerVariablesList = oldSettings.LdapSyncVariables.ServerVariablesList,
						MelvimexAccountKeyLdapVariable = oldSettings.LdapSyncVariables.MelvimexAccountKeyLdapVariable,
						GetUsersAsGroups = oldSettings.LdapSyncVariables.StartFromGroups,
						GetGroups = false,
						GroupAliasLdapVariable = oldSettings.LdapSyncVariables.AliasLdapVariable,
						GroupEmailAddressLdapVariable = oldSettings.LdapSyncVariables.EmailAddressLdapVariable,
						GroupNameLdapVariable = oldSettings.LdapSyncVariables.NameLdapVariable,
						GroupIsActiveLdapVariable = oldSettings.LdapSyncVariables.IsActiveLdapVariable,
					},
					CustomOrgUnitName = oldSettings.LdapSyncSettings.CustomOrgUnitName,
					OrgUnitSelectionMode = oldSettings.LdapSyncSettings.EnableOrgUnitAssignment
						? (oldSettings.LdapSyncSettings.OrgUnitSelectionMode == Version0.OrganizationalUnitSelectionMode.Custom
							? EOrganizationalUnitSelectionMode.Custom
							: EOrganizationalUnitSelectionMode.DomainName)
						: EOrganizationalUnitSelectionMode.None,
				});
            }
            // The Exchange login method comes from two booleans. O365 with certificate gives
            // O365Certificate, O365 without certificate gives O365MfaUser, and non-O365 gives
            // OnPremiseUser regardless of the certificate flag. A null BoxTypesToSync becomes an
            // empty set. ExchangeSyncVariables starts empty, and its "<default>" placeholders are
            // filled later by SyncSettingsLoader.SanitizeSettings.
            if (oldSettings.SettingsType == Version0.EMelvimexLocalSyncSettingsType.Exchange) {
				ret.Sources.Add(new SourceSettings {
					SettingsType = EMelvimexLocalSyncSettingsType.Exchange,
					ExchangeSettings = new ExchangeSettings {
						ExchangeAdminUserPassword = oldSettings.ExchangeSettings.AdminPWDecrypted,
						ApplyFilter = oldSettings.ExchangeSettings.ApplyFilter,
						AsPositiveFilter = oldSettings.ExchangeSettings.AsPositiveFilter,
						BoxTypesToSync = oldSettings.ExchangeSettings.BoxTypesToSync?.ToHashSet() ?? new HashSet<string>(),
						ExchangeAdminUserName = oldSettings.ExchangeSettings.ExchangeAdminUserName,
						ExchangeLoginMethod = oldSettings.ExchangeSettings.ExchangeisO365 ?
							(oldSettings.ExchangeSettings.ExchangeisO365Certificate ? EExchangeLoginMethod.O365Certificate :
								EExchangeLoginMethod.O365MfaUser) : EExchangeLoginMethod.OnPremiseUser,
						ExchangeApplicationId = oldSettings.ExchangeSettings.ExchangeApplicationId,
						ExchangeCertificateLocation = oldSettings.ExchangeSettings.ExchangeCertificateLocation,
						ExchangeCertificatePassword = oldSettings.ExchangeSettings.ExchangeCertificatePassword,
						ExchangeOrganization = oldSettings.ExchangeSettings.ExchangeOrganization,
						ExchangeServerLocation = oldSettings.ExchangeSettings.ExchangeServerLocation,
						FilterText = oldSettings.ExchangeSettings.FilterText,
						FilterVariable = oldSettings.ExchangeSettings.FilterVariable,
						UseKerberos = oldSettings.ExchangeSettings.UseKerberos,
						OuFilter = oldSettings.ExchangeSettings.OuFilter,
					},
					ExchangeSyncVariables = new ExchangeSyncVariables(),
					CustomOrgUnitName = oldSettings.ExchangeSettings.CustomOrgUnitName,
					OrgUnitSelectionMode = oldSettings.ExchangeSettings.EnableOrgUnitAssignment
						? (oldSettings.ExchangeSettings.OrgUnitSelectionMode == Version0.OrganizationalUnitSelectionMode.Custom
							? EOrganizationalUnitSelectionMode.Custom
							: EOrganizationalUnitSelectionMode.DomainName)
						: EOrganizationalUnitSelectionMode.None,
				});
            }
			// The org-unit mode for Exchange follows the same three-way rule as the LDAP branch
			// above.
			return ret;
        }

    }
}
