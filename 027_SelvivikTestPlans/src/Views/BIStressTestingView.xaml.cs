/*
 * Code-behind for a user control. It copies the log text box to the clipboard and adjusts the
 * fields a RadDataForm auto-generates, relabelling three known fields and collapsing every other
 * field.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Linq.Expressions;
using Microsoft.Expression.Interactivity.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Data.DataForm;
using Selvivik.TestPlans.ViewModel;
using System.Windows.Controls.Primitives;
using Selvivik.CommonControls;
using System.Windows.Threading;
using Selvivik.Entities;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.Views
{
    public partial class BIStressTestingView : UserControl
    {
        public BIStressTestingView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtLogUi.Text);
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // The switch matches the label's string form, and any field not named here is hidden,
            // so a new property on the bound item stays invisible until a case is added for it.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    // Replacing Name with Name leaves the label as it was; the case exists so the
                    // field escapes the default branch.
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
