/*
 * Hosts the performance step's user control. InitializeViewSource creates a PerformanceViewModel
 * and makes it the DataContext, SetCurrentStep passes the progress step into it, and the Loaded
 * handler then tells the view model it is being shown. DataSource is only a typed view of
 * DataContext, so any other DataContext reads as null, and the step setter and Loaded handler then
 * do nothing. The data form handler relabels three known fields and collapses every other
 * generated field.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIPerformance.Views
{
    /// <summary>
    /// Interaction logic for BIPerformanceView
    /// </summary>
    public partial class BIPerformanceView : UserControl, IView
    {
        public BIPerformanceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when DataContext is unset or is not an IViewModel; the setter stores any
        /// value, including null.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            PerformanceViewModel vm = new PerformanceViewModel();
            this.DataSource = vm;
        }

        /// <summary>
        /// The unchecked cast expects DataSource to hold the PerformanceViewModel created by
        /// InitializeViewSource.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                PerformanceViewModel vm = (PerformanceViewModel)this.DataSource;
                vm.CurrentStep = currentStep;
            }
        }

        /// <summary>
        /// Once the plan's view is shown, its current step's screen is readied.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataSource != null)
                this.DataSource.OnViewModelLoaded();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current log text to the clipboard.
            Clipboard.SetText(txtLogUi.Text);
        }

        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
            // Matches the whole label text exactly: "EmailAddress" becomes "Email Address",
            // "Notification_Type" becomes "Notification Type" and "Name" stays as it is, while a
            // field with any other label, for example "Id", is collapsed so the form does not show
            // it.
            switch (e.DataField.Label.ToString())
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
                    e.DataField.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }
    }
}
