using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Selvivik.Entities;
using System.Windows.Controls;
using Microsoft.Expression.Interactivity.Core;
using System.Windows.Media.Animation;
using Selvivik.TestPlans.ViewModel;



namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunView.xaml
    /// </summary>
    public partial class RunView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RunView"/> class.
        /// </summary>
        public RunView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Same label rules as the notification form in BIPhysicalQueryView: only Name,
        /// EmailAddress and Notification_Type stay visible and any other generated field is
        /// collapsed. Keep the two lists in step.
        /// </summary>
        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
            // Labels are compared exactly as generated, so a renamed property falls to the default
            // case and is hidden.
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
