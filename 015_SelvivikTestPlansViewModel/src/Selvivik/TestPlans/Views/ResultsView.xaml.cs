/*
 * Code-behind for a results user control. When the data form auto-generates its fields, only
 * fields labelled Name, EmailAddress or Notification_Type stay visible, and the last two get
 * spaced captions. Every other field is collapsed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunView.xaml
    /// </summary>
    public partial class ResultsView : UserControl
    {
        public ResultsView()
        {
            InitializeComponent();
        }

        private void ResultsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null &&
                this.DataContext is BIReportViewModel)
            {
                var vm = (BIReportViewModel)this.DataContext;

            }
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // The switch matches the label's text exactly. Each matched case returns early, so
            // only unmatched fields reach the collapse below.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("Name", "Name");
                    return;
                case "EmailAddress":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("EmailAddress", "Email Address");
                    return;
                case "Notification_Type":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("Notification_Type", "Notification Type");
                    return;
            }

            // A field labelled anything else, for example Id, ends up here and is hidden from the
            // form.
            e.DataField.Visibility = Visibility.Collapsed;
        }

        private void grid_RunDetails_DataLoading(object sender, Telerik.Windows.Controls.GridView.GridViewDataLoadingEventArgs e)
        {
        }
    }
}
