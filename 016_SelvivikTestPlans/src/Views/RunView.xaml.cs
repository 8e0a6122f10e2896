/*
 * Code-behind for a run view with a Telerik data form and a details grid. When the data form
 * auto-generates fields, it keeps only the Name, EmailAddress and Notification_Type fields,
 * relabels them for display and collapses every other field. The grid's data-loading handler takes
 * no action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;
using Selvivik.TestPlans.ViewModel;
using Selvivik.Common;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.Upgrade;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// RunView.xaml 的交互逻辑
    /// </summary>
    public partial class RunView : UserControl
    {
        public RunView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Matches on the label text exactly as generated. For example, "EmailAddress" becomes
        /// "Email Address", and "Name" keeps its text.
        /// </summary>
        void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {

            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("Name", "Name");
                    break;
                case "EmailAddress":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("EmailAddress", "Email Address");
                    break;
                case "Notification_Type":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("Notification_Type", "Notification Type");
                    break;
                // Any field outside the three named cases is collapsed, so adding a property to
                // the bound item hides it until a case is added here.
                default:
                    e.DataField.Visibility = Visibility.Collapsed;
                    break;

            }
        }

        /// <summary>
        /// Has no body, so the grid loads its data with its default settings.
        /// </summary>
        private void grid_RunDetails_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {

        }
    }
}
