/*
 * Code-behind for a user control: one handler copies the txtLogUi text to the clipboard, and
 * another relabels and filters the fields a Telerik RadDataForm generates, so the form shows only
 * Name, Email Address and Notification Type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;

namespace Selvivik.TestPlans
{
    /// <summary>
    /// Interaction logic for BIUpgradeView.xaml
    /// </summary>
    public partial class BIUpgradeView : UserControl
    {
        public BIUpgradeView()
        {
            InitializeComponent();
           
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtLogUi.Text);
        }
        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // The switch matches the label the form produced from the property name, before any
            // renaming, so "EmailAddress" is matched here and then shown as "Email Address".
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
                    // Every other generated field is collapsed, so a new property on the bound
                    // type stays hidden until a case is added here.
                    e.DataField.Visibility = Visibility.Collapsed;
                    break;
            }

        }
    }
}
