using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Expression.Interactivity.Core;
using Telerik.Windows.Controls;

using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Events;
using Telerik.Windows.Data;


using System.Xml.Serialization;

using Selvivik.Data;

using System.Windows;
using Telerik.Windows.Controls.Data.DataForm;
using Selvivik.CommonControls.Model;

namespace Selvivik.TestPlans.View
{
    [Export(typeof(BISubjectAreaView))]
    public partial class BISubjectAreaView : UserControl, IView
    {
        public BISubjectAreaView()
        {
            InitializeComponent();
            
        }
        
        /// <summary>
        /// Returns null when the DataContext is missing or is not an IViewModel, so callers can
        /// test it before casting. Setting it replaces the DataContext that the XAML bindings read.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Each call builds a new view model, so any state held by the previous one is dropped.
        /// </summary>
        public void InitializeViewSource()
        {
            Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel newInstance = new Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel();            
            DataSource = newInstance;
        }
        
        /// <summary>
        /// The step is passed on only when a view model is set, and the cast assumes that view
        /// model is a BISubjectAreaViewModel.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel vm = (Selvivik.TestPlans.ViewModel.BISubjectAreaViewModel)DataSource;
                vm.CurrentStep = currentStep;
            }
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // Copies whatever the log text box holds at the moment of the click.
            Clipboard.SetText(txtLogUi.Text);
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // Each generated field is matched on its raw property label. For example, a field
            // labelled EmailAddress is shown as Email Address, and a field for any other property
            // is collapsed, so the form shows at most these three fields.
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
