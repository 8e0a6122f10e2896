/*
 * Shows a Telerik confirmation dialog centred on the application's main window and reports whether
 * the user confirmed it.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.Common.Controls
{
    public partial class RadWindowConfirmation
    {
        public static bool Confirm(string message)
        {
            bool isConfirmed = false;
            var param = new DialogParameters()
            {
                Owner = Application.Current.MainWindow,
                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                Content = message,
                
                Closed = (o, e) =>
                {
                    // Only a DialogResult of true sets the flag; false, null or a missing event
                    // argument leave it false, so any close other than confirming counts as a
                    // refusal.
                    if (e != null && e.DialogResult != null && e.DialogResult.HasValue)
                    {
                        if (e.DialogResult.Value)
                        {
                            isConfirmed = e.DialogResult.Value; // get the dialog result that you set with DialogResult property
                        }
                    }
                }
            };

            RadWindow.Confirm(param);
            return isConfirmed;
        }
    }
}
