using System;

using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for RunHistoryView.xaml
    /// </summary>
    public partial class RunHistoryView : UserControl, IView
    {

        public RunHistoryView()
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

                // Returns null both when no context is set and when the context is not an
                // IViewModel, so callers must check before casting.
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


        /// <summary>InitializeViewSource method after all the init components are dnoe we would be calling this method which would initialize the 
        /// view with its corresponding view model to get started with the work. This method should contain the code which actual initializes a view and its 
        /// properties</summary> 

        public void InitializeViewSource()
        {
            // Replaces any existing data context, so earlier view model state is dropped.
            RunHistoryViewModel _dataSource = new RunHistoryViewModel();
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
                    // Direct cast: a DataSource that is an IViewModel but not a
                    // RunHistoryViewModel throws InvalidCastException here.
                    RunHistoryViewModel _dataSource = (RunHistoryViewModel)DataSource;
                    _dataSource.CurrentStep = currentStep;
                }
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Only Name, EmailAddress and Notification_Type are shown, with readable labels; every
        /// other generated field is collapsed.
        /// </summary>
        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // Label is cast to string below, so a non-string label throws InvalidCastException.
            if (e.DataField.Label.ToString() == "Name")
                e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
            else if (e.DataField.Label.ToString() == "EmailAddress")
                e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
            else if (e.DataField.Label.ToString() == "Notification_Type")
                e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
            else
                e.DataField.Visibility = Visibility.Collapsed;
        }
        #endregion

    }
}
