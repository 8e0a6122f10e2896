/*
 * Shows a confirmation dialog centred on the main window and returns true only for a yes answer;
 * any other or missing result gives false.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public class RadWindowConfirmation
    {
		public static bool Confirm(string message)
        {
			bool isConfirmed = false;
			RadWindow.Confirm(new DialogParameters()
			{
				Owner = (System.Windows.Controls.ContentControl)System.Windows.Application.Current.MainWindow,
				DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
				Content = message,
				Closed = (o, e) =>
				{

					if (e != null)
					{
						if (e.DialogResult != null)
						{
							if (e.DialogResult == true)
							{
								isConfirmed = (bool)e.DialogResult;
							}
						}
					}

				}
			});
			// This value is true only if the Closed handler has already run by this point.
			return isConfirmed;
		}
    }
}
