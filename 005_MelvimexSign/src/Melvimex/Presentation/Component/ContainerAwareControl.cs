using System.Windows.Controls;
using Melvimex.Common;

namespace Melvimex.Presentation.Component
{
    /// <summary>
    /// A control that takes its services from the add-in's container.
    /// </summary>
    public class ContainerAwareControl : UserControl
    {
        public static T Get<T>() where T : class => MelvimexCore.Get<T>();
    }
}
