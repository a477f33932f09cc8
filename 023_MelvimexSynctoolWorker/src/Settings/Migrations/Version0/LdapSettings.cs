/*
 * Version0 layout of the LDAP settings. Unlike LdapSyncSettings, it stores the admin user by cn
 * and dn and keeps an org-unit option. It also keeps the password in two fields, an encrypted one
 * and a plain V2 one, and AdminPWUncrypted is the single read/write view over both.
 */
using LDAPLibrary.Enums;
using System;
using System.ComponentModel;
using System.DirectoryServices.Protocols;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0
{
    public class LdapSettings
    {
        /// <summary>
        /// XmlSerializer runs this constructor before applying the stored elements, so missing
        /// elements keep these values.
        /// </summary>
        public LdapSettings()
        {
            LdapSearchPaging = 1000;
            AdminMode = LDAPAdminMode.NTLM;
            LdapAuthType = AuthType.Basic;
            LdapAdminUserSn = "";
            ClientCertificatePath = "null";
            LdapUserObjectClass = "*";
            LdapMatchFieldUsername = "cn";
            LdapSearchPaging = 1000;
        }

        [DefaultValue(LDAPAdminMode.NTLM)]
        public LDAPAdminMode AdminMode { get; set; }

        /// <summary>
        /// A computed view that is not stored. Reading picks the first non-blank source in this
        /// order: the decrypted LdapAdminUserPassword, then LdapAdminUserPasswordV2 as is, then an
        /// empty string.
        /// </summary>
        [XmlIgnore]
        [DefaultValue(null)]
        public string AdminPWUncrypted
        {
            get
            {
                try
                {
                    // The encrypted field takes precedence whenever it is non-blank, including
                    // when V2 also holds a value.
                    if (!string.IsNullOrWhiteSpace(LdapAdminUserPassword))
                    {
                        return EncryptionUtils.Decrypt(LdapAdminUserPassword);
                    }
                    else if (!string.IsNullOrWhiteSpace(LdapAdminUserPasswordV2))
                    {
                        return LdapAdminUserPasswordV2;
                    }
                    return string.Empty;
                }
                catch (Exception)
                {
                    // If decryption throws, the stored text is returned unchanged, so a value that
                    // was never encrypted still reads back.
                    return LdapAdminUserPassword;
                }
            }
            set
            {
                // Writes only the plain V2 field and leaves LdapAdminUserPassword as it was.
                LdapAdminUserPasswordV2 = value;
            }
        }

        [DefaultValue("null")]
        public string ClientCertificatePath { get; set; }

        [DefaultValue(false)]
        public bool ClientCertificationFlag { get; set; }

        [DefaultValue(null)]
        public string CustomOrgUnitName { get; set; }

        [DefaultValue(false)]
        public bool EnableOrgUnitAssignment { get; set; }

        [DefaultValue(null)]
        public string LdapAdminUserCn { get; set; }

        [DefaultValue(null)]
        public string LdapAdminUserDn { get; set; }

        [DefaultValue(null)]
        public string LdapAdminUserPassword { get; set; }

        [DefaultValue(null)]
        public string LdapAdminUserPasswordV2 { get; set; }

        [DefaultValue("test")]
        public string LdapAdminUserSn { get; set; }

        [DefaultValue(AuthType.Basic)]
        public AuthType LdapAuthType { get; set; }

        [DefaultValue("cn")]
        public string LdapMatchFieldUsername { get; set; }

        [DefaultValue(null)]
        public string LdapSearchBaseDn { get; set; }

        [DefaultValue(1000)]
        public int LdapSearchPaging { get; set; }

        [DefaultValue(null)]
        public string LdapSearchQuery { get; set; }

        [DefaultValue(null)]
        public string LdapServerLocation { get; set; }

        [DefaultValue(null)]
        public string LdapServerPort { get; set; }

        [DefaultValue("*")]
        public string LdapUserObjectClass { get; set; }

        [DefaultValue(OrganizationalUnitSelectionMode.DomainName)]
        public OrganizationalUnitSelectionMode OrgUnitSelectionMode { get; set; }

        /// <summary>
        /// A nullable flag; when left null it is not written.
        /// </summary>
        [DefaultValue(null)]
        public bool? SecureSocketLayerFlag { get; set; }

        [DefaultValue(false)]
        public bool TransportSocketLayerFlag { get; set; }

        /// <summary>
        /// Returns a new instance with the constructor's values.
        /// </summary>
        public static LdapSettings Default()
        {
            return new LdapSettings();
        }

        /// <summary>
        /// true sets the object class to "person" and false sets it to "*".
        /// </summary>
        public void SearchUsersOnly(bool searchUsersOnly)
        {
            if (searchUsersOnly)
            {
                LdapUserObjectClass = "person";
            }
            else
            {
                LdapUserObjectClass = "*";
            }
        }
    }
}
