using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;

using Selvivik.Entities;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;

namespace Selvivik.TestPlans.PowerBIRTP.Views
{
    /// <summary>
    /// PowerBIReportHostPageNew
    /// </summary>
    public partial class PowerBIReportHostPageNew : UserControl, IView
    {
        #region Constructor
        public PowerBIReportHostPageNew()
        {
            InitializeComponent();
        }
        #endregion Constructor
        #region Properties
        public IViewModel DataSource
        {
            get
            {
                // When the DataContext is something other than an IViewModel, this returns null
                // rather than throwing.
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;

                return null;
            }
            set { this.DataContext = value; }
        }
        #endregion Properties

        #region Operations



        public void InitializeViewSource()
        {
            PowerBIReportHostViewModel dataSource = new PowerBIReportHostViewModel();
            this.DataSource = dataSource;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // If InitializeViewSource has not run yet, the step is silently ignored.
            if (DataSource == null)
                return;

            // The direct cast throws InvalidCastException if DataSource holds any other
            // IViewModel.
            PowerBIReportHostViewModel vmwrapper = (PowerBIReportHostViewModel)DataSource;
            vmwrapper.CurrentStep = currentStep;
            
        }

        #endregion Operations

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
             // Copies the current log text box content as plain text.
             Clipboard.SetText(txtLogUi.Text);
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // Only three labels stay visible. For example, "Notification_Type" is shown as
            // "Notification Type", while an unlisted field such as "Id" is collapsed.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    // Replacing "Name" with itself leaves this label as it is, so the field is
                    // simply kept.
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


    }
}
