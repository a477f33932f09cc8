using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using MahApps.Metro.Controls;
using Prism.Regions;
using Melvimex.Synctool.App.ViewModels;

namespace Melvimex.Synctool.App.Views
{
    /// <summary>
    /// The shell: menu, the MainContent and MainOverlay regions, and the status bar. On load the view model reads the profiles and help, then the profile selector opens; closing asks the view model first.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        private readonly IRegionManager _regionManager;

        public MainWindow(MainWindowViewModel viewModel, IRegionManager regionManager)
        {
            InitializeComponent();
            DataContext = viewModel;
            _regionManager = regionManager;
            Loaded += OnLoaded;
            Closing += (s, e) => viewModel.OnClosing(e);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            _regionManager.RequestNavigate(RegionNames.MainOverlay, "Empty");
            await ((MainWindowViewModel)DataContext).OnLoaded();
            _regionManager.RequestNavigate(RegionNames.MainContent, "ProfileSelector");
        }
    }
}
