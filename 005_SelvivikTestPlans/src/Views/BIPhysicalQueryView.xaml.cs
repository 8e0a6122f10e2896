using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using System.Windows.Controls;
using System;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for BIPhysicalQueryView.xaml
    /// </summary>
    public partial class BIPhysicalQueryView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIPhysicalQueryView"/> class.
        /// </summary>
        public BIPhysicalQueryView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Copies whatever the log panel currently shows; the panel's Close button clears this
        /// text, so copying after closing yields an empty string.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtLogUi.Text);
        }
        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
            // Matching is exact and case-sensitive on the generated label, which is the property
            // name at this point.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    {
                        // Change the Label of a field.
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                        break;
                    }
                case "EmailAddress":
                    {
                        // Change the Label of a field.
                        e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                        break;
                    }
                case "Notification_Type":
                    {
                        // Change the Label of a field.
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                        break;
                    }
                default:
                    {
                        e.DataField.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
        }


    }
}
