/*
 * Code-behind for a security view bound to a SecurityViewModel, with the same DataSource,
 * InitializeViewSource and SetCurrentStep members as the other views but without declaring IView.
 * It also copies the log text to the clipboard and decides which fields a RadDataForm shows and
 * how they are labelled.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.ViewModel;
using Telerik.Windows.Controls.Data.DataForm;
namespace Selvivik.TestPlans.BISecurity.Views
{
    public partial class BISecurityView : UserControl
    {
        public BISecurityView()
        {
            InitializeComponent();
        }
        #region Data source
        public IViewModel DataSource
        {
            get
            {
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
            var ViewModel = new SecurityViewModel();
            DataSource = ViewModel;
        }
        /// <summary>
        /// Ignored while nothing is bound; the bound view model must be a SecurityViewModel, or the
        /// cast throws.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                var Viewmodel = (SecurityViewModel)(IViewModel)DataSource;
                Viewmodel.CurrentStep = currentStep;
            }
        }
        #endregion

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current contents of txtLogUi, replacing whatever the clipboard held.
            Clipboard.SetText(txtLogUi.Text);
        }

        /// <summary>
        /// Only three properties stay visible, and every other generated field is collapsed.
        /// "EmailAddress" becomes "Email Address" and "Notification_Type" becomes "Notification
        /// Type".
        /// </summary>
        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            switch (e.DataField.Label.ToString())
            {
                // Replacing "Name" with itself leaves the label unchanged; the case exists so this
                // field is not collapsed by the default branch.
                case "Name":
                    {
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
