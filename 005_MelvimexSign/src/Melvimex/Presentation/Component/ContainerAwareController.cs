using Melvimex.Common;

namespace Melvimex.Presentation.Component
{
    /// <summary>
    /// A controller that takes its services from the add-in's container.
    /// </summary>
    public abstract class ContainerAwareController
    {
        protected static T Get<T>() where T : class => MelvimexCore.Get<T>();
    }
}
