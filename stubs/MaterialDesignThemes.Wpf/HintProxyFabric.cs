// Stand-in for MaterialDesignThemes.Wpf's hint proxy factory (no registry serves it here), written from the add-in's
// HintProxyFabricConverter, which hands the result on to a binding: a proxy for the control, or null without one.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public interface IHintProxy
    {
        Control Control { get; }
    }

    public static class HintProxyFabric
    {
        public static IHintProxy Get(Control control)
        {
            return control == null ? null : new ControlHintProxy(control);
        }

        private sealed class ControlHintProxy : IHintProxy
        {
            public ControlHintProxy(Control control)
            {
                Control = control;
            }

            public Control Control { get; }
        }
    }
}
