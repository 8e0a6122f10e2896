using System.Windows;
using Telerik.Windows.Controls.Data.DataForm;

namespace Selvivik.TestPlans
{
    public partial class BICrossEnvironmentView
    {
        public BICrossEnvironmentView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtLogUi.Text);
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // Name, EmailAddress and Notification_Type return early and stay visible. Any other
            // field falls through and is collapsed.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    e.DataField.Label = "Name";
                    return;
                case "EmailAddress":
                    e.DataField.Label = "Email Address";
                    return;
                case "Notification_Type":
                    e.DataField.Label = "Notification Type";
                    return;
            }

            e.DataField.Visibility = Visibility.Collapsed;
        }
    }
}
