/*
 * Entry point for the media resource tree. It keeps the shared ApiClient and creates one
 * ImageResizeResourceType, which performs the actual resize POST.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Exceptions;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Media;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Media
{
    public class MediaResourceType
    {
        private readonly ApiClient proxy;
    
        internal MediaResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Built once in the constructor, so ImageResize always returns the same instance bound
            // to this proxy.
            this.ImageResize = new Melvimex.Communication.Api.Resources.Media.ImageResize.ImageResizeResourceType(proxy);
        }
    
        public Melvimex.Communication.Api.Resources.Media.ImageResize.ImageResizeResourceType ImageResize {get; private set;}
    
        public string Url
        {
            get
            {
                return ("media");
            }
        }
    }
}
