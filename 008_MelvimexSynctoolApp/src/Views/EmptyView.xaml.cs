using System.Windows.Controls;

namespace Melvimex.Synctool.App.Views
{
    /// <summary>
    /// Nothing: shown in the overlay region when no overlay page is open.
    /// </summary>
    public partial class EmptyView : UserControl
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
