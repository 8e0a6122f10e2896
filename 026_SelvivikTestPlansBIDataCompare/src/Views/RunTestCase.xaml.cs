using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.BIDataCompare.ViewModel;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for RunTestCase.xaml
    /// </summary>
    public partial class RunTestCase : UserControl, IView
    {
        /// <summary>
        /// Parameterless form for the designer; the data context is set later by
        /// InitializeViewSource.
        /// </summary>
        public RunTestCase()
        {
            InitializeComponent();
        }
        #region Methods

        /// <summary>
        /// DataSource property represents the IViewModel which is used as the Data Context which this view represents
        /// </summary>
        public IViewModel DataSource
        {
            get
            {

                // Returns null when the context is missing or not an IViewModel, which makes
                // SetCurrentStep do nothing.
                if (DataContext != null && DataContext is IViewModel)
                    return (IViewModel)DataContext;
                else
                    return null;
            }
            set
            {
                this.DataContext = value;
            }
        }


        /// <summary>
        /// InitializeViewSource method after all the init components are dnoe we would be calling this method which would initialize the view with its corresponding view model to get started with the work.
        /// This method should contain the code which actual initializes a view and its properties
        /// </summary>  
        public void InitializeViewSource()
        {
            // Each call replaces the data context with a new view model, dropping earlier state.
            RunTestCaseViewModel _dataSource = new RunTestCaseViewModel();
            DataSource = _dataSource;
        }


        /// <summary>
        /// It should set the steps of the page according to the corresponding view which are included as the part of Progress Bar. This should be used by the 
        /// pages which have a progress bar as a part of the page which denotes no of steps .We need to set which step the page is currently pointing to 
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                if (DataSource != null)
                {
                    // Direct cast: a context of another IViewModel type throws
                    // InvalidCastException.
                    RunTestCaseViewModel _dataSource = (RunTestCaseViewModel)DataSource;
                    // The step goes into CurrentStep_Mapping, not a property named CurrentStep as
                    // in RunHistoryView.
                    _dataSource.CurrentStep_Mapping = currentStep;
                }

            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// The browser chosen in the run's browser list (by its id) opens in a window of its own.
        /// </summary>
        private void lstbxBrowsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ValueSelectionPair<object> browser = Selvivik.Data.TreeModelData.Instance.BrowserCollection.FirstOrDefault(b => b.Id == lstbxBrowsers.SelectedItem as string);
            if (browser != null)
            {
                Selvivik.Data.TreeModelData.Instance.ShowBrowserAction(browser.Content, browser.Name);
            }
        }

        #endregion


    }
}
