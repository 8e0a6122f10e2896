/*
 * A WPF user control that keeps a GetTaskViewModel in DataContext, exposed through DataSource and
 * created by InitializeViewSource. SetCurrentStep passes a progress step to that model. A header
 * checkbox's Checked and Unchecked handlers set Selected on every item in the model's
 * WorksheetsCollection, so one box selects or clears all worksheets.
 */
using System;
using System.Web;
using System.Windows;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Selvivik.Entities;
using Selvivik.CommonControls.ViewModel;
using System.Windows.Controls;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Views
{
    public partial class GetTaskView : UserControl, IView
    {
        public GetTaskView()
        {
            InitializeComponent();
           
        }

        #region Public methods

        /// <summary>
        /// Gets or sets the current datasource model for the current screen.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                // Returns null when DataContext is empty or is not an IViewModel.
                if (this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                else
                    return null;
            }
            set
            {
                this.DataContext = (Object)value;
            }
        }

        /// <summary>
        /// Creates a new view model and sets it as the datasource.
        /// </summary>
        public void InitializeViewSource()
        {
            // Each call builds a new model, replacing the previous DataContext.
            GetTaskViewModel source = new GetTaskViewModel();
            DataSource = source;
        }


        public void SetCurrentStep(ProgressBarItem step)
        {
            // With any other source type the step is ignored.
            if (DataSource != null && DataSource is GetTaskViewModel)
            {
                GetTaskViewModel view = (GetTaskViewModel)DataSource;
                view.CurrentStep = step;
            }
        }
        #endregion

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The model is read through DataSource, so it must be set before the box is toggled.
            var model = (GetTaskViewModel)DataSource;
            foreach (var viz in model.WorksheetsCollection)
            {
                viz.Selected = true;
            }
        }

        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            var model = (GetTaskViewModel)DataSource;
            foreach (var viz in model.WorksheetsCollection)
            {
                viz.Selected = false;
            }
        }

        private void btnWorksheetsView_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void dataTab_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
