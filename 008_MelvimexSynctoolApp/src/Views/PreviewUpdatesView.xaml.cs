using System.Windows.Controls;
using Prism.Regions;

namespace Melvimex.Synctool.App.Views
{
    /// <summary>
    /// Bound to its view model, which the container sets as DataContext on navigation.
    /// </summary>
    public partial class PreviewUpdatesView : UserControl, INavigationAware
    {
        public PreviewUpdatesView()
        {
            InitializeComponent();
        }

        // The Synchronize page's details buttons open this page on one tab, named by the "tab" parameter (TabNames).
        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.GetValue<string>("tab") is string tab && FindName(tab) is TabItem item)
            {
                item.IsSelected = true;
            }
        }

        bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext) => true;

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
