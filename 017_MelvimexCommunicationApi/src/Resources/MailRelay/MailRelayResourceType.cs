/*
 * Entry point for the mail_relay resource tree. It keeps the shared ApiClient and creates one
 * InboundResourceType, whose Prepare and Process children make the actual POST calls.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Exceptions;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.MailRelay;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.MailRelay
{
    public class MailRelayResourceType
    {
        private readonly ApiClient proxy;
    
        internal MailRelayResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Created once here, so every read of Inbound returns the same instance bound to this
            // proxy.
            this.Inbound = new Melvimex.Communication.Api.Resources.MailRelay.Inbound.InboundResourceType(proxy);
        }
    
        public Melvimex.Communication.Api.Resources.MailRelay.Inbound.InboundResourceType Inbound {get; private set;}
    
        public string Url
        {
            get
            {
                return ("mail_relay");
            }
        }
    }
}
