/*
 * Lets the user switch on or off every metadata row shown in the grid from one checkbox, and links
 * the control to its view model through DataContext. InitializeViewSource creates a fresh
 * MetadataContentViewModel, and SetCurrentStep only has an effect after a view model is in place.
 * Until then, the checkbox handler does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestSuites.ViewModel;
using Selvivik.Lib;
using Selvivik.Common;

namespace Selvivik.TestSuites.Views
{
    /// <summary>
    /// Reusable Metadata Control
    /// </summary>
    public partial class MetadataContent : UserControl, IView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MetadataContent()
        {
            InitializeComponent();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The explicit cast lets a null DataContext through to the null check below, but any
            // other view model type throws here.
            MetadataContentViewModel viewModel = (MetadataContentViewModel)this.DataContext;

            if (viewModel != null)
            {
                // Every grid row must be a TestSuiteMetadata, or Cast throws while the loop runs.
                IEnumerable<TestSuiteMetadata> selObjects = Gridctrl.Items.Cast<TestSuiteMetadata>();

                if (((CheckBox)sender).IsChecked.Value)
                {
                    foreach (TestSuiteMetadata item in selObjects)
                    {
                        item.Active_flag = true;
                    }
                }
                else
                {
                    foreach (TestSuiteMetadata item in selObjects)
                    {
                        item.Active_flag = false;
                    }
                }
            }
        }

        #region IView Members
        public IViewModel DataSource
        {
            get
            {
                if ((this.DataContext != null) &&
                    (this.DataContext is IViewModel))
                {
                    return (IViewModel)this.DataContext;
                }
                // Returning null for a non-IViewModel DataContext makes SetCurrentStep skip its
                // update.
                return null;
            }
            set { this.DataContext = value; }
        }

        public void InitializeViewSource()
        {
            MetadataContentViewModel viewModel = new MetadataContentViewModel();
            DataSource = viewModel;
        }

        #endregion

        public void SetCurrentStep(Entities.ProgressBarItem currentStep)
        {
            if ((this.DataSource != null) && (this.DataSource != null))
            {
                // The cast assumes DataSource is a MetadataContentViewModel, as set by
                // InitializeViewSource.
                MetadataContentViewModel viewModel = (MetadataContentViewModel)this.DataSource;
                viewModel.CurrentStep = currentStep;
            }
        }
    }
}
