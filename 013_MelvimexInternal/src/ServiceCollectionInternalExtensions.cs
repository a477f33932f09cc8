using Microsoft.Extensions.DependencyInjection;
using Melvimex.Legacy;

namespace Melvimex.Internal
{
    public static class ServiceCollectionInternalExtensions
    {
        /// <summary>
        /// Registers what the internal part offers to the service container. The legacy services
        /// themselves live in MelvimexCore (ContainerBuilder).
        /// </summary>
        public static IServiceCollection AddInternalServices(this IServiceCollection services)
        {
            // Transient: the facade takes the IUIController from MelvimexCore when it is built,
            // which is only filled once the legacy builder has run.
            _ = services.AddTransient<IUIControllerFacade, MelvimexUIControllerFacade>();

            return services;
        }
    }
}
