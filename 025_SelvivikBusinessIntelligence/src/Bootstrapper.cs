using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Controls.Views;
using Telerik.Windows.Controls;

namespace Selvivik.BusinessIntelligence
{
    /// <summary>
    /// Starts the program: composes its parts, shows the main window with its home region and
    /// opens the login; a successful login asks (OnChanged, "HomeRegion,MainControl") for the main screen.
    /// </summary>
    public class Bootstrapper
    {
        private CompositionContainer _container;
        private readonly RegionManager _regionManager = new RegionManager();

        public void Run()
        {
            ApplicationEventAggregator.Instance.EventAggregator = new EventAggregator();

            // The views and view models are exported by the core; a view's importing constructor
            // gets its view model from the container, and every view model its region manager.
            _container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(Bootstrapper).Assembly),
                new AssemblyCatalog(typeof(MainControl).Assembly)));
            var batch = new CompositionBatch();
            batch.AddExportedValue<IRegionManager>(_regionManager);
            batch.AddExportedValue<IModuleManager>(new ModuleManager());
            _container.Compose(batch);

            var homeRegionHost = new ContentControl();
            _regionManager.Regions.Add(new Region("HomeRegion", homeRegionHost, name => _container.GetExportedValue<object>(name)));

            var shell = new Window
            {
                Title = new ProductDetails().Product,
                Content = homeRegionHost,
                WindowState = WindowState.Maximized
            };
            Application.Current.MainWindow = shell;
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            shell.Show();

            // The login may show the main screen, as after a log out (MainControlViewModel.CloseApplication).
            GlobalSharedData.Instance.CanNavigate = true;

            var login = new RadWindow
            {
                Header = "Log in",
                Content = new LogInView(),
                Owner = shell,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // The login closes itself with a true result once the credentials and the licence
            // have been checked; closing it any other way ends the program.
            if (login.ShowDialog() != true)
                Application.Current.Shutdown();
        }

        /// <summary>
        /// A change request "Region,View" shows that view (Selvivik.Controls.Views.View) in the region.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            if (e.TypeId != EventArgType.CHANGE_TYPE || e.Tag == null)
                return;
            string[] parts = e.Tag.ToString().Split(',');
            if (parts.Length == 2 && _regionManager.Regions.ContainsRegionWithName(parts[0].Trim()))
                _regionManager.Regions[parts[0].Trim()].RequestNavigate("Selvivik.Controls.Views." + parts[1].Trim());
        }

        /// <summary>The test-plan modules are found by TestPlanTaskFactory; no module is loaded here.</summary>
        private sealed class ModuleManager : IModuleManager
        {
        }
    }
}
