/*
 * Names the source variables that map to group and user e-mail, internal id, name, phone and
 * account key for Exchange sync. Each name starts as an empty string, and ServerVariablesList
 * starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    public class ExchangeSyncVariables
    {
        /// <summary>
        /// A shared static default list with one entry; it is not stored and is not copied into
        /// ServerVariablesList by this class.
        /// </summary>
        [XmlIgnore]
        public static readonly List<string> DefaultVariablesList = new List<string>
        {
            "generated-password"
        };

        public string GroupEmailAddressVariable { get; set; } = "";

        public string UserEmailAddressVariable { get; set; } = "";

        public string GroupInternalIdVariable { get; set; } = "";

        public string UserInternalIdVariable { get; set; } = "";

        public string GroupNameVariable { get; set; } = "";

        public bool UserMelvimexAccountKeyAsBase64 { get; set; } = true;

        public List<string> ServerVariablesList { get; set; } = new List<string>();

        public string UserMobilePhoneVariable { get; set; } = "";

        public string UserNameVariable { get; set; } = "";

        public string UserMelvimexAccountKeyVariable { get; set; } = "";
    }
}
