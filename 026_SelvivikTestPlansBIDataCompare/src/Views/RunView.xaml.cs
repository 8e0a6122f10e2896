/*
 * Code-behind for the run view that connects its XAML to a RunViewModel through the IView members.
 * DataSource reads and writes the control's DataContext. InitializeViewSource has to run before
 * SetCurrentStep can pass a progress step to the view model. The event handlers relabel or hide
 * fields generated by the data form, open hyperlink targets through the operating system, and send
 * the browser selected in the list to the shared tree model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls.DragDrop;
using Selvivik.Common.Events;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for RunView.xaml
    /// </summary>
    public partial class RunView : UserControl,IView
    {
        public RunView()
        {
            InitializeComponent();
        }

        #region IView Members

        /// <summary>
        /// Viewmodel instance
        /// </summary>
        public IViewModel DataSource
        {
            // Returns null when DataContext is unset or is not an IViewModel, and SetCurrentStep
            // then treats the view as having no view model.
            get { return DataContext as IViewModel; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Initialise viewmodel
        /// </summary>
        public void InitializeViewSource()
        {
            // Replaces whatever DataContext was set before, so a step assigned earlier is not
            // carried over to the new view model.
            DataSource = new RunViewModel();
        }

        /// <summary>
        /// Set Step Data
        /// </summary>
        /// <param name="currentStep">data to be set</param>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                // The cast throws InvalidCastException if DataSource holds an IViewModel that is
                // not a RunViewModel.
                var vm = (RunViewModel)DataSource;
                vm.CurrentStep = currentStep;
            }
        }

        #endregion

        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
            // The label is matched as text. For example, a field labelled EmailAddress is shown as
            // Email Address. Name keeps its label and stays visible, and any label not among the
            // three cases is collapsed and hidden.
            switch (((object)e.DataField.Label).ToString())
            {
                case "Name":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                    break;
                case "EmailAddress":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                    break;
                case "Notification_Type":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                    break;
                default:
                    e.DataField.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// A test case's Report A link opens its BI server in the system's browser.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An InvalidCastException from a sender that is not a Hyperlink is caught below
                // and logged, and so is any failure to start the process.
                Uri uri = ((System.Windows.Documents.Hyperlink)sender).NavigateUri;
                if (uri != null)
                {
                    // Passing the URI string to Process.Start has the operating system open it
                    // with the default handler for its scheme.
                    System.Diagnostics.Process.Start(uri.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The browser chosen in the run's browser list opens in a window of its own.
        /// </summary>
        private void lstbxBrowsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The pattern match ignores a cleared selection (null) and items of any other type.
            if (lstbxBrowsers.SelectedItem is ValueSelectionPair<object> browser)
            {
                Selvivik.Data.TreeModelData.Instance.ShowBrowserAction(browser.Content, browser.Name);
            }
        } 
    }
}
