using System;
using Melvimex.Common.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Melvimex.Communication
{
    /// <summary>
    /// Creates a new backend API client for each call, from the container (see AddCommunicationServices), so each
    /// one gets the named HTTP clients and the current system configuration.
    /// </summary>
    public class MelvimexApiFactory : IApiClientFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public MelvimexApiFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public object Create()
        {
            return _serviceProvider.GetRequiredService<Melvimex.Communication.Api.ApiClient>();
        }
    }
}
