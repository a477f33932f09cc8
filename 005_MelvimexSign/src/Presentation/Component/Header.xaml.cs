using System.Windows.Controls;

namespace Melvimex.Sign.Presentation.Component
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : UserControl
    {
        /// <summary>
        /// This control has no behaviour of its own. Everything comes from its XAML.
        /// </summary>
        public Header()
        {
            InitializeComponent();
        }
    }
}
