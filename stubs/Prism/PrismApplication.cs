// Stand-in for a Prism application base (no registry serves Prism here), kept plain for the Synctool app's start:
// on start-up it builds the container (with the event aggregator and the region manager), lets the app register its
// types, creates the shell window and shows it.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace Prism
{
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var container = new SimpleContainer();
            ContainerLocator.SetContainerExtension(container);
            // Made here, on the UI thread, so that ThreadOption.UIThread subscribers run there.
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterSingleton<IRegionManager, RegionManager>();
            Container = container;

            RegisterTypes(container);

            var shell = CreateShell();
            if (shell != null)
            {
                MainWindow = shell;
                OnInitialized();
            }
        }

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        /// <summary>
        /// Runs once the shell exists; shows it.
        /// </summary>
        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }
    }
}
