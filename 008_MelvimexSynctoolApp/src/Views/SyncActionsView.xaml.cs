using System.Windows.Controls;

namespace Melvimex.Synctool.App.Views
{
    /// <summary>
    /// Bound to its view model, which the container sets as DataContext on navigation.
    /// </summary>
    public partial class SyncActionsView : UserControl
    {
        public SyncActionsView()
        {
            InitializeComponent();
        }
    }
}
