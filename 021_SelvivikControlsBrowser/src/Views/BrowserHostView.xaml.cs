/*
 * Code-behind for a user control that hosts browser tabs: it serves as its own DataContext, so the
 * XAML binds to the BrowserTabs collection of CefBrowserViewModel items. CreateNewTab adds one
 * view model per URL. The two CloseTab methods remove a view model from the collection and then
 * dispose its browser.
 */
using Selvivik.Common.Command;
using Selvivik.Controls.Browser.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selvivik.Controls.Browser.Views
{
    /// <summary>
    /// Interaction logic for BrowserHostView.xaml
    /// </summary>
    public partial class BrowserHostView : System.Windows.Controls.UserControl
    {
        public ObservableCollection<CefBrowserViewModel> BrowserTabs { get; set; }        

        public BrowserHostView()
        {
            InitializeComponent();
            BrowserTabs = new ObservableCollection<CefBrowserViewModel>();            
            // Set after BrowserTabs is created, because that property raises no change
            // notification and bindings would otherwise keep reading null.
            this.DataContext = this;
        }        

        private void CloseTab(object sender, ExecutedRoutedEventArgs e)
        {
            if (BrowserTabs.Count > 0)
            {
                // A command raised on the host view itself closes the selected tab, read by index
                // before removal; from any other element, that element's DataContext is taken as
                // the tab, and the cast throws if it is not a CefBrowserViewModel.
                FrameworkElement originalSource = (FrameworkElement)e.OriginalSource;
                CefBrowserViewModel viewModelToClose;

                if (originalSource is BrowserHostView)
                {
                    viewModelToClose = BrowserTabs[TabHost.SelectedIndex];
                    BrowserTabs.RemoveAt(TabHost.SelectedIndex);
                }
                else
                {
                    viewModelToClose = (CefBrowserViewModel)originalSource.DataContext;
                    BrowserTabs.Remove(viewModelToClose);
                }

                // Disposal comes after removal and assumes the view has already assigned
                // WebBrowser.
                viewModelToClose.WebBrowser.Dispose();
            }
        }

        private void BrowsersHost_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        public void CreateNewTab(string url, string instanceHandle)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("Url cannot be empty");
            }

            if (string.IsNullOrEmpty(instanceHandle))
            {
                // A missing handle is replaced by a GUID with the dashes removed, which leaves 32
                // hex characters.
                instanceHandle = Guid.NewGuid().ToString().Replace("-", string.Empty);
            }

            CefBrowserViewModel tab = new CefBrowserViewModel(url, instanceHandle, null);
            BrowserTabs.Add(tab);
        }

        private void Exit(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CloseTab(CefBrowserViewModel browserViewModel)
        {
            // The browser is disposed only when the view model was actually in the collection.
            if (BrowserTabs != null && BrowserTabs.Remove(browserViewModel))
            {  
                browserViewModel.WebBrowser.Dispose();
            }
        }
    }
}
