/*
 * Holds the LDAP connection, authentication, certificate and search options for a source. The
 * constructor and Default() give every new instance the same starting values as the initializers.
 * SearchUsersOnly switches the object class searched between "person" and the wildcard.
 */
using LDAPLibrary.Enums;
using System;
using System.ComponentModel;
using System.DirectoryServices.Protocols;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    public class LdapSyncSettings
    {
        [DefaultValue(LDAPAdminMode.NTLM)]
        public LDAPAdminMode AdminMode { get; set; } = LDAPAdminMode.NTLM;
        
        [DefaultValue("")]
        [TemplateRemove]
        public string LdapAdminUserSn { get; set; } = "";

        [DefaultValue(AuthType.Basic)]
        public AuthType LdapAuthType { get; set; } = AuthType.Basic;

        /// <summary>
        /// The default is the four-letter string "null", not a null reference. DefaultValue matches
        /// it, so the element is written only when the value changes.
        /// </summary>
        [DefaultValue("null")]
        [TemplateRemove]
        public string ClientCertificatePath { get; set; } = "null";

        [DefaultValue(false)]
        public bool ClientCertificationFlag { get; set; }

        [DefaultValue("*")]
        public string LdapUserObjectClass { get; set; } = "*";

        [DefaultValue("cn")]
        public string LdapMatchFieldUsername { get; set; } = "cn";

        [DefaultValue(1000)]
        public int LdapSearchPaging { get; set; } = 1000;

        [DefaultValue(null)]
        [Encryptable]
        [TemplateRemove]
        public string LdapAdminPassword { get; set; }

        [DefaultValue(null)]
        [TemplateRemove]
        public string LdapSearchBaseDn { get; set; }

        [DefaultValue(null)]
        [TemplateRemove]
        public string LdapSearchQuery { get; set; }

        [DefaultValue(null)]
        [Encryptable(Version = 2)]
        [TemplateRemove]
        public string LdapServerLocation { get; set; }

        /// <summary>
        /// Starts as "389"; a stored file without this element loads as "389", while a file holding
        /// another port overwrites it.
        /// </summary>
        [DefaultValue(null)]
        [TemplateRemove]
        public string LdapServerPort { get; set; } = "389";

        [DefaultValue(false)]
        public bool SecureSocketLayerFlag { get; set; }

        [DefaultValue(false)]
        public bool TransportSocketLayerFlag { get; set; }

        /// <summary>
        /// Assigns the same values as the initializers; XmlSerializer also runs this constructor
        /// before applying the stored elements.
        /// </summary>
        public LdapSyncSettings()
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

        public static LdapSyncSettings Default()
        {
            return new LdapSyncSettings();
        }

        /// <summary>
        /// true sets the object class to "person" and false sets it to "*". Either way it
        /// overwrites whatever LdapUserObjectClass held.
        /// </summary>
        public void SearchUsersOnly(bool searchUsersOnly)
        {
            if(searchUsersOnly)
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
