using System.Windows.Controls;
using System.Windows;
using Melvimex.Synctool.App.Views.Interfaces;

namespace Melvimex.Synctool.App.Views
{
    /// <summary>
    /// The open profile: its pages on the left, the page shown in the SettingDetails region, and help. Tells its view model when it is loaded and unloaded.
    /// </summary>
    public partial class ProfileOverviewView : UserControl
    {
        public ProfileOverviewView()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as IOnViewLoaded)?.OnViewLoaded();
            Unloaded += (s, e) => (DataContext as IOnViewLoaded)?.OnViewUnLoaded();
        }
    }
}
