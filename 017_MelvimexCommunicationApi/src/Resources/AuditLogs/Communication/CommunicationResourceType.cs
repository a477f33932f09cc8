using System;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.AuditLogs.Communication.AccountByUuid;
using Melvimex.Communication.Api.Resources.AuditLogs.Communication.Categories;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Communication
{
    /// <summary>
    /// Groups the communication log resources; it has no request of its own.
    /// </summary>
    public class CommunicationResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Gets the Api specs Uri
        /// </summary>
        public string Url => "audit_logs/communication";

        /// <summary>
        /// Provides access to the AccountByUuid resource
        /// </summary>
        public AccountByUuidResourceType AccountByUuid { get; private set; }
        /// <summary>
        /// Provides access to the Categories resource
        /// </summary>
        public CategoriesResourceType Categories { get; private set; }

        /// <summary>
        /// Both children share this client, so token and cancel settings apply to them alike.
        /// </summary>
        internal CommunicationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Fixed at construction behind private setters; the children cannot be replaced
            // afterwards.
            AccountByUuid = new AccountByUuidResourceType(proxy);
            Categories = new CategoriesResourceType(proxy);
        }
    }
}
