/*
 * Shows a modal Telerik alert with the given text wrapped at 350 pixels under an "Alert" header,
 * owned by the given control.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Rules
{
    public static class AlertWindow
    {
        public static void Alert(string srd, ContentControl crl)
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = srd },
                Header = "Alert",
                Owner = crl
            });
        }
    }
}
