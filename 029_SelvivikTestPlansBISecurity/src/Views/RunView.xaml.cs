/*
 * Code-behind for a run view bound to a RunAccountsViewModel: InitializeViewSource binds a new one
 * and SetCurrentStep passes it the progress step. A RadDataForm field handler keeps only the Name,
 * EmailAddress and Notification_Type fields and gives them readable labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.ViewModel;
using Telerik.Windows.Controls.Data.DataForm;
namespace Selvivik.TestPlans.BISecurity.Views
{
    public partial class RunView : UserControl, IView
    {
        public RunView()
        {
            InitializeComponent();
        }
        #region Implementation of IView
        public IViewModel DataSource
        {
            get
            {
                // Null is returned for any DataContext that does not implement IViewModel.
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                else
                    return null;
            }

            set
            {
                this.DataContext = value;

            }
        }

        public void InitializeViewSource()
        {
            var ViewModel = new RunAccountsViewModel();
            DataSource = ViewModel;
        }
        /// <summary>
        /// Has no effect before InitializeViewSource or another DataSource assignment; a bound view
        /// model that is not a RunAccountsViewModel makes the cast throw.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                var Viewmodel = (RunAccountsViewModel)(IViewModel)DataSource;
                Viewmodel.CurrentStep = currentStep;
            }
        }
        #endregion

        /// <summary>
        /// Runs once per generated field: for example, a field labelled "EmailAddress" is shown as
        /// "Email Address", while any unlisted property is collapsed.
        /// </summary>
        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    {
                        // A no-op replacement; the case only keeps the Name field out of the
                        // collapsing default branch.
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                        break;
                    }
                case "EmailAddress":
                    {
                        e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                        break;
                    }
                case "Notification_Type":
                    {
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                        break;
                    }

                default:
                    {
                        e.DataField.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
            }
        }
     

        
    }
}
