/*
 * Groups the two inbound mail relay endpoints under one object. The constructor builds a Prepare
 * and a Process resource that share this ApiClient, so callers reach them as Inbound.Prepare.Post
 * and Inbound.Process.Post.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Exceptions;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.MailRelay.Inbound;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound
{
    public class InboundResourceType
    {
        private readonly ApiClient proxy;
    
        internal InboundResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Both children keep a reference to the same proxy, and its token and settings are
            // read at call time, so changes made to the proxy later still apply to their requests.
            this.Prepare = new Melvimex.Communication.Api.Resources.MailRelay.Inbound.Prepare.PrepareResourceType(proxy);
            this.Process = new Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process.ProcessResourceType(proxy);
        }
    
        public Melvimex.Communication.Api.Resources.MailRelay.Inbound.Prepare.PrepareResourceType Prepare {get; private set;}
        public Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process.ProcessResourceType Process {get; private set;}
    
        public string Url
        {
            get
            {
                return ("mail_relay/inbound");
            }
        }
    }
}
