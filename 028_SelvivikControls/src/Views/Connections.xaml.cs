/*
 * Code-behind for a connections page implementing IView: InitializeViewSource sets a new
 * ConnectionsViewModel as DataContext, DataSource exposes that DataContext, and SetCurrentStep
 * chooses which connection option is shown.
 */
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for Connections.xaml
    /// </summary>
    public partial class Connections : UserControl, IView
    {
        private ConnectionsViewModel _viewModel
        {
            get
            {
                return new ConnectionsViewModel();
            }
        }

        public Connections()
        {
            InitializeComponent();
        }
        public IViewModel DataSource
        {
            get
            {
                return (IViewModel)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            DataContext = new ConnectionsViewModel();          
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
            // Does nothing until a DataContext is set, and that DataContext must be a
            // ConnectionsViewModel.
            if(DataContext!=null)
            {
                var vm = (ConnectionsViewModel)DataContext;
                // The first parameter's key picks the option, ignoring case: a key such as
                // "bi_conn" becomes "BI_CONN", starts with "BI" and selects the first (BI) option.
                // Any other key selects the last (DB) one, and no parameters select the first.
                if (step.Parameters != null && step.Parameters.Count > 0)
                {
                    var param = step.Parameters.FirstOrDefault().Key;
                    if (param.ToUpper().StartsWith("BI"))
                    {
                        vm.SelectedItem = vm.AccountSettings.FirstOrDefault();
                    }
                    else
                    {
                        vm.SelectedItem = vm.AccountSettings.LastOrDefault();
                    }
                }                
                else
                {
                    vm.SelectedItem = vm.AccountSettings.FirstOrDefault();
                }

            }
        }
    }
}
