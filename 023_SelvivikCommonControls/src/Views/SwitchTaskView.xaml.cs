/*
 * Hosts the switch-task step: InitializeViewSource makes a SwitchTaskViewModel the DataContext,
 * and SetCurrentStep passes the progress step to it.
 */
using System.Windows.Controls;
using System.Security.Permissions;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.ComponentModel.Composition;
using Selvivik.Common.Events;
using Rules;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for SwitchTaskView.xaml
    /// </summary>
    public partial class SwitchTaskView : UserControl, IView
    {
        public SwitchTaskView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the DataContext only when it implements IViewModel, otherwise null.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                else { return null; }                
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            SwitchTaskViewModel vm = new SwitchTaskViewModel();
            DataSource = vm;
        }
        public void SetCurrentStep(ProgressBarItem step)
        {
            // With no data source the step is ignored; any other IViewModel type makes the cast
            // throw.
            if (this.DataSource != null && this.DataSource != null)
            {
                SwitchTaskViewModel vm = (SwitchTaskViewModel)DataSource;
                vm.CurrentStep = step;
            }
        }
    }
}
