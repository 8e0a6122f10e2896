/*
 * Asks the user a yes/no question in a Telerik confirmation dialog centred on the main window and
 * returns the answer as a bool.
 */
using Telerik.Windows.Controls;

namespace Rules
{
    public class RadWindowConfirmation
    {
        public static bool Confirm(string message)
        {
            bool isConfirmed = false;
            RadWindow.Confirm(new DialogParameters
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Content = message,
                Closed = (o, e) =>
                {
                    // isConfirmed becomes true only when the dialog closes with a DialogResult of
                    // true. A false or missing result leaves it false.
                    if (e != null && e.DialogResult != null && e.DialogResult.HasValue && e.DialogResult.Value)
                    {
                        isConfirmed = e.DialogResult.Value;
                    }
                }
            });
            return isConfirmed;
        }
    }
}
