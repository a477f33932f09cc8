using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Services
{
    /// <summary>
    /// Each entry is keyed on the setting name and the source it belongs to, with a null source for
    /// profile-level settings. Dictionary.Add throws ArgumentException on a duplicate key, so a
    /// given name may be added only once per source.
    /// </summary>
#if VALIDATOR_EXTENSIONS_V1
    // An older copy of ValidatorExtentions (ValidatorExtentions.cs), written against a ValidationResult constructor
    // and an EValidationErrorType that no longer exist: left out of the build, ValidatorExtentions.cs is the one built.
    static class ValidatorExtentions
    {
        public static void AddMissingOptional(this Dictionary<Tuple<string, SourceSettings>, ValidationResult> dict, string value, SourceSettings source)
        {
            dict.Add(new Tuple<string, SourceSettings>(value, source), new ValidationResult(value, EValidationErrorType.MissingOptional)) ;
        }
        public static void AddMissingCritical(this Dictionary<Tuple<string, SourceSettings>, ValidationResult> dict, string value, string description, SourceSettings source)
        {
            dict.Add(new Tuple<string, SourceSettings>(value, source), new ValidationResult(value, EValidationErrorType.MissingCritical, description));
        }
        public static void AddError(this Dictionary<Tuple<string, SourceSettings>, ValidationResult> dict, string value, string description, SourceSettings source)
        {
            dict.Add(new Tuple<string, SourceSettings>(value, source), new ValidationResult(value, EValidationErrorType.IsError, description));
        }
    }
#endif

    class SettingsValidator
    {
        /// <summary>
        /// Checks a profile and returns one finding per setting; an empty dictionary means nothing
        /// was found. Disabled options are listed as MissingOptional too, so a result with only
        /// optional entries still describes a runnable profile.
        /// </summary>
        public static Dictionary<Tuple<string, SourceSettings>, ValidationResult> Validate(SyncSettings settings)
        {
            var result = new Dictionary<Tuple<string, SourceSettings>, ValidationResult>();

            // profile
            if (string.IsNullOrWhiteSpace(settings.SourceTargetMapFile))
            {
                // A blank mapping path is only optional, but a path that is set must point to an
                // existing file.
                result.AddMissingOptional(nameof(settings.SourceTargetMapFile), null);
            }
            else if (!File.Exists(settings.SourceTargetMapFile))
            {
                result.AddError(nameof(settings.SourceTargetMapFile), $"Mapping file not found", null);
            }

            if (string.IsNullOrWhiteSpace(settings.ProfileName))
            {
                result.AddMissingOptional(nameof(settings.ProfileName), null);
            }

            if (string.IsNullOrWhiteSpace(settings.ProfileDescription))
            {
                result.AddMissingOptional(nameof(settings.ProfileDescription), null);
            }

            // A disabled filter is an optional finding; an enabled filter with a blank term is
            // critical. The API, Exchange and LDAP filters below follow the same rule.
            if (!settings.ApplyEmailFilter)
            {
                result.AddMissingOptional(nameof(settings.ApplyEmailFilter), null);
            }
            else if (string.IsNullOrWhiteSpace(settings.EmailFilterText))
            {
                result.AddMissingCritical(nameof(settings.EmailFilterText), $"When filter is enabled, a filter term is required", null);
            }


            if (string.IsNullOrWhiteSpace(settings.ApiSettings.ApiKey))
            {
                // Nested settings use dotted string keys because nameof would yield only the last
                // identifier, here "ApiKey".
                result.AddMissingCritical("ApiSettings.ApiKey", "Api-key is required to connect to Melvimex", null);
            }

            if (string.IsNullOrWhiteSpace(settings.ApiSettings.ApiURI))
            {
                result.AddMissingCritical("ApiSettings.ApiURI", "Api url is required to connect to Melvimex", null);
            }

            if (!settings.ApiSettings.ApplyFilter)
            {
                result.AddMissingOptional("ApiSettings.ApplyFilter", null);
            }
            else if (string.IsNullOrWhiteSpace(settings.ApiSettings.FilterText))
            {
                result.AddMissingCritical("ApiSettings.FilterText", $"When filter is enabled, a filter term is required", null);
            }

            if (!settings.ProxySettings.UseProxy)
            {
                result.AddMissingOptional("ProxySettings.UseProxy", null);
            }
            else
            {
                // Address and port are required only while the proxy is in use.
                if (string.IsNullOrWhiteSpace(settings.ProxySettings.ProxyAddress))
                {
                    result.AddMissingCritical("ProxySettings.ProxyAddress", "An address for the proxy is required", null);
                }

                if (string.IsNullOrWhiteSpace(settings.ProxySettings.ProxyPort))
                {
                    result.AddMissingCritical("ProxySettings.ProxyPort", "A port for the proxy is required", null);
                }

                // Credentials are checked only for a non-anonymous proxy, so an anonymous proxy
                // passes with blank user name and password.
                if (!settings.ProxySettings.UseAnonymousProxy)
                {
                    if (string.IsNullOrWhiteSpace(settings.ProxySettings.ProxyUsername))
                    {
                        result.AddMissingCritical("ProxySettings.ProxyUsername", "A user name for a non anonymous the proxy is required", null);
                    }

                    if (string.IsNullOrWhiteSpace(settings.ProxySettings.ProxyPassword))
                    {
                        result.AddMissingCritical("ProxySettings.ProxyPassword", "A password for a non anonymous the proxy is required", null);
                    }
                }
            }

            // All nine update flags off means a run would change nothing, so this is one critical
            // entry keyed on UpdateSettings.
            if (!settings.UpdateSettings.AddUsers
                && !settings.UpdateSettings.AddGroups
                && !settings.UpdateSettings.DisableUsers
                && !settings.UpdateSettings.DisableGroups
                && !settings.UpdateSettings.UpdateUsers
                && !settings.UpdateSettings.UpdateGroups
                && !settings.UpdateSettings.DeleteDisabledGroups
                && !settings.UpdateSettings.DeleteDisabledUsers
                && !settings.UpdateSettings.UpdateUserSecrets)
            {
                result.AddMissingCritical(nameof(settings.UpdateSettings), "Select at least one item to synchronize", null);
            }

            // With no sources the loop below does nothing, so this entry is the only
            // source-related finding.
            if (!settings.Sources.Any())
            {
                result.AddMissingCritical(nameof(settings.Sources), "Add at least one source to start synchronizing", null);
            }


            // Keys below carry the source, which keeps the same setting name for different sources
            // apart.
            foreach (var source in settings.Sources)
            {
                if (string.IsNullOrWhiteSpace(source.Name))
                {
                    result.AddMissingOptional("Source.Name", source);
                }

                if (string.IsNullOrWhiteSpace(source.Description))
                {
                    result.AddMissingOptional("Source.Description", source);
                }


                // Undefined is only optional; Custom needs a name, and any other mode needs
                // nothing more.
                if (source.OrgUnitSelectionMode == EOrganizationalUnitSelectionMode.None)
                {
                    result.AddMissingOptional(nameof(source.OrgUnitSelectionMode), source);
                }
                else if (source.OrgUnitSelectionMode == EOrganizationalUnitSelectionMode.Custom
                    && string.IsNullOrWhiteSpace(source.CustomOrgUnitName))
                {
                    result.AddMissingCritical(nameof(source.CustomOrgUnitName), "A custom Organization Unit name is required", source);
                }

                // SettingsType holds one value, so at most one of the Excel, Exchange and LDAP
                // blocks runs for a source.
                if (source.SettingsType == EMelvimexLocalSyncSettingsType.Excel)
                {
                    if (string.IsNullOrWhiteSpace(source.ExcelSyncSettings.ExcelFilePath))
                    {
                        result.AddMissingCritical("ExcelSyncSettings.ExcelFilePath", "Select an Excel file to load data from", source);
                    }
                    else if (!File.Exists(source.ExcelSyncSettings.ExcelFilePath))
                    {
                        result.AddError("ExcelSyncSettings.ExcelFilePath", $"Excel/CSV source file not found", source);
                    }
                }

                if (source.SettingsType == EMelvimexLocalSyncSettingsType.Exchange)
                {
                    // Login methods other than these two get no credential checks.
                    if (source.ExchangeSettings.ExchangeLoginMethod == EExchangeLoginMethod.OnPremiseUser)
                    {
                        if (string.IsNullOrWhiteSpace(source.ExchangeSettings.ExchangeAdminUserPassword))
                        {
                            result.AddMissingCritical("ExchangeSettings.ExchangeAdminUserPassword", "A password is required for the Exchange connection", source);
                        }

                        if (string.IsNullOrWhiteSpace(source.ExchangeSettings.ExchangeAdminUserName))
                        {
                            result.AddMissingCritical("ExchangeSettings.ExchangeAdminUserName", "A user name is required for the Exchange connection", source);
                        }
                        if (string.IsNullOrWhiteSpace(source.ExchangeSettings.ExchangeServerLocation))
                        {
                            result.AddMissingCritical("ExchangeSettings.ExchangeServerLocation", "A server location is required for the Exchange connection", source);
                        }
                    }
                    else if (source.ExchangeSettings.ExchangeLoginMethod == EExchangeLoginMethod.O365Certificate)
                    {
                        if (string.IsNullOrWhiteSpace(source.ExchangeSettings.ExchangeCertificatePassword))
                        {
                            result.AddMissingCritical("ExchangeSettings.ExchangeCertificatePassword", "A certificate password required for the Exchange connection", source);
                        }
                        if (string.IsNullOrWhiteSpace(source.ExchangeSettings.ExchangeCertificateLocation))
                        {
                            result.AddMissingCritical("ExchangeSettings.ExchangeCertificateLocation", "A certificate file location is required for the Exchange connection", source);
                        }
                        else if (!File.Exists(source.ExchangeSettings.ExchangeCertificateLocation))
                        {
                            result.AddError("ExchangeSettings.ExchangeCertificateLocation", $"Exchange certificate file not found", source);
                        }
                        if (string.IsNullOrWhiteSpace(source.ExchangeSettings.ExchangeApplicationId))
                        {
                            result.AddMissingCritical("ExchangeSettings.ExchangeApplicationId", "An application ID is required for the Exchange connection", source);
                        }
                        if (string.IsNullOrWhiteSpace(source.ExchangeSettings.ExchangeOrganization))
                        {
                            result.AddMissingCritical("ExchangeSettings.ExchangeOrganization", "An organization is required for the Exchange connection", source);
                        }
                    }

                    if (!source.ExchangeSettings.ApplyFilter)
                    {
                        result.AddMissingOptional("ExchangeSettings.ApplyFilter", source);
                    }
                    else if (string.IsNullOrWhiteSpace(source.ExchangeSettings.FilterText))
                    {
                        result.AddMissingCritical("ExchangeSettings.FilterText", $"When filter is enabled, a filter term is required", source);
                    }


                    // With neither users nor groups enabled, both flags get a critical entry with
                    // the same text so each can be marked. The variable and mailbox-type checks
                    // are then skipped.
                    if (!source.ExchangeSettings.GetGroups
                        && !source.ExchangeSettings.GetUsers)
                    {
                        result.AddMissingCritical("ExchangeSettings.GetGroups", "Make sure to at least get users or groups", source);
                        result.AddMissingCritical("ExchangeSettings.GetUsers", "Make sure to at least get users or groups", source);
                    }
                    else
                    {
                        if (!source.ExchangeSettings.GetGroups)
                        {
                            result.AddMissingOptional("ExchangeSettings.GetGroups", source);
                        }
                        else
                        {
                            // For groups only the email variable and at least one mailbox type are
                            // required; the id and name variables are optional.
                            if (string.IsNullOrWhiteSpace(source.ExchangeSyncVariables.GroupInternalIdVariable))
                            {
                                result.AddMissingOptional("ExchangeSyncVariables.GroupInternalIdVariable", source);
                            }

                            if (string.IsNullOrWhiteSpace(source.ExchangeSyncVariables.GroupEmailAddressVariable))
                            {
                                result.AddMissingCritical("ExchangeSyncVariables.GroupEmailAddressVariable", "Make sure to define at least the email address for groups", source);
                            }

                            if (string.IsNullOrWhiteSpace(source.ExchangeSyncVariables.GroupNameVariable))
                            {
                                result.AddMissingOptional("ExchangeSyncVariables.GroupNameVariable", source);
                            }

                            if (!source.ExchangeSettings.BoxTypesToSync.Any())
                            {
                                result.AddMissingCritical("ExchangeSettings.BoxTypesToSync", "Select at least one email box type to load data from Exchange", source);
                            }
                        }


                        if (!source.ExchangeSettings.GetUsers)
                        {
                            result.AddMissingOptional("ExchangeSettings.GetUsers", source);
                        }
                        else
                        {
                            // Users need both an email variable and an account key variable; the
                            // id and name variables are optional.
                            if (string.IsNullOrWhiteSpace(source.ExchangeSyncVariables.UserEmailAddressVariable))
                            {
                                result.AddMissingCritical("ExchangeSyncVariables.UserEmailAddressVariable", "Make sure to define the email address for users", source);
                            }

                            if (string.IsNullOrWhiteSpace(source.ExchangeSyncVariables.UserMelvimexAccountKeyVariable))
                            {
                                result.AddMissingCritical("ExchangeSyncVariables.UserMelvimexAccountKeyVariable", "Make sure to define a secret for users", source);
                            }

                            if (string.IsNullOrWhiteSpace(source.ExchangeSyncVariables.UserInternalIdVariable))
                            {
                                result.AddMissingOptional("ExchangeSyncVariables.UserInternalIdVariable", source);
                            }

                            if (string.IsNullOrWhiteSpace(source.ExchangeSyncVariables.UserNameVariable))
                            {
                                result.AddMissingOptional("ExchangeSyncVariables.UserNameVariable", source);
                            }

                            if (!source.ExchangeSettings.UserBoxTypesToSync.Any())
                            {
                                result.AddMissingCritical("ExchangeSettings.UserBoxTypesToSync", "Select at least one email box type to load data from Exchange", source);
                            }
                        }
                    }
                }

                if (source.SettingsType == EMelvimexLocalSyncSettingsType.LDAP)
                {
                    if (string.IsNullOrWhiteSpace(source.LdapSyncSettings.LdapServerLocation))
                    {
                        result.AddMissingCritical("LdapSyncSettings.LdapServerLocation", "A server location is required for the LDAP connection", source);
                    }

                    if (string.IsNullOrWhiteSpace(source.LdapSyncSettings.LdapAdminPassword))
                    {
                        result.AddMissingCritical("LdapSyncSettings.LdapAdminPassword", "A password is required for the LDAP connection", source);
                    }

                    if (string.IsNullOrWhiteSpace(source.LdapSyncSettings.LdapServerPort))
                    {
                        result.AddMissingCritical("LdapSyncSettings.LdapServerPort", "A server port is required for the LDAP connection", source);
                    }

                    if (string.IsNullOrWhiteSpace(source.LdapSyncSettings.LdapAdminUserSn))
                    {
                        result.AddMissingCritical("LdapSyncSettings.LdapAdminUserSn", "An admin user name is required for the LDAP connection", source);
                    }

                    // When users are read as groups, the email mapping is always listed as
                    // optional, whether it is set or not. Otherwise a blank mapping is critical.
                    if (source.LdapSyncVariables.GetUsersAsGroups)
                    {
                        result.AddMissingOptional("LdapSyncVariables.EmailAddressLdapVariable", source);
                    }
                    else if (string.IsNullOrWhiteSpace(source.LdapSyncVariables.EmailAddressLdapVariable))
                    {
                        result.AddMissingCritical("LdapSyncVariables.EmailAddressLdapVariable", "Map at least the email address to an LDAP variable", source);
                    }

                    if (source.LdapSyncVariables.GetGroups)
                    {
                        if (string.IsNullOrWhiteSpace(source.LdapSyncVariables.GroupEmailAddressLdapVariable))
                        {
                            result.AddMissingCritical("LdapSyncVariables.GroupEmailAddressLdapVariable", "Map at least the group email address to an LDAP variable", source);
                        }
                    }
                    else
                    {
                        result.AddMissingOptional("LdapSyncVariables.GetGroups", source);
                    }

                    if (!source.LdapSyncVariables.ApplyFilter)
                    {
                        result.AddMissingOptional("LdapSyncVariables.ApplyFilter", source);
                    }
                    else if (string.IsNullOrWhiteSpace(source.LdapSyncVariables.FilterText))
                    {
                        result.AddMissingCritical("LdapSyncVariables.FilterText", $"When filter is enabled, a filter term is required", source);
                    }
                }

                // Only the first source in the list may use Conflict without a finding; on any
                // later source it is reported as optional.
                if (source.SourceMergeStrategy == ESourceMergeStrategy.Conflict)
                {
                    if (settings.Sources.First() != source)
                    {
                        result.AddMissingOptional("Source.SourceMergeStrategy", source);
                    }
                }
            }

            // A blank report location is not flagged. Only a location that is set but names a
            // missing folder is critical.
            if (settings.ReportingSettings.FileReport 
                && !string.IsNullOrWhiteSpace(settings.ReportingSettings.FileReportLocation)
                && !Directory.Exists(settings.ReportingSettings.FileReportLocation))
            {
                result.AddMissingCritical(nameof(settings.ReportingSettings.FileReportLocation), "Report file folder does not exist", null);
            }

            // The summary location is checked as an existing file, not as a folder like the report
            // location above.
            if (settings.ReportingSettings.SummaryReport 
                && !string.IsNullOrWhiteSpace(settings.ReportingSettings.SummaryFileLocation) 
                && !File.Exists(settings.ReportingSettings.SummaryFileLocation))
            {
                result.AddMissingCritical(nameof(settings.ReportingSettings.SummaryFileLocation), "Report summary file does not exist", null);
            }

            return result;
        }
    }
}
