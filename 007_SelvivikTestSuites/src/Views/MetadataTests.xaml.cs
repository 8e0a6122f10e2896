/*
 * Code-behind for a view that lists test-suite objects in a grid and has a checkbox that sets
 * Active_flag on all of them at once. It also implements IView by keeping a MetadataTestsViewModel
 * in DataContext and handing it the current step. InitializeViewSource creates the view model, and
 * DataSource reads it back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using System.Data;
using Selvivik.Entities;
using Selvivik.TestSuites.ViewModel;

namespace Selvivik.TestSuites.Views
{
    public partial class MetadataTests : UserControl, IView
    {
        public MetadataTests()
        {
            InitializeComponent();
        }

        #region Other Functions

        /// <summary>
        /// Sets Active_flag to the checkbox's state on every TestSuiteObjects row in Gridctrl. A
        /// null DataContext skips the work, while a DataContext of another type makes the cast
        /// throw.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            MetadataTestsViewModel viewmodel = (MetadataTestsViewModel)this.DataContext;
            if (viewmodel != null)
            {
                RadGridView grid = this.Gridctrl;
                IEnumerable<TestSuiteObjects> pra = grid.Items.Cast<TestSuiteObjects>();
                if (((CheckBox)sender).IsChecked.Value)
                {
                    foreach (TestSuiteObjects ruleItemCollection in pra)
                    {
                        ruleItemCollection.Active_flag = true;
                    }
                }
                else
                {
                    foreach (TestSuiteObjects ruleItemCollection in pra)
                    {
                        ruleItemCollection.Active_flag = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when DataContext is empty or is not an IViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Replaces any existing view model with a fresh one on each call.
        /// </summary>
        public void InitializeViewSource()
        {
            MetadataTestsViewModel viewmodel = new MetadataTestsViewModel();
            DataSource = viewmodel;
        }

        /// <summary>
        /// Ignored unless the view model is a MetadataTestsViewModel.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
                if (DataSource is MetadataTestsViewModel)
                {
                    MetadataTestsViewModel currentViewModel = (MetadataTestsViewModel)DataSource;
                    currentViewModel.CurrentStep = currentStep;
                }
        }
        #endregion
    }
}
