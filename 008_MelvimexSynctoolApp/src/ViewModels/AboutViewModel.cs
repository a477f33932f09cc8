/*
 * Backs the About view with a single close command, which leaves the about content by navigating
 * the region named MainOverlay to the view named Empty through the injected region manager.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class AboutViewModel : ViewModelBase
    {
        #region Private Fields
        private DelegateCommand _closeCommand;
        private IRegionManager _regionManager;
        #endregion Private Fields

        #region Public Constructors
        public AboutViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }
        #endregion Public Constructors

        #region Public Properties
        /// <summary>
        /// Built on first access and then reused, so bindings always get the same command instance.
        /// </summary>
        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(CloseWindow));
        #endregion Public Properties

        #region Private Methods
        private void CloseWindow()
        {
            _regionManager.RequestNavigate("MainOverlay", "Empty");
        }
        #endregion Private Methods
    }
}
