using System.Windows.Controls;

namespace Melvimex.Presentation.Component
{
    /// <summary>
    /// A button of the panes that shows an icon; clicks are tracked by the button's Uid.
    /// </summary>
    public class IconButton : Button
    {
    }
}
